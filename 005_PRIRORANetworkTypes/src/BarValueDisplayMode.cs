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
        Bitfield = 7,
        // Used by 007 and 029
        AllOff = Off,
        Value = Off,
        Pinpoint = SingleDot,
        CentreFixedSolid = BarFromCentre,
        LeftFixedSolid = BarFromLeft,
        LeftFixedSliderOnly = BarFromRight,
        CentreFixedSpread = SpreadFromCentre,
        LeftFixedSpread = InvertibleSpreadFromCentre,
        Segments = Bitfield,
        DawLedPanBarFillsWholeRing = InvertibleSpreadFromCentre,
        DawLedBitfield = Bitfield,
        DawLedSingleLed = SingleDot,
        DawLedPanBar = BarFromCentre,
        DawLedIncreasingBar = BarFromLeft,
        DawLedDecreasingBar = BarFromRight,
        DawLedStatusLedsOn = SpreadFromCentre,
    }
}
