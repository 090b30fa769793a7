using PRIRORA.ControlRoomCore.Plugin.Protobuf;

namespace PRIRORA.ControlRoomCore.Plugin.PluginManagement
{
    /// <summary>
    /// Base for channel-strip plugins. On construction it registers the controls every strip shares
    /// in the pool of its own plugin.
    /// </summary>
    public class ChannelStripPluginInstance : PluginInstance
    {
        /// <summary>
        /// Contructor
        /// </summary>
        /// <param name="newConnection">Plugin's connection</param>
        /// <param name="creationCallback">The callback to be called when the plugin instance is created</param>
        /// <param name="endOfFunctionCreationCallback">The callback to be called when the plugin instance has completed the creation of its functions</param>
        /// <param name="disconnectingCallback">The callback to be called when the plugin instance is disconnecting</param>
        public ChannelStripPluginInstance( PluginRemoteConnection newConnection, PluginConfigMessage configMessage, PluginInstanceCreation creationCallback, OnEndOfFunctionCreation endOfFunctionCreationCallback, PluginDisconnecting disconnectingCallback )
            : base( newConnection, configMessage, creationCallback, endOfFunctionCreationCallback, disconnectingCallback )
        {
            // This runs after the base constructor, so Regular and PluginRegularAndRegularity are
            // assumed to be set by then. If no pool matches, the allocator logs an error and
            // returns false, and that result is ignored here, so construction still succeeds.
            PluginAssignerResourceAllocator.Instance.CreateLgxIntAssignerControlViewModel(
                "SlotIndex",
                $"ChangeSlotIndex{Regular}",
                PluginRegularAndRegularity );
            
            // Control names carry the Regular in brackets, so every plugin instance gets its own
            // SoloClear control.
            PluginAssignerResourceAllocator.Instance.CreateLgxSwitchLedAssignerControlViewModel(
                "Solos",
                $"SoloClear[{Regular}]",
                PluginRegularAndRegularity );

            // Registered under the same "Solos" path as SoloClear, one per Regular.
            PluginAssignerResourceAllocator.Instance.CreateLgxSwitchLedAssignerControlViewModel(
                "Solos",
                $"UseDawSoloExtensions[{Regular}]",
                PluginRegularAndRegularity );
        }
    }
}
