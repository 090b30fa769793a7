namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Selects the graphic EQ gain range, from dB6 at 0 to dB18 at 2.
    /// </summary>
    public enum GraphicEQGainRange
    {
        dB6 = 0,
        dB12 = 1,
        dB18 = 2
    }
}
