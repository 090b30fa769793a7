namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Selects the flanger's curve: Triangle 0 or Sine 1.
    /// </summary>
    public enum FlangerClassicCurve
    {
        Triangle = 0,
        Sine = 1
    }
}
