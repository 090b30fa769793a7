namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Lists de-noiser frequency ranges, with Full at 0 and then Low to High at 1 to 5.
    /// </summary>
    public enum DeNoiserRange
    {
        Full = 0,
        Low = 1,
        LowMid = 2,
        Mid = 3,
        MidHigh = 4,
        High = 5
    }
}
