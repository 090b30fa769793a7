/*
 * Tests whether an int lies between start and end, with both ends included.
 */
namespace PRIRORA.UtilsLib.Ranges
{
    public static class WithinRange
    {
        public static bool IsWithinRange(this int value, int start, int end)
        {
            return (value >= start) && (value <= end);
        }
    }
}
