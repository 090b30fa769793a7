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

        // Name the later parts (025) use: a sticky message persists.

        StatusSticky = Persistent,
    }
}
