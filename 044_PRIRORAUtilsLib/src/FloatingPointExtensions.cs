using System;
using System.Runtime.InteropServices;


namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Extension class to check for floating point comparisons
    /// </summary>
    public static class FloatingPointExtensions
    {
        /// <summary>
        /// Absolute tolerances, used when both magnitudes are below 1 or a precision is given.
        /// </summary>
        private const Double defaultDoubleEpsilon = 1e-14;
        private const float defaultFloatEpsilon = 1e-6f;
        private const Int32 defaultMaxUlpsDifference = 4;

        /// <summary>
        /// Union to read the bits of a single-precision number as an integer.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private struct FloatIntUnion
        {
            /// <summary>
            /// Both fields share offset 0, so Int holds the raw bits of Float.
            /// </summary>
            [FieldOffset(0)]
            public Int32 Int;
            [FieldOffset(0)]
            public Single Float;

            public bool IsNegative
            {
                get
                {
                    // Tests the sign bit, so -0 counts as negative.
                    return (Int >> 31 & 1) == 1;
                }
            }
        }

        /// <summary>
        /// Union to read the bits of a double-precision number as an integer.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private struct DoubleLongUnion
        {
            [FieldOffset(0)]
            public Int64 Long;
            [FieldOffset(0)]
            public Double Double;

            public bool IsNegative
            {
                get
                {
                    return (Long >> 63 & 1) == 1;
                }
            }
        }

    	/// <summary>
        /// Method to do a a double equality comparison.
    	/// </summary>
    	/// <param name="a">This value as a double-precision floating-point number.</param>
    	/// <param name="b">The value as a double-precision floating-point number.</param>
    	/// <param name="precision">(Optional) the precision of the equality comparison.</param>
    	/// <param name="maxUlpsDifference">(Optional) the maximum ULP difference allowed between both double-precision floating-point numbers.</param>
        public static bool ApproximatelyEquals(this Double a, Double b, Double? precision = null, Int32? maxUlpsDifference = null)
        {
            //assume that NaN do not equal eachother.  This is a rule put into .NET, "Extraordinary equality"
            if (Double.IsNaN(a) || Double.IsNaN(b))
                return false;

            // When no precision is given and either magnitude is at least 1, the values are
            // compared by ULPs. Otherwise, or whenever a precision is given, the absolute
            // difference is used.
            if (Math.Abs(a) >= 1 || Math.Abs(b) >= 1)
            {
                if (precision == null)
                    return AlmostEqualUlps(a, b, (Int64)maxUlpsDifference.GetValueOrDefault(defaultMaxUlpsDifference));
            }

            // For example, 0.1 and 0.1 + 1e-15 are equal under the default 1e-14.
            return Math.Abs(a - b) <= (precision ?? defaultDoubleEpsilon);
        }

    	/// <summary>
        /// Method to do a a float equality comparison.
    	/// </summary>
    	/// <param name="a">This value as a single-precision floating-point number.</param>
    	/// <param name="b">The value as a single-precision floating-point number.</param>
    	/// <param name="precision">(Optional) the precision of the equality comparison.</param>
    	/// <param name="maxUlpsDifference">(Optional) the maximum ULP difference allowed between both single-precision floating-point numbers.</param>
        public static bool ApproximatelyEquals(this float a, float b, Single? precision = null, Int32? maxUlpsDifference = null)
        {
            //assume that NaN do not equal eachother.  This is a rule put into .NET, "Extraordinary equality"
            if (float.IsNaN(a) || float.IsNaN(b))
                return false;

            // When no precision is given and either magnitude is at least 1, the values are
            // compared by ULPs. Otherwise, or whenever a precision is given, the absolute
            // difference is used.
            if (Math.Abs(a) >= 1 || Math.Abs(b) >= 1)
            {
                if (precision == null)
                    return AlmostEqualUlps(a, b, maxUlpsDifference.GetValueOrDefault(defaultMaxUlpsDifference));
            }

            // The default tolerance is 1e-6. For example, 0.5f and 0.5000005f are equal.
            return Math.Abs(a - b) <= (precision ?? defaultFloatEpsilon);
        }

        private static bool AlmostEqualUlps(Single A, Single B, Int32 maxUlpsDiff)
        {
            FloatIntUnion uA = new FloatIntUnion { Float = A };
            FloatIntUnion uB = new FloatIntUnion { Float = B };

            // With opposite signs, only +0 and -0 compare equal. For example, 1 and -1 are never
            // approximately equal here.
            if (uA.IsNegative != uB.IsNegative)
                return A == B; // check for pos/neg zero
            // Same-sign floats have consecutive bit patterns, so the difference counts the
            // representable steps between them. For example, 1.0f and the next float up differ by
            // 1. Same-sign subtraction cannot overflow.
            return Math.Abs(uA.Int - uB.Int) <= maxUlpsDiff;
        }

        private static bool AlmostEqualUlps(Double A, Double B, Int64 maxUlpsDiff)
        {
            DoubleLongUnion uA = new DoubleLongUnion { Double = A };
            DoubleLongUnion uB = new DoubleLongUnion { Double = B };

            // With opposite signs, only +0 and -0 compare equal.
            if (uA.IsNegative != uB.IsNegative)
                return A == B; // check for pos/neg zero
            // Same-sign doubles have consecutive bit patterns, so the difference is the number of
            // representable steps. Same-sign subtraction cannot overflow.
            return Math.Abs(uA.Long - uB.Long) <= maxUlpsDiff;
        }
    }
}
