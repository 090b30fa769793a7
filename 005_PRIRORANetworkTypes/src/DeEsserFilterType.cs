namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Selects the de-esser filter: BandPass 0, HighPass 1.
    /// </summary>
    public enum DeEsserFilterType
    {
        BandPass = 0,
        HighPass = 1
    }
}
