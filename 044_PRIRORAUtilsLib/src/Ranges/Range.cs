/*
 * Clamps any comparable value to a range and wraps integers into an inclusive range.
 */
using System;

namespace PRIRORA.UtilsLib.Ranges
{
    public static class RangeLimitHelper
    {
        public static T RangeLimit<T>(this T value, T minValue, T maxValue) where T : IComparable
        {
            return
                value.CompareTo(minValue) == -1
                ? minValue
                : value.CompareTo(maxValue) == 1
                    ? maxValue
                    : value;
        }
    }

    public static class RangeWrap
    {
        public static int Wrap(int x, int lowerBound, int upperBound)
        {
            // The range size counts both ends; Wrap(-1, 0, 9) lifts -1 by 10 to 9, and 9 % 10
            // leaves 9.
            var rangeAmount = upperBound - lowerBound + 1;

            if (x < lowerBound)
                x += rangeAmount * ((lowerBound - x) / rangeAmount + 1);

            return lowerBound + (x - lowerBound) % rangeAmount;
        }
    }
}
