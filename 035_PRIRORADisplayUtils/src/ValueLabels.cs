/*
 * Maps specific values of some DisplayAs kinds to short text labels, and returns null for any
 * other value or kind.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Constants;

namespace PRIRORA.DisplayUtils
{
    public static class ValueLabels
    {
        public static string ValueLabel(this DisplayAs displayAs, double value)
        {
            // Values are compared exactly, so only -1, 0 and 1 match, and a pan of 0.5 or -0.999
            // gets no label.
            if (DisplayAs.Pan == displayAs || DisplayAs.Pan2 == displayAs)
            {
                if (-1 == value)
                {
                    return @"L";
                }
                if (0 == value)
                {
                    return @"C";
                }
                if (1 == value)
                {
                    return @"R";
                }
            }
            if (DisplayAs.FaderDownUp == displayAs)
            {
                if (0 == value)
                {
                    return @"F";
                }
                if (1 == value)
                {
                    return @"R";
                }
            }
            if (DisplayAs.FaderTopBottom == displayAs)
            {
                if (0 == value)
                {
                    return @"B";
                }
                if (1 == value)
                {
                    return @"T";
                }
            }
            if (DisplayAs.Speed == displayAs)
            {
                if (0 == value)
                {
                    return @"Fast";
                }
                if (1 == value)
                {
                    return @"Slow";
                }
            }
            // The value is truncated to int before the check, so 7.9 is tested as 7. The returned
            // escaped character is the only label here that is not plain ASCII text.
            if (DisplayAs.LfoSteps == displayAs && FXConstants.AutoPanLfoStepsIsConsideredInfinite((int)value))
            {
                return "\u221E";
            }
            return null;
        }
    }
}
