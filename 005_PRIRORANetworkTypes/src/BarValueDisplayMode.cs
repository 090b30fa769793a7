/*
 * Names eight bar display modes numbered 0 to 7, with several alias sets that share those same
 * numbers.
 */
namespace PRIRORA.NetworkTypes
{
    public enum BarValueDisplayMode
    {
        /// <summary>
        /// Off, AllOff and Value all hold 0, and BarFromCentre, DawLedPanBar and CentreFixedSolid
        /// all hold 2; ToString on a shared value may return any of its names, so compare values,
        /// not names.
        /// </summary>
        Off = 0,
        SingleDot = 1,
        BarFromCentre = 2,
        BarFromLeft = 3,
        BarFromRight = 4,
        SpreadFromCentre = 5,
        InvertibleSpreadFromCentre = 6,
        Bitfield = 7,

        // Names the later parts (007, 029) use: each of their eight bar modes is one written mode.

        AllOff = Off,
        Value = Off,
        DawLedSingleLed = SingleDot,
        Pinpoint = SingleDot,
        DawLedPanBar = BarFromCentre,
        CentreFixedSolid = BarFromCentre,
        DawLedIncreasingBar = BarFromLeft,
        LeftFixedSolid = BarFromLeft,
        DawLedDecreasingBar = BarFromRight,
        LeftFixedSliderOnly = BarFromRight,
        DawLedStatusLedsOn = SpreadFromCentre,
        CentreFixedSpread = SpreadFromCentre,
        DawLedPanBarFillsWholeRing = InvertibleSpreadFromCentre,
        LeftFixedSpread = InvertibleSpreadFromCentre,
        DawLedBitfield = Bitfield,
        Segments = Bitfield,
    }
}
