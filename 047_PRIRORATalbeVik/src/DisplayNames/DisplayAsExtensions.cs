/*
 * Maps a DisplayAs kind to the unit suffix shown after a value. Only DisplayAs.Time looks at the
 * displayUnits argument, and any kind without a case gets an empty string.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.TalbeVik.DisplayNames
{
    public static class DisplayAsExtensions
    {
        public static string GetDefaultUnits(this DisplayAs displayAs, DisplayUnits displayUnits = DisplayUnits.Toggle)
        {
            switch (displayAs)
            {
                // All three plain gain kinds share the same "dB" suffix.
                case DisplayAs.GainDb:
                case DisplayAs.GainDb1:
                case DisplayAs.GainDb2:
                    return "dB";
                case DisplayAs.GainDbu:
                    return "dBu";
                case DisplayAs.GainDbSpl:
                    return "dBSPL";
                case DisplayAs.GainDbFs:
                    return "dBFS";
                case DisplayAs.FilterFreq:
                    return "Hz";
                // The nested switch picks the time unit. Toggle, DisplayUnits.ms and any unit
                // without a case fall to the default.
                case DisplayAs.Time:
                {
                    // Expected are values of 'DisplayValues'. ms is 1, but code should have called with toggle, so ms will be the default.
                    switch (displayUnits)
                    {
                        case DisplayUnits.m:
                            return "min";
                        case DisplayUnits.s:
                            return "s";
                        case DisplayUnits.Hz:
                            return "Hz";
                        case DisplayUnits.BPM:
                            return "BPM";
                        default:
                            return "ms";
                    }
                }
                // Phase shares the "%" suffix with the percent kinds below.
                case DisplayAs.Phase:
                    return "%";
                case DisplayAs.Velocity:
                    return "m/s";
                // PanPercent, WidthPercent and the group below each return "%" from their own
                // case, so a change to one does not affect the others.
                case DisplayAs.PanPercent:
                {
                    return "%";
                }
                case DisplayAs.WidthPercent:
                {
                    return "%";
                }
                case DisplayAs.PanRPercent:
                case DisplayAs.Percent:
                case DisplayAs.ReverbPreDelayTimePercent:
                {
                    return "%";
                }
                case DisplayAs.OutputMultiplierValue:
                    return "mV/Pa";
                case DisplayAs.GainDbPm:
                {
                    return "stn";
                }
                case DisplayAs.TempoBpm:
                    return "BPM";
                case DisplayAs.InAirDelayMetres:
                    return "m";
                case DisplayAs.HueDegrees:
                case DisplayAs.CyanRedDegrees:
                    return "°";
                // The suffix is meant to follow the number, so a value of 4 reads as "4:1".
                case DisplayAs.Ratio:
                    return ":1";
                // Returning an empty string rather than null lets callers append the result
                // directly.
                default:
                    return string.Empty;
            }
        }
    }
}
