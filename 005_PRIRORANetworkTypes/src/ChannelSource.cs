namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Names a channel's source; Unknown is 0, so an unset value reads as Unknown.
    /// </summary>
    public enum ChannelSource
    {
        Unknown,
        A,
        B
    }
}
