namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Selects the cue manager mode, from Concert (0) to Hybrid (2).
    /// </summary>
    public enum CueManagerMode
    {
        Concert = 0,
        Theatre = 1,
        Hybrid = 2
    }
}
