using PRIRORA.NetworkTypes;
using System;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// Decides whether a control's value is close enough to its null point, such as zero gain or
    /// centre pan, to count as null.
    /// </summary>
    public static class DisplayNullValue
    {
        /// <summary>
        /// If Defining a GainValue NullZone or ControlDefinition.GainNullZoneTolerance is zero or missing, 
        /// Gain NullZones are set to this tolerance level
        /// </summary>
        public const double DefaultGainNullZoneTolerance = 0.049;

        public static bool ValueIsAtNullPoint(PrepareEventArgs prepareArgs, ValueEventArgs valueArgs)
        {
            // Uses the prepare event's own null value and the default tolerance.
            return ValueIsAtNullPoint(prepareArgs, valueArgs, null, null);
        }

        /// <summary>
        /// if ValueEvents Received from the core are Null, we don't deliver them as ValueEvents
        /// since there is no guarantee that the Apps will let us (re)initialise them
        /// so instead we deliver a PrepareEvent with NullCondition set
        /// BIG NOTE!!! this cannot be tested here in PRIRORA.DisplayUtils since then it would have a dependency on Interop!!
        /// </summary>
        public static bool ValueIsAtNullPoint(PrepareEventArgs prepareArgs, ValueEventArgs valueArgs,
            double? requestedNullValue, double? requestedNullZoneTolerance)
        {
            // Real-valued controls are tested by distance from the null value. An enumerated LED
            // ring uses the ring's own centre-LED flag instead.
            if (prepareArgs is RealPrepareEventArgs realPrepareArgs
                && valueArgs is RealValueEventArgs realValueArgs)
            {
                return RealValueIsAtNullPoint(realPrepareArgs, realValueArgs,
                    requestedNullValue, requestedNullZoneTolerance);
            }
            else if (prepareArgs.DisplayAs == DisplayAs.EnumeratedStype
                && valueArgs is DawLedRingValueEventArgs dawLedRingValueEventArgs)
            {
                return dawLedRingValueEventArgs.CentreLedState;
            }

            // Every other kind of prepare and value pair is never treated as being at null.
            return false;
        }

        public static bool RealValueIsAtNullPoint(RealPrepareEventArgs realPrepareArgs,
            RealValueEventArgs realValueArgs,
            double? requestedNullValue = null, double? requestedNullZoneTolerance = null)
        {
            bool isNull = false;

            double nullValue = requestedNullValue ?? realPrepareArgs.NullValue;

            // NaN NEW CASE for SR6 & v4.5 where DisplayAs is not exposed on the API
            // while we are on this API transition period set the Null value default to 0.0
            // when it is not specified.
            double currentValue = realValueArgs.RealValue;

            // Gain-in-dB and pan-position controls with no null value given fall back to a null
            // value of 0. Any other control with a NaN null value is never treated as null.
            if (double.IsNaN(nullValue)
                && (realPrepareArgs.DisplayAs == DisplayAs.GainDb || realPrepareArgs.DisplayAs == DisplayAs.PanPosition))
            {
                nullValue = 0;
            }

            if (!double.IsNaN(nullValue))
            {
                double? nullZoneTolerance;

                // NEW with V4.1, you can set NullZone Tolerance for a Prepare/Value
                // if it is set use that value, otherwise fall back to DefaultGainNullZoneTolerance for gain & pan controls
                // and failing that it is 0.25% of the whole range of the control
                if (requestedNullZoneTolerance != null)
                {
                    nullZoneTolerance = (double) requestedNullZoneTolerance;
                }
                else if (realPrepareArgs.DisplayAs == DisplayAs.GainValue
                         || realPrepareArgs.DisplayAs == DisplayAs.PanPercent
                         || realPrepareArgs.DisplayAs == DisplayAs.PanBalance)
                {
                    nullZoneTolerance = DefaultGainNullZoneTolerance;
                }
                else
                {
                    nullZoneTolerance = null;
                }

                // The fallback tolerance is 0.25% of the control's scaled range. For a range from
                // -100 to +100 this gives 0.0025 * 200 = 0.5.
                if (nullZoneTolerance == null)
                {
                    double defaultTolerancePercent = 0.0025;
                    nullZoneTolerance = defaultTolerancePercent *
                                       (realPrepareArgs.ScaledMax - realPrepareArgs.ScaledMin);
                }

                // The test is a strict less-than, so a tolerance of zero never counts as null, and
                // a value exactly one tolerance away is not null either.
                isNull = Math.Abs(currentValue - nullValue) < (double) nullZoneTolerance;
            }

            return isNull;
        }
    }
}
