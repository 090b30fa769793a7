/*
 * Maps a control position to a function value and back through a table of function values paired
 * with reference points, interpolating between neighbouring entries. The constructor rescales the
 * reference points linearly onto the caller's control range. Both directions then search that
 * control-point array together with the config's function values through one shared interpolation
 * routine. Positions or values outside the scaled section clamp to the travel ends. Inversion is
 * applied to the position before mapping control to function and after mapping function to
 * control. Subclasses supply the config and can narrow when the law applies.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.TalbeVik.Laws
{
    public abstract class PiecewiseLaw : ILaw
    {
        /// <summary>
        /// Chooses the formula Scale uses between two table entries: LinearToLog for
        /// control-to-function and LogToLinear for function-to-control under logarithmic scaling.
        /// </summary>
        private enum InterpolationType
        {
            Linear,
            LinearToLog,
            LogToLinear
        }
        private static readonly Severity.SeverityTraceSource s_trace = new Severity.SeverityTraceSource("PiecewiseLaw", SourceLevels.Information);
        /// <summary>
        /// Holds the tables and their derived limits. MinScaledIndex and MaxScaledIndex mark the
        /// ends of the interpolated section: with firstSectionConstantValue the first segment is
        /// left out, so anything below point 1 clamps to the first value, and
        /// lastSectionConstantValue drops the final segment the same way.
        /// </summary>
        protected class PiecewiseLawConfigData
        {
            public double[] FunctionValues { get; }
            public IReadOnlyList<double> RefPoints { get; }

            public int NumPoints { get; }
            public double MinRefPosition { get; }
            public double MaxRefPosition { get; }
            public int MinIndex { get { return 0; } }
            public int MaxIndex { get; }
            public int MinScaledIndex { get; }
            public int MaxScaledIndex { get; }
            public double MinValue { get; }
            public double MaxValue { get; }
            public double MinScaledValue { get; }
            public double MaxScaledValue { get; }
            public ScaleType ScaleType { get; }
            public bool Inverted { get; }

            public PiecewiseLawConfigData(
                IReadOnlyList<double> functionValues,
                IReadOnlyList<double> refPoints,
                bool firstSectionConstantValue = false,
                bool lastSectionConstantValue = false,
                bool inverted = false,
                ScaleType scaleType = ScaleType.Linear)
            {
                PriroraAssert.Assert(functionValues.Count == refPoints.Count);
                // Needs more than two points, or more than three when an end section is constant,
                // so at least one interpolated segment remains after an end segment is dropped.
                PriroraAssert.Assert(functionValues.Count > (firstSectionConstantValue || lastSectionConstantValue ? 3 : 2));

                // Function values become an array because Scale hands them to Array.BinarySearch
                // as search keys or results.
                FunctionValues = functionValues.ToArray();
                RefPoints = refPoints;
                Inverted = inverted;
                ScaleType = scaleType;

                NumPoints = FunctionValues.Length;
                MaxIndex = NumPoints - 1;
                MinRefPosition = refPoints[0];
                MaxRefPosition = refPoints[NumPoints - 1];
                MinValue = functionValues[0];
                MaxValue = functionValues[NumPoints - 1];
                // Example: with 11 points and only the first section constant, MinScaledIndex is 1
                // and MaxScaledIndex is 10.
                MinScaledIndex = firstSectionConstantValue ? 1 : 0;
                MinScaledValue = functionValues[MinScaledIndex];
                MaxScaledIndex = lastSectionConstantValue ? MaxIndex - 1 : MaxIndex;
                MaxScaledValue = functionValues[MaxScaledIndex];

                // Logarithmic interpolation takes ratios and powers of the scaled values, so a
                // negative lower scaled value asserts and this config falls back to Linear.
                if (scaleType == ScaleType.Logarithmic && MinScaledValue < 0.0)
                {
                    PriroraAssert.Assert(false, "PiecewiseLaw doesn't support negative values with Logarithmic scaling");
                    ScaleType = ScaleType.Linear;
                }
            }
        }
        private readonly PiecewiseLawConfigData m_lawConfigData;
        /// <summary>
        /// Reference points rescaled onto the control range, index-aligned with FunctionValues.
        /// </summary>
        private readonly double[] m_controlPoints;
        private readonly double m_minControlPos;
        private readonly double m_maxControlPos;
        /// <summary>
        /// Control positions at MinScaledIndex and MaxScaledIndex; ControlToFunction clamps outside
        /// them.
        /// </summary>
        private readonly double m_minScaledControlPos;
        private readonly double m_maxScaledControlPos;

        protected PiecewiseLaw(
            PiecewiseLawConfigData configData,
            RealPrepareEventArgs prepareEventArgs,
            double maxControlPosition,
            double minControlPosition)
        {
            // Unsupported scale types are only logged; construction continues and any
            // non-logarithmic type interpolates linearly.
            if (configData.ScaleType != ScaleType.Linear && configData.ScaleType != ScaleType.Logarithmic)
            {
                s_trace.TraceEvent(TraceEventType.Error, "Scale type {0} not supported", configData.ScaleType);
            }
            // Only the static range check runs here, not the virtual UseThisLaw, so a subclass's
            // extra condition is not enforced at construction; a range mismatch throws
            // ArgumentException.
            if (!UseMe(configData, prepareEventArgs))
            {
                throw new System.ArgumentException("Function's prepareEventArgs incompatible with PiecewiseGainLaw");
            }
            m_lawConfigData = configData;
            m_controlPoints = new double[m_lawConfigData.NumPoints];
            m_minControlPos = minControlPosition;
            m_maxControlPos = maxControlPosition;
            
            // Scale reference points
            double inMin = m_lawConfigData.MinRefPosition;
            double inMax = m_lawConfigData.MaxRefPosition;
            // Example: reference points 0 to 4095 onto control 0 to 1 give a gradient of 1/4095,
            // so point 2368 lands near 0.578. Requires distinct first and last reference points.
            double gradient = (m_maxControlPos - m_minControlPos) / (inMax - inMin);
            for (int index = 0; index < m_lawConfigData.NumPoints; index++)
            {
                m_controlPoints[index] = (m_lawConfigData.RefPoints[index] - inMin) * gradient + m_minControlPos;
            }
            m_minScaledControlPos = m_controlPoints[m_lawConfigData.MinScaledIndex];
            m_maxScaledControlPos = m_controlPoints[m_lawConfigData.MaxScaledIndex];
        }

        /// <summary>
        /// Exact double comparison: the args' TravelMin and TravelMax must equal the first and last
        /// function values; args that are not RealPrepareEventArgs give false.
        /// </summary>
        protected static bool UseMe(PiecewiseLawConfigData configData, PrepareEventArgs prepareEventArgs)
        {
            var realPrepareEventArgs = prepareEventArgs as RealPrepareEventArgs;
            return realPrepareEventArgs != null && realPrepareEventArgs.TravelMin == configData.MinValue && realPrepareEventArgs.TravelMax == configData.MaxValue;
        }

        #region interface members
        /// <summary>
        /// Routes through the virtual UseThisLaw so subclasses can add conditions.
        /// </summary>
        bool ILaw.UseMe(PrepareEventArgs prepareEventArgs)
        {
            return UseThisLaw(prepareEventArgs);
        }

        protected virtual bool UseThisLaw(PrepareEventArgs prepareEventArgs)
        {
            return UseMe(m_lawConfigData, prepareEventArgs);
        }

        /// <summary>
        /// inputValues must ascend, as Array.BinarySearch requires. An exact hit returns the
        /// matching output entry unchanged.
        /// </summary>
        private double Scale(double inputValue, double[] inputValues, double[] outputValues, InterpolationType interpolationType)
        {
            int minIndex = m_lawConfigData.MinIndex;
            int maxIndex = m_lawConfigData.MaxIndex;
            // Binary search first to see if the input value is close to a parameter setting
            var gainIndex = System.Array.BinarySearch(inputValues, inputValue);

            double newVal;
            // If not found, BinarySearch returns a negative number.
            if (gainIndex < 0)
            {
                // The gainIndex found is the two control point indexes that the input value is between
                // gainIndex is the control point where the input value is less than the value at gainIndex
                // gainIndex -1 is the control point where the input value is greater than the value at gainIndex - 1
                // This value is a bitwise complement of the index of the next element that is larger than the value search for in the array
                // negative result should be taken to find the index of the value closest to the search value
                gainIndex = ~gainIndex;

                // Example: control points {0, 0.5, 1} and input 0.7: the complement gives 2, so
                // the value is interpolated between entries 1 and 2. An index of 0 means the input
                // is below the first entry; one past maxIndex means it is above the last.
                if (gainIndex <= 0)
                {
                    newVal = outputValues[minIndex];
                }
                else if (gainIndex > maxIndex)
                {
                    newVal = outputValues[maxIndex];
                }
                else 
                {
                    if (interpolationType == InterpolationType.LinearToLog)
                    {
                        newVal = ValueInterpolation.LinToLogScale(inputValue,
                            inputValues[gainIndex - 1], inputValues[gainIndex],
                            outputValues[gainIndex - 1], outputValues[gainIndex]);
                    }
                    else if (interpolationType == InterpolationType.LogToLinear)
                    {
                        newVal = ValueInterpolation.LogToLinScale(inputValue,
                            inputValues[gainIndex - 1], inputValues[gainIndex],
                            outputValues[gainIndex - 1], outputValues[gainIndex]);
                    }
                    else
                    {
                        newVal = ValueInterpolation.LinearScale(inputValue,
                            inputValues[gainIndex - 1], inputValues[gainIndex],
                            outputValues[gainIndex - 1], outputValues[gainIndex]);
                    }
                }
            }
            else
            {
                // return the parameter directly found using binary search
                newVal = outputValues[gainIndex];
            }

            return newVal;
        }

        public double ControlToFunction(double controlPosition)
        {
            double minValue = m_lawConfigData.MinValue;
            double maxValue = m_lawConfigData.MaxValue;

            double functionValue;
            var invertedControlPosition = ApplyControlInvert(controlPosition);
            // The equality tests let an exact end position return MinValue or MaxValue even with
            // no constant section. With a constant first section, any position below the second
            // control point gives MinValue, e.g. 0.003 when that point is about 0.0049.
            if (invertedControlPosition < m_minScaledControlPos || invertedControlPosition == m_minControlPos)
            {
                functionValue = minValue;
            }
            else if (invertedControlPosition > m_maxScaledControlPos || invertedControlPosition == m_maxControlPos)
            {
                functionValue = maxValue;
            }
            else
            {
                InterpolationType interpolationType;
                if (m_lawConfigData.ScaleType == ScaleType.Logarithmic)
                {
                    interpolationType = InterpolationType.LinearToLog;
                }
                else
                {
                    interpolationType = InterpolationType.Linear;
                }
                functionValue = Scale(invertedControlPosition, m_controlPoints, m_lawConfigData.FunctionValues, interpolationType);
            }
            return functionValue;
        }

        public double FunctionToControl(double functionValue)
        {
            double controlPosition;
            // Mirrors the control clamps: a value below MinScaledValue, or equal to MinValue, goes
            // to the minimum control position, so with a constant first section a value on that
            // segment never lands mid-segment.
            if (functionValue < m_lawConfigData.MinScaledValue || functionValue == m_lawConfigData.MinValue)
            {
                controlPosition = m_minControlPos;
            }
            else if (functionValue > m_lawConfigData.MaxScaledValue || functionValue == m_lawConfigData.MaxValue)
            {
                controlPosition = m_maxControlPos;
            }
            else
            {
                InterpolationType interpolationType;
                if (m_lawConfigData.ScaleType == ScaleType.Logarithmic)
                {
                    interpolationType = InterpolationType.LogToLinear;
                }
                else
                {
                    interpolationType = InterpolationType.Linear;
                }
                // Function values are the search keys here, so they must ascend.
                controlPosition = Scale(functionValue, m_lawConfigData.FunctionValues, m_controlPoints, interpolationType);
            }
            // Inversion comes last so the returned position is in the caller's orientation.
            controlPosition = ApplyControlInvert(controlPosition);
            return controlPosition;
        }

        /// <summary>
        /// Reflects within the control range: with 0 to 1, 0.3 becomes 0.7, and applying it twice
        /// restores the input.
        /// </summary>
        private double ApplyControlInvert(double controlPosition)
        {
            if (m_lawConfigData.Inverted)
            {
                return m_minControlPos + (m_maxControlPos - controlPosition);
            }
            return controlPosition;
        }
        #endregion
    }
}
