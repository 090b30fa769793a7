namespace PRIRORA.NetworkTypes.Constants
{
    using System;

    /// <summary>
    /// Provides constant values for handling floating point values.
    /// </summary>
    public static class RealValueConstants
    {
        /// <summary>
        /// Defines the 'pseudo infinity' value that is sent across the network in place of a true infinity value.
        /// </summary>
        public const double PseudoInfinityValue = 1e+12;

        /// <summary>
        /// Defines the 'pseudo infinity' threshold, anything larger than this value is 'pseudo infinity'.
        /// </summary>
        public const double PseudoInfinityThreshold = 1e+11;

        /// <summary>
        /// Defines the 'pseudo negative infinity' value that is sent across the network in place of a true negative infinity value.
        /// </summary>
        public const double NegativePseudoInfinityValue = -1e+12;

        /// <summary>
        /// Defines the 'pseudo negative infinity' threshold, anything smaller than this value is 'negative pseudo infinity'.
        /// </summary>
        public const double NegativePseudoInfinityThreshold = -1e+11;

        /// <summary>
        /// Maps a value that lies beyond the 'pseudo infinity' thresholds to the corresponding true infinity value.
        /// </summary>
        /// <param name="value">The target value to compare.</param>
        /// <returns>If the value is near infinity then double.PositiveInfinity or double.NegativeInfinity is returned. Otherwise value is returned.</returns>
        public static double MapPseudoInfinityToInfinity(double value)
        {
            // Any value above 1e11 counts as infinite, not only the exact 1e12 sent on the wire.
            // For example, 5e11 maps to PositiveInfinity.
            if (value > PseudoInfinityThreshold)
            {
                return double.PositiveInfinity;
            }
            else if (value < NegativePseudoInfinityThreshold)
            {
                return double.NegativeInfinity;
            }

            // Values in [-1e11, 1e11], including true infinities already mapped, are returned
            // unchanged. NaN fails both comparisons and is returned as NaN.
            return value;
        }

        /// <summary>
        /// Checks a double value and determines if it is pseudo infinity or not.
        /// This must be used where serialisation would convert real infinity value to pseudo infinity.
        /// </summary>
        /// <param name="value">Double value to check.</param>
        /// <returns>Whether the value is pseudo infinity or standard infinity.</returns>
        public static bool IsPseudoInfinity(this double value)
        {
            // True infinities also return true here, since they pass through the mapping
            // unchanged.
            return double.IsInfinity(MapPseudoInfinityToInfinity(value));
        }

        /// <summary>
        /// Checks a double value and determines if it is positive pseudo infinity or not.
        /// This must be used where serialisation would convert real infinity value to pseudo infinity.
        /// </summary>
        /// <param name="value">Double value to check.</param>
        /// <returns>Whether the value is positive pseudo infinity or standard positive infinity.</returns>
        public static bool IsPositivePseudoInfinity(this double value)
        {
            return double.IsPositiveInfinity(MapPseudoInfinityToInfinity(value));
        }

        /// <summary>
        /// Checks a double value and determines if it is negative pseudo infinity or not.
        /// This must be used where serialisation would convert real infinity value to pseudo infinity.
        /// </summary>
        /// <param name="value">Double value to check.</param>
        /// <returns>Whether the value is negative pseudo infinity or standard negative infinity.</returns>
        public static bool IsNegativePseudoInfinity(this double value)
        {
            return double.IsNegativeInfinity(MapPseudoInfinityToInfinity(value));
        }
    }
}
