using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.TalbeVik.Laws
{
    /// <summary>
    /// must ensure that the DT_ values are set to the correct values for Mapping Range usage DT_MappedLaw.
    /// </summary>
    public class PositionConverter : ILaw
    {
        private static readonly Severity.SeverityTraceSource s_trace = new Severity.SeverityTraceSource("PositionConverter");
        private readonly LinearAccelerator m_linearAccelerator;
        private readonly double m_minValue;
        private readonly double m_maxValue;
        private readonly double m_minScaledValue;
        private readonly double m_maxScaledValue;
        private readonly ScaleType m_scaleType;
        private readonly bool m_inverted;
        private readonly double m_skew;
        private readonly double m_minControlPos;
        private readonly double m_maxControlPos;
        private readonly double m_minScaledControlPos;
        private readonly double m_maxScaledControlPos;

        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="prepareEventArgs">The returned data from PrepareTravel.</param>
        /// <param name="maxControlPosition"></param>
        /// <param name="minControlPosition"></param>
        /// <param name="controlEndZonePercentage">The start and end range of control travel, in percent of
        /// the total control distance, where the control effect will fall below what you would
        /// expect from a linear scaling (valid in the range [0-0.5]). It is useful for giving
        /// fine control near the extremes of mapping range. Set to 0.0 to use a linear law, or
        /// if you want to create your own function (in which case you do not need to use this
        /// PositionConverter class at all, you could define your own ILaw class).</param>
        public PositionConverter(RealPrepareEventArgs prepareEventArgs, double maxControlPosition, double minControlPosition = 0, double controlEndZonePercentage = 0.25)
        {
            m_minValue = prepareEventArgs.TravelMin;
            m_maxValue = prepareEventArgs.TravelMax;
            m_minScaledValue = prepareEventArgs.ScaledMin;
            m_maxScaledValue = prepareEventArgs.ScaledMax;
            m_scaleType = prepareEventArgs.MappingScale;
            m_inverted = prepareEventArgs.TravelInverted;
            m_skew = prepareEventArgs.Skew;
            m_minControlPos = minControlPosition;
            m_maxControlPos = maxControlPosition;

            // The setting is treated as a percent here, so the default 0.25 reserves only 0.25% of
            // travel. Example: 0 to 1000 gives a zone of 2.5.
            double zoneToCreate = controlEndZonePercentage * (maxControlPosition - minControlPosition) / 100;

            // A dead zone is reserved only at ends where the scaled range is narrower than the
            // full travel. Positions in that zone map to the travel end value.
            if (m_minScaledValue > m_minValue)
            {
                m_minScaledControlPos = m_minControlPos + zoneToCreate;
            }
            else
            {
                m_minScaledControlPos = m_minControlPos;
            }

            if (m_maxScaledValue < m_maxValue)
            {
                m_maxScaledControlPos = m_maxControlPos - zoneToCreate;
            }
            else
            {
                m_maxScaledControlPos = m_maxControlPos;
            }

            // Set up the linear acceleration region, if necessary
            if (!double.IsNaN(prepareEventArgs.AccelerateBelow) ||
                !double.IsNaN(prepareEventArgs.AccelerateAbove))
            {
                // Acceleration applies only to linear scaling; other scales log an error and run
                // without it.
                if (m_scaleType == ScaleType.Linear)
                {
                    // The accelerator spans the whole control range, not the scaled range, so it
                    // ignores the end zones.
                    m_linearAccelerator = new LinearAccelerator(m_minControlPos, m_maxControlPos, m_minScaledValue,
                        m_maxScaledValue, prepareEventArgs.AccelerateBelow, prepareEventArgs.AccelerateAbove);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Scale type {0} does not currently support acceleration", m_scaleType);
                }
            }

            // check for scale type and validity
            if ((m_scaleType == ScaleType.Logarithmic)
                || (m_scaleType == ScaleType.Dante))
            {
                // singular value when skewed with log scale doesn't produce an exception only NaN
                double minSkewValue = m_scaleType == ScaleType.Dante ? m_skew : m_minScaledValue;
                double maxSkewValue = m_scaleType == ScaleType.Dante
                    ? m_maxScaledValue + (m_skew - m_minScaledValue)
                    : m_maxScaledValue;

                // This check runs after the accelerator is set up, so a fallback to linear here
                // still leaves no accelerator.
                if (minSkewValue <= 0.0 && maxSkewValue >= 0.0)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Logarithmic scaling cannot be used with value range which includes 0.0");
                    PriroraAssert.Fail("Scaled Range for logarithmic function mustn't include 0.0");
                    m_scaleType = ScaleType.Linear;
                }
            }
        }

        private double ApplyControlInvert(double controlPosition)
        {
            if (m_inverted)
            {
                return m_minControlPos + (m_maxControlPos - controlPosition);
            }
            return controlPosition;
        }

        #region interface members
        public double ControlToFunction(double controlPosition)
        {
            var invControlPosition = ApplyControlInvert(controlPosition);

            double functionValue;
            if ((invControlPosition < m_minScaledControlPos) || (invControlPosition == m_minControlPos))
            {
                functionValue = m_minValue;
            }
            else if ((invControlPosition > m_maxScaledControlPos) || (invControlPosition == m_maxControlPos))
            {
                functionValue = m_maxValue;
            }
            else
            {
                if (m_scaleType == ScaleType.Logarithmic)
                {
                    functionValue = ValueInterpolation.LinToLogScale(invControlPosition,
                        m_minScaledControlPos, m_maxScaledControlPos, m_minScaledValue, m_maxScaledValue);
                }
                else if (m_scaleType == ScaleType.Dante)
                {
                    // NOTE: the logarithmic operator is still used but min / max will be moved up and down when mapping control positions
                    var offset = m_skew - m_minScaledValue;
                    functionValue = ValueInterpolation.LinToLogScale(invControlPosition,
                        m_minScaledControlPos, m_maxScaledControlPos, m_minScaledValue + offset, m_maxScaledValue + offset);

                    // now remove the skew range to return so that the min/max is the same as it was
                    functionValue -= offset;
                }
                else if (m_scaleType == ScaleType.ExponentUnipolar)
                {
                    // Taking 1/skew here and skew in FunctionToControl makes the two directions
                    // inverses of each other.
                    functionValue = ValueInterpolation.ExponentScale(invControlPosition,
                        m_minScaledControlPos, m_maxScaledControlPos, m_minScaledValue, m_maxScaledValue, 1.0 / m_skew);
                }
                else if (m_scaleType == ScaleType.ExponentBipolar)
                {
                    functionValue = ValueInterpolation.SymmetricExponentScale(invControlPosition,
                        m_minScaledControlPos, m_maxScaledControlPos, m_minScaledValue, m_maxScaledValue, 1.0 / m_skew);
                }
                else
                {
                    if (m_linearAccelerator != null)
                    {
                        functionValue = m_linearAccelerator.GetOutputValue(invControlPosition);
                    }
                    else
                    {
                        functionValue = ValueInterpolation.LinearScale(invControlPosition,
                            m_minScaledControlPos, m_maxScaledControlPos, m_minScaledValue, m_maxScaledValue);
                    }
                }
            }
            return functionValue;
        }

        public double FunctionToControl(double functionValue)
        {
            double controlPosition;
            // Unlike ControlToFunction, only values outside the scaled range snap to the ends. A
            // value inside a dead zone maps to the scaled end position.
            if (functionValue < m_minScaledValue)
            {
                controlPosition = m_minControlPos;
            }
            else if (functionValue > m_maxScaledValue)
            {
                controlPosition = m_maxControlPos;
            }
            else
            {
                // A zero-width scaled range would divide by zero in the scalers.
                if (m_minScaledValue == m_maxScaledValue)
                {
                    controlPosition = m_minControlPos;
                }
                else if (m_scaleType == ScaleType.Logarithmic)
                {
                    controlPosition = ValueInterpolation.LogToLinScale(functionValue,
                        m_minScaledValue, m_maxScaledValue, m_minScaledControlPos, m_maxScaledControlPos);
                }
                else if (m_scaleType == ScaleType.Dante)
                {
                    // NOTE: the logarithmic operator is still used but min / max will be moved up and down when mapping function positions
                    var offset = m_skew - m_minScaledValue;
                    controlPosition = ValueInterpolation.LogToLinScale(functionValue + offset,
                        m_minScaledValue + offset, m_maxScaledValue + offset, m_minScaledControlPos, m_maxScaledControlPos);
                }
                else if (m_scaleType == ScaleType.ExponentUnipolar)
                {
                    controlPosition = ValueInterpolation.ExponentScale(functionValue,
                        m_minScaledValue, m_maxScaledValue, m_minScaledControlPos, m_maxScaledControlPos, m_skew);
                }
                else if (m_scaleType == ScaleType.ExponentBipolar)
                {
                    controlPosition = ValueInterpolation.SymmetricExponentScale(functionValue,
                        m_minScaledValue, m_maxScaledValue, m_minScaledControlPos, m_maxScaledControlPos, m_skew);
                }
                else
                {
                    if (m_linearAccelerator != null)
                    {
                        controlPosition = m_linearAccelerator.GetInputValue(functionValue);
                    }
                    else
                    {
                        controlPosition = ValueInterpolation.LinearScale(functionValue,
                            m_minScaledValue, m_maxScaledValue, m_minScaledControlPos, m_maxScaledControlPos);
                    }
                }
            }
            controlPosition = ApplyControlInvert(controlPosition);
            return controlPosition;
        }

        public bool UseMe(PrepareEventArgs prepareEventArgs)
        {
            // Always accepts, which is why the builder can use it as the final fallback.
            return true;
        }
        #endregion

    }
}
