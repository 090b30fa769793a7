namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    /// <summary>
    ///  This enumeration is for use when setting the value on an IntParam Layering UI parameter.
    ///  The actual values are not otherwise of any significance to Control Room.
    /// </summary>
    public enum IntParam
    {
        TrackIndex,
        GuiPositionInfo,
        PluginIdent,
        SessionId,
        GroupSense,
        UniqueId
    }
    /// <summary>
    ///  This enumeration is for use when setting the value of a StringParam Layering UI parameter.
    ///  The actual values are not significant to Control Room.
    /// </summary>
    public enum StringParam
    {
        TrackName
    }
}
