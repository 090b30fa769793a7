namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Says whether an effect is Available (0) or NotAvailable (1).
    /// </summary>
    public enum EffectStatus
    {
        Available,
        NotAvailable
    }
}
