using System;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Converts between 32-bit unsigned integer in Q-number format and floating point number.
    /// </summary>
    public static class QNumberConversion
    {
        public static uint ToQFormatUint(this double floatingPoint, int fractionalBits)
        {
            // Rounds to the nearest step. For example, 1.5 with 8 fractional bits gives 384.
            return (uint)Math.Round(floatingPoint * Math.Pow(2, fractionalBits));
        }

        public static double FromQFormatUint(this uint fixedPoint, int fractionalBits)
        {
            // For example, 384 with 8 fractional bits gives 1.5.
            return fixedPoint * Math.Pow(2, -fractionalBits);
        }
    }
}
