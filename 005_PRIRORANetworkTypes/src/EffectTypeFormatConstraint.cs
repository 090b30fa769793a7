namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// States whether an effect type is tied to a format; Unconstrained is 0.
    /// </summary>
    public enum EffectTypeFormatConstraint
    {
        Unconstrained,
        Formatted,
        Unformatted
    }
}
