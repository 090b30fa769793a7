namespace PRIRORA.NetworkTypes
{
    public enum BarValueDisplayMode
    {
        /// <summary>
        /// The numbers are explicit; keep them fixed, because peers exchange the numeric value.
        /// </summary>
        Off = 0,
        SingleDot = 1,
        BarFromCentre = 2,
        BarFromLeft = 3,
        BarFromRight = 4,
        SpreadFromCentre = 5,
        InvertibleSpreadFromCentre = 6,
        Bitfield = 7
    }
}
