/*
 * Builds a gain curve for a dynamics attack/hold/release display. Time settings and their maxima
 * go in through SetTimes and SetMaxTimes. Each real change recomputes an array of NumPoints gain
 * values, and GraphChanged tells the view to fetch a copy with GetPlotValueArray. The horizontal
 * axis is split into three equal thirds, one per stage, and each stage's time is placed within its
 * third on a compressed scale. One private lock guards the shared state, and the positions worked
 * out during recalculation also feed the AttackPoint, HoldPoint and ReleasePoint marker indices.
 */
using System;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.DisplayUtils {
    public class DynTimeGraphCalc {
        public event EventHandler GraphChanged;

        /// <summary>
        /// Smallest point count SetNumPoints accepts; with 4 points each of the three stage regions
        /// still spans (4 - 1) / 3 = 1 step.
        /// </summary>
        public const int MinNumPoints = 4;
        private readonly object m_dataLock = new object();

        private int m_numPoints;
        /// <summary>
        /// Full-scale gain of the curve: the hold plateau sits at this level, it is the default for
        /// each maximum time, and GainReduction plots are mirrored against it.
        /// </summary>
        private const double OpenPlotLevel = 1;
        /// <summary>
        /// A stage's maximum time is what fills its whole third of the width; any time above its
        /// maximum stops recalculation entirely.
        /// </summary>
        private double m_maxAttackTime;
        private double m_maxHoldTime;
        private double m_maxReleaseTime;
        private double m_attackTime;
        private double m_holdTime;
        private double m_releaseTime;
        /// <summary>
        /// Fractional x positions, in points, of the end of attack, hold and release, each measured
        /// from the left edge and built on the previous one.
        /// </summary>
        private double m_attackPos;
        private double m_holdPos;
        private double m_releasePos;
        private double[] m_plotValues;
        private DynTimePlotType m_plotType;

        public int NumPoints => m_numPoints;
        public DynTimePlotType PlotType {
            get => m_plotType;
            set {
                // Assigning the same type does nothing; a new one recalculates and, if the times
                // are within limits, fires GraphChanged.
                if (m_plotType != value) {
                    m_plotType = value;
                    CalculatePlotData();
                }
            }
        }

        /// <summary>
        /// Nearest point to display attack peak time
        /// </summary>
        public int AttackPoint => LimitAndRound(m_attackPos);
        /// <summary>
        /// Nearest point to display hold end time
        /// </summary>
        public int HoldPoint => LimitAndRound(m_holdPos);
        /// <summary>
        /// Nearest point to display release end time
        /// </summary>
        public int ReleasePoint => LimitAndRound(m_releasePos);

        public DynTimeGraphCalc(int numPoints, DynTimePlotType initPlotType) {
            m_plotType = initPlotType;
            m_attackTime = 0;
            m_holdTime = 0;
            m_releaseTime = 0;
            m_attackPos = 0;
            m_holdPos = 0;
            m_releasePos = 0;
            m_maxAttackTime = OpenPlotLevel;
            m_maxHoldTime = OpenPlotLevel;
            m_maxReleaseTime = OpenPlotLevel;
            SetNumPoints(numPoints);
        }

        /// <summary>
        /// Clamps to the first..last index, then Convert.ToInt32 rounds to nearest with exact
        /// halves going to the even neighbour, e.g. 32.5 becomes 32 and 33.5 becomes 34.
        /// </summary>
        private int LimitAndRound(double xPos) {
            return Convert.ToInt32(xPos.RangeLimit(0, (double)m_numPoints - 1));
        }

        public void SetNumPoints(int numPoints) {
            // Requests below MinNumPoints, including zero or negative ones, become MinNumPoints,
            // so the array size and the (m_numPoints - 1) divisions stay valid.
            if (numPoints < MinNumPoints) {
                numPoints = Math.Max(numPoints, MinNumPoints);
            }
            lock (m_dataLock) {
                m_numPoints = numPoints;
                // A fresh zeroed array replaces the old one; if the current times are over their
                // limits, CalculatePlotData returns early, this zero array is what
                // GetPlotValueArray hands out, and no GraphChanged fires.
                m_plotValues = new double[m_numPoints];
            }
            CalculatePlotData();
        }

        /// <summary>
        /// A null argument leaves that maximum unchanged, and a recalculation runs only if some
        /// supplied value differs from the stored one.
        /// </summary>
        public void SetMaxTimes(double? maxAttackTime = null, double? maxHoldTime = null, double? maxReleaseTime = null) {
            var refreshNeeded = false;

            lock (m_dataLock) {
                if (maxAttackTime != null) {
                    refreshNeeded |= (maxAttackTime.Value != m_maxAttackTime);
                    m_maxAttackTime = maxAttackTime.Value;
                }
                if (maxHoldTime != null) {
                    refreshNeeded |= (maxHoldTime.Value != m_maxHoldTime);
                    m_maxHoldTime = maxHoldTime.Value;
                }
                if (maxReleaseTime != null) {
                    refreshNeeded |= (maxReleaseTime.Value != m_maxReleaseTime);
                    m_maxReleaseTime = maxReleaseTime.Value;
                }
            }

            if (refreshNeeded) {
                CalculatePlotData();
            }
        }

        /// <summary>
        /// Same update rule as SetMaxTimes: only supplied values are written and only a real change
        /// triggers CalculatePlotData.
        /// </summary>
        public void SetTimes(double? attackTime = null, double? holdTime = null, double? releaseTime = null) {
            var refreshNeeded = false;

            lock (m_dataLock) {
                if (attackTime != null) {
                    refreshNeeded |= (attackTime.Value != m_attackTime);
                    m_attackTime = attackTime.Value;
                }
                if (holdTime != null) {
                    refreshNeeded |= (holdTime.Value != m_holdTime);
                    m_holdTime = holdTime.Value;
                }
                if (releaseTime != null) {
                    refreshNeeded |= (releaseTime.Value != m_releaseTime);
                    m_releaseTime = releaseTime.Value;
                }
            }

            if (refreshNeeded) {
                CalculatePlotData();
            }
        }

        /// <summary>
        /// Recalculate plot data - threadsafe and fires GraphChanged event
        /// </summary>
        private void CalculatePlotData() {
            // Don't try calculating if the time is out of limit
            if (m_attackTime > m_maxAttackTime || m_holdTime > m_maxHoldTime || m_releaseTime > m_maxReleaseTime) {
                // Out-of-range times leave the previous curve and marker positions in place and
                // fire no event, until the time or its maximum is brought back in range.
                return;
            }

            lock (m_dataLock) {
                // Integer division: each stage gets an equal third of the last index, rounded
                // down, e.g. 100 points give 99 / 3 = 33 and 101 points give 100 / 3 = 33.
                double xIcrPerOneOver = (m_numPoints - 1) / 3;
                // A zero maximum gives zero progress rather than a divide by zero, collapsing that
                // stage to no width.
                var attackProgress = m_maxAttackTime == 0 ? 0 : m_attackTime / m_maxAttackTime;
                var holdProgress = m_maxHoldTime == 0 ? 0 : m_holdTime / m_maxHoldTime;
                var releaseProgress = m_maxReleaseTime == 0 ? 0 : m_releaseTime / m_maxReleaseTime;

                // We want the curve to speed up a lot closer to the left

                // This calculation stops the curve getting too steep for ultra fast things.
                m_attackPos = Math.Pow(attackProgress, 0.4) * xIcrPerOneOver;
                // The 0.4 power stretches short times: 10% of a maximum lands about 40% of the way
                // across its third and 100% fills it, so release ends no further right than 3 *
                // xIcrPerOneOver.
                m_holdPos = m_attackPos + Math.Pow(holdProgress, 0.4) * xIcrPerOneOver;
                m_releasePos = m_holdPos + Math.Pow(releaseProgress, 0.4) * xIcrPerOneOver;

                for (int i = 0; i < m_numPoints; i++) {
                    // Calculate amount of gain at each point along graph
                    double gain;

                    // With 100 points, full attack, zero hold and full release, the stages end at
                    // 33, 33 and 66: point 10 gives 10/33 ≈ 0.30, point 33 gives 1, point 50 gives
                    // 16/33 ≈ 0.48 and point 70 gives 0. A zero attack never enters the first
                    // branch, and equal hold and release positions are caught by the hold branch,
                    // so neither division sees a zero divisor.
                    if (i < m_attackPos) {
                        // Attack point
                        gain = i / m_attackPos;
                    } else if (i <= m_holdPos) {
                        // Between attack and hold point
                        gain = OpenPlotLevel;
                    } else if (i <= m_releasePos) {
                        // (On release curve)
                        gain = (m_releasePos - i) / (m_releasePos - m_holdPos);
                    } else {
                        // Pass-Through (after release point)
                        gain = 0;
                    }

                    // GainReduction inverts the plot
                    if (PlotType == DynTimePlotType.GainReduction) {
                        // GainReduction mirrors the curve, e.g. 0.30 becomes 0.70 and the
                        // pass-through tail becomes full scale.
                        gain = OpenPlotLevel - gain;
                    }

                    m_plotValues[i] = (gain) * OpenPlotLevel;
                }
            }
            // Reached only when the recalculation actually ran, after the lock is released and the
            // array is complete.
            GraphChanged?.Invoke(this, EventArgs.Empty);
        }

        // Arrays to draw the graph with
        public double[] GetPlotValueArray() {
            double[] arr;
            // Copying under the lock gives the caller a separate, complete array that a concurrent
            // recalculation can't change midway.
            lock (m_dataLock) {
                arr = new double[m_plotValues.Length];
                m_plotValues.CopyTo(arr, 0);
            }
            return arr;
        }
    }
}
