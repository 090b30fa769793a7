namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Selects the unit a delay is entered in, from samples (0) to frames (5).
    /// </summary>
    public enum DelayMode
    {
        DelayInSamples = 0,
        DelayInSeconds = 1,
        DelayInMilliseconds = 2,
        DelayInDistance = 3,
        DelayInSmallDistance = 4,
        DelayInFrames = 5
    }
}
