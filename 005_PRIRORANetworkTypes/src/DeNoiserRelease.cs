namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Selects the de-noiser release: Slow 0, Fast 1.
    /// </summary>
    public enum DeNoiserRelease
    {
        Slow = 0,
        Fast = 1
    }
}
