namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    /// <summary>
    /// Values a plugin reports about itself so it can be matched to a track and session.
    /// </summary>
    public enum PluginParam
    {
        /// <summary>
        /// A unique track identifier that is sent to the plugin from the DAW after instantiation. The current
        /// implementation uses the output bus.
        /// </summary>
        TrackIndex,

        /// <summary>
        /// Position information used by the GUI.
        /// </summary>
        GuiPositionInfo,

        /// <summary>
        /// A string-based identifier that the UI plugin generates after connects to this MCU.
        /// The plugin sends this after it executed the action from step 3 of <seealso cref="EPcMsgHandling.ActionsAfterPcConnected" /> (e.g.
        /// calling SubmitPluginValues for another plugin). So from the UI perspective, this is the first transaction
        /// of the commissioning procedure (followed by the TrackIndex call).
        /// </summary>
        PluginIdent,

        /// <summary>
        /// Identifies the session the plugin belongs to.
        /// </summary>
        SessionId,

        /// <summary>
        /// GroupSense and UniqueId are further values reported by the plugin.
        /// </summary>
        GroupSense,
        UniqueId,

        /// <summary>
        /// As set by the Daw via the user-configured track name from the Daw.
        /// </summary>
        TrackName,
    }
}
