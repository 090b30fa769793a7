namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Lists three bus compressor ratios, numbered 0 to 2 by position.
    /// </summary>
    public enum BusCompRatio
    {
        Two,
        Four,
        Twenty
    }
}
