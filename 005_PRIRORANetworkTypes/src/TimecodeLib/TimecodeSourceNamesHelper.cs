/*
 * Tests flag combinations of timecode source names for a single flag, for containment, and for a
 * declared value inside an allowed set.
 */
using System;
using System.Linq;

namespace PRIRORA.NetworkTypes.TimecodeLib
{
    public static class TimecodeSourceNamesHelper
    {
        public static bool HasSingleValue(this TimecodeSourceNames frameRate)
        {
            // x & (x - 1) clears the lowest set bit, so the result is zero only for one flag or
            // for no flags: 4 & 3 is 0, but 6 & 5 is 4.
            if ((frameRate & (frameRate - 1)) == 0)
            {
                return true;
            }

            return false;
        }

        public static bool HasValue(this TimecodeSourceNames frameRate, TimecodeSourceNames requestedValue)
        {
            if ((requestedValue & frameRate) == requestedValue)
            {
                return true;
            }

            return false;
        }

        public static bool ValidSourceToSet(this TimecodeSourceNames sourceToCheck, TimecodeSourceNames allowedSources)
        {
            // Only exactly declared enum values pass, so an undeclared combination is rejected
            // even when its bits are allowed.
            if (!Enum.GetValues(typeof(TimecodeSourceNames)).Cast<int>().Contains((int)sourceToCheck))
            {
                return false;
            }

            if (!allowedSources.HasValue(sourceToCheck))
            {
                return false;
            }

            return true;
        }
    }
}
