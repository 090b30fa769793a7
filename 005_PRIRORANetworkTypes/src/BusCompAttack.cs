namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Lists bus compressor attack times, numbered by position from PointOneMs at 0.
    /// </summary>
    public enum BusCompAttack
    {
        PointOneMs,
        PointThreeMs,
        OneMs,
        ThreeMs,
        TenMs,
        ThirtyMs
    }
}
