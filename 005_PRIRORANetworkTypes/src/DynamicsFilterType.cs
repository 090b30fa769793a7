namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Lists dynamics filter types 0 to 7: three low-pass slopes, three high-pass slopes, then
    /// band-pass and band-stop.
    /// </summary>
    public enum DynamicsFilterType
    {
        LowPass12 = 0,
        LowPass18 = 1,
        LowPass24 = 2,
        HighPass12 = 3,
        HighPass18 = 4,
        HighPass24 = 5,
        BandPass = 6,
        BandStop = 7
    }
}
