namespace PRIRORA.NetworkTypes.MsgAssignerArgs
{
    /// <summary>
    /// Persistent is the zero value and so the default duration.
    /// </summary>
    public enum StatusMessageDuration
    {
        Persistent,
        Short,
        Standard,
        Long,
        // Used by 025
        StatusSticky = Persistent,
    }
}
