/*
 * Shifts a negative floating-point remainder up by one divisor: -1 mod 3 is -1, so 2 is returned.
 */
namespace PRIRORA.UtilsLib.Maths
{
    public static class ModMathsUtils
    {
        public static double PositiveMod(this double dividend, double divisor)
        {
            var z = dividend % divisor;
            if (z < 0)
                z += divisor;
            return z;
        }
    }
}
