/*
 * Combines several EQ response curves into one graph and computes a gate's level transfer curve
 * for display. MultiEQGraphCalc keeps one EQGraphCalc per function, all built with the same
 * frequency range and point count. Update writes one calculator under m_dataLock and then raises
 * GraphChanged with that function's index. Readers sum the curves point by point under the same
 * lock and wrap phase only after summing. GateDynGraphCalc extends DynGraphCalc: under DataLock,
 * CalculatePlotData recomputes the range marker position and then maps each plotted input level to
 * an output level.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib.Ranges;
using PRIRORA.Utils;
using System.Xml.Serialization;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// Scale properties and GetPoint read calculator 0, so numFunctions must be at least 1 or those
    /// members index past the end of the array.
    /// </summary>
    public class MultiEQGraphCalc : IMultiEQGraphCalc
    {
        private int m_numFunctions;

        private readonly EQGraphCalc[] m_eqGraphCalcs;

        /// <summary>
        /// Per-function flag, initially all true; a false entry leaves the function out of the
        /// summed curve but still readable through GetSinglePlotValueArray.
        /// </summary>
        private readonly bool[] m_functionValid;

        private object m_dataLock = new object();

        public double MinFreq => m_eqGraphCalcs[0].MinFreq;
        public double MaxFreq => m_eqGraphCalcs[0].MaxFreq;
        public int NumPoints => m_eqGraphCalcs[0].NumPoints;
        public double MaxPlottedPhaseDegrees => m_eqGraphCalcs[0].MaxPlottedPhaseDegrees;
        public int NumFunctions => m_numFunctions;

        public MultiEQGraphCalc(
            double minFreq, double maxFreq, int numPoints, int numFunctions,
            bool plotGain = true, bool plotPhase = false, double maxPlottedPhaseDegrees = 180.0
            )
        {
            m_numFunctions = numFunctions;
            m_eqGraphCalcs = new EQGraphCalc[m_numFunctions];

            for (int i = 0; i < m_numFunctions; i++)
            {
                // wrapPhase is false because the phases are summed here across bands first and
                // wrapped after that, not inside each calculator.
                m_eqGraphCalcs[i] = new EQGraphCalc(minFreq, maxFreq, numPoints, plotGain, plotPhase, maxPlottedPhaseDegrees, wrapPhase: false);
            }

            m_functionValid = Enumerable.Repeat(true, m_numFunctions).ToArray();
        }

        #region magnitude

        /// <summary>
        /// functionNum indexes the calculator array directly, so an out-of-range value throws. The
        /// event is raised after the lock is released, so subscribers run without holding
        /// m_dataLock.
        /// </summary>
        public void Update(int functionNum, EQGraphValueEventArgs graphValueEventArgs)
        {
            lock(m_dataLock)
            {
                m_eqGraphCalcs[functionNum].Update(graphValueEventArgs);
            }

            OnGraphChanged(new GraphUpdateEventArgs(functionNum));
        }

        /// <summary>
        /// No curve data is recalculated here; the flag only changes which functions
        /// GetPlotValueArray adds into the total.
        /// </summary>
        public void SetFunctionValid(int functionNum, bool functionValid)
        {
            m_functionValid[functionNum] = functionValid;

            OnGraphChanged(new GraphUpdateEventArgs(functionNum));
        }

        /// <summary>
        /// Curves are added value by value, so dB gains of stacked bands combine: +3 dB from one
        /// band and -1 dB from another give 2 dB at that point. If no function passes the valid and
        /// in-circuit filters, the result is all zeros.
        /// </summary>
        public double[] GetPlotValueArray(bool onlyInCircuit, EQGraphPlotType plotType = EQGraphPlotType.db)
        {
            double[] plotArray = new double[NumPoints];

            lock (m_dataLock)
            {
                for (int i = 0; i < NumFunctions; i++)
                {
                    if (!m_functionValid[i])
                    {
                        continue;
                    }

                    bool inCircuit = m_eqGraphCalcs[i].GraphInCircuit();
                    // With onlyInCircuit false, every valid function is summed whatever its
                    // in-circuit state.
                    if (!onlyInCircuit || inCircuit)
                    {
                        double[] singlePlotArray = m_eqGraphCalcs[i].GetPlotValueArray(plotType);

                        for (int j = 0; j < NumPoints; j++)
                        {
                            plotArray[j] += singlePlotArray[j];
                        }
                    }
                }
            }

            // check if this is one of the special cases where we need to wrap around using custom wrapping
            if(plotType == EQGraphPlotType.phase)
            {
                // Wrapping the total rather than each band means two 120 degree bands reach
                // WrapPhase as 240, not as two separately wrapped values.
                EQGraphCalc.WrapPhase(plotArray, MaxPlottedPhaseDegrees);
            }

            return plotArray;
        }

        /// <summary>
        /// m_functionValid is ignored here. inCircuit and the data are read under one lock, so they
        /// describe the same state.
        /// </summary>
        public double[] GetSinglePlotValueArray(int functionNum, out bool inCircuit, EQGraphPlotType plotType = EQGraphPlotType.db)
        {
            double[] plotArray;
            lock (m_dataLock)
            {
                inCircuit = m_eqGraphCalcs[functionNum].GraphInCircuit();
                plotArray = m_eqGraphCalcs[functionNum].GetPlotValueArray(plotType);
            }

            // check if this is one of the special cases where we need to wrap around using custom wrapping
            if (plotType == EQGraphPlotType.phase)
            {
                EQGraphCalc.WrapPhase(plotArray, MaxPlottedPhaseDegrees);
            }

            return plotArray;
        }

        public double GetPoint(double frequency)
        {
            // it doesn't matter which one we pick, they should all have same scale
            return m_eqGraphCalcs[0].GetPoint(frequency);
        }

        public double GetOctaveWidth()
        {
            return m_eqGraphCalcs[0].GetOctaveWidth();
        }

        #endregion

        #region events

        public event EventHandler<GraphUpdateEventArgs> GraphChanged;

        /// <summary>
        /// Raise event to notify any subscribers. Null
        /// subscribers prevented in event semantics.
        /// </summary>
        private void OnGraphChanged(GraphUpdateEventArgs args)
        {
            EventHandler<GraphUpdateEventArgs> handler = GraphChanged;
            handler?.Invoke(this, args);
        }

        #endregion

    }

    /// <summary>
    /// m_range is the lowest allowed gain change in dB, m_slope is the expansion factor below
    /// threshold (default 2), and m_invert mirrors the input about the threshold.
    /// </summary>
    public class GateDynGraphCalc : DynGraphCalc
    {
        private double m_range;
        private double m_slope;
        private bool m_invert;

        /// <summary>
        /// Requirements note:
        /// * While this value can be displayed
        /// by the GUI, we shouldn't actually
        /// request the effective range!
        /// </summary>
        public double RangePosition { get; private set; }

        /// <summary>
        /// Gets the rounded up version of the range point.
        /// </summary>
        public int RangePoint => RoundAndLimit(RangePosition);

        public GateDynGraphCalc(int numPoints, double plotRange)
            : base(plotRange)
        {
            m_range = 0;
            m_slope = 2.0;

            RangePosition = 0;

            SetNumPoints(numPoints);
        }

        /// <summary>
        /// A null argument leaves that setting unchanged. valuesChanged only covers range, slope
        /// and invert; threshold and knee are compared by the base SetValues.
        /// </summary>
        public void SetValues(
            double? range = null, double? slope = null, double? threshold = null,
            double? knee = null, bool? invert = null)
        {
            bool valuesChanged = false;

            lock (DataLock)
            {
                if (range.HasValue)
                {
                    valuesChanged |= (range.Value != m_range);
                    m_range = range.Value;
                }

                if (slope.HasValue)
                {
                    valuesChanged |= (slope.Value != m_slope);
                    m_slope = slope.Value;
                }

                if (invert.HasValue)
                {
                    valuesChanged |= (invert.Value != m_invert);
                    m_invert = invert.Value;
                }
            }

            base.SetValues(valuesChanged, threshold, knee);
        }

        protected override void CalculatePlotData()
        {
            lock (DataLock)
            {
                UpdateRangePosition();

                // intermediate gain calc variables
                double a;
                double b;
                double c;
                GetIntermediateGainCalcVariables(out a, out b, out c);

                // plot through automation line
                double[] plotValues = new double[NumPoints];
                for (int i = 0; i < NumPoints; i++)
                {
                    plotValues[i] = CalculateOutputValueDb(PlotInputLevels[i], a, b, c);
                }

                SetNewPlotValues(plotValues);
            }
        }

        /// <summary>
        /// Finds how far below threshold the straight segment's gain change, (T - x)(1 - slope),
        /// reaches range: -range / (slope - 1). For range -40 and slope 2 that is 40 dB, divided by
        /// DbPerPoint to give points. Slope 1 never reaches range, so 1e6 is used. The result is
        /// held to at least 1 point and placed above threshold when inverted.
        /// </summary>
        private void UpdateRangePosition()
        {
            double gainReduction = m_slope - 1.0;
            double inverseSlope = gainReduction != 0.0 ? -m_range / gainReduction : 1e6;
            double position = (inverseSlope) / DbPerPoint;
            position = RangeLimitHelper.RangeLimit(position, 1.0, double.MaxValue);

            RangePosition = m_invert ? (ThresholdPosition + position) : (ThresholdPosition - position);
        }

        #region automation line

        /// <summary>
        /// This overload converts a plot position through GetInputLevel and reads the gate settings
        /// without taking DataLock.
        /// </summary>
        public override double CalculateOutputValueDb(double inputPosition)
        {
            double a;
            double b;
            double c;
            GetIntermediateGainCalcVariables(out a, out b, out c);

            return CalculateOutputValueDb(GetInputLevel(inputPosition), a, b, c);
        }

        private void GetIntermediateGainCalcVariables(
            out double a,
            out double b,
            out double c)
        {
            // These make the knee quadratic meet both straight segments: at T - K/2 it gives (1 -
            // slope)K/2 and at T + K/2 it gives 0. With Knee zero, a and b are not finite, but the
            // middle branch is then empty and never uses them.
            a = (1.0 - m_slope) / (2.0 * Knee);
            b = (m_slope - 1.0) * (2.0 * Threshold + Knee) / Knee;
            c = Threshold + Knee / 2.0;
        }

        /// <summary>
        /// Example with threshold -40, knee 0, slope 2, range -30: input -50 gives -10 dB of change
        /// and an output of -60. Input -80 gives -40, which is limited to -30, so the output is
        /// -110. When inverted, the mirrored value only selects the gain; it is added to the
        /// unmirrored input.
        /// </summary>
        private double CalculateOutputValueDb(
            double inputValueDb,
            double a,
            double b,
            double c)
        {
            // flip input db about threshold if inverted
            double gainCalcInputValueDb = m_invert ? (2.0 * Threshold - inputValueDb) : inputValueDb;

            double gainReductionDb;
            if (gainCalcInputValueDb <= Threshold - Knee / 2.0)
            {
                gainReductionDb = (Threshold - gainCalcInputValueDb) * (1.0 - m_slope);
            }
            else if (gainCalcInputValueDb < Threshold + Knee / 2.0)
            {
                gainReductionDb = a * ((gainCalcInputValueDb + c) * (gainCalcInputValueDb + c)) + b * gainCalcInputValueDb;
            }
            else
            {
                gainReductionDb = 0.0;
            }

            // apply range
            if (gainReductionDb < m_range)
            {
                gainReductionDb = m_range;
            }

            return inputValueDb + gainReductionDb;
        }

        #endregion

    }
}
