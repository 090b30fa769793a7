using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.DeviceManagement
{
    /// <summary>
    /// Measures encoder speed in turns per second over a short sliding window and maps it to a
    /// gearing multiplier for deltas and a repeat count for scrolling.
    /// </summary>
    internal class EncoderSpeedVariableGearing
    {
        // Used only to log warnings from the object instead of raising errors
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(EncoderSpeedVariableGearing), SourceLevels.Warning);

        /// <summary>
        /// Get the multiplier to apply to the gearing for this control at its current state
        /// </summary>
        /// <returns></returns>
        public double GetDeltaGearingMultiplier()
        {
            // Direction is ignored, so only speed changes the gearing.
            double turnsPerSecond = Math.Abs(m_currentTurnsPerSecond);

            // NOTE If we want to do really nice versions which have decelerating delta with
            // deceleration we could manage with a curve, see the BoravoRotary::GetConstantTime.
            double multiplyFactor;
            // Bands from fast to slow: above 2.5 turns/s gives ×2, 0.75 to 2.5 gives an
            // exponential ramp, 0.4 to 0.75 gives ×1, 0.1 to 0.4 gives a ramp down to 0.4, and
            // below that gives ×0.4. For example, at 1.625 turns/s the exponent is 0.5, so 2^0.5 ≈
            // 1.41, and after the overall factor this is about 1.06.
            if (turnsPerSecond > MaxGearingIncreaseTurnsPerSecond)
            {
                multiplyFactor = GearingMaxIncreaseFactor;
            }
            else if (turnsPerSecond > MinGearingIncreaseTurnsPerSecond)
            {
                // Interpolate between boostFactorMin and boostFactorMax - this needs to be exponential or we get
                // awkward loss of control as we switch boost phases.
                multiplyFactor = Math.Pow(GearingMaxIncreaseFactor, (turnsPerSecond - MinGearingIncreaseTurnsPerSecond) / (MaxGearingIncreaseTurnsPerSecond - MinGearingIncreaseTurnsPerSecond));
            }
            else if (turnsPerSecond > MinGearingDecreaseTurnsPerSecond)
            {
                // Between thresholds, use a factor of 1 instead of a linear interpolation between boostFactorMin and
                // boostFactorMax - this gives a clear user understanding of the thresholds
                multiplyFactor = 1;
            }
            else if (turnsPerSecond > MaxGearingDecreaseTurnsPerSecond)
            {
                // Interpolate between a boostfactor of 1 and GearingMaxDecreaseFactor - not linear because we want the
                // reduction to get larger in proportion to the speed
                multiplyFactor = Math.Pow(GearingMaxDecreaseFactor, (MinGearingDecreaseTurnsPerSecond - turnsPerSecond) / (MinGearingDecreaseTurnsPerSecond - MaxGearingDecreaseTurnsPerSecond));
            }
            else
            {
                multiplyFactor = GearingMaxDecreaseFactor;
            }

            // Now adjust by the overall gearing factor
            double finalFactor = multiplyFactor * OverallGearingFactor;

            s_trace.TraceEvent(TraceEventType.Verbose, "GetDeltaGearingMultiplier: Current speed {0} so speed gearing {1:F3}, returning overall {2:F3}", turnsPerSecond, multiplyFactor, finalFactor);
            return finalFactor;
        }

        /// <summary>
        /// Depending on the speed of the encoder, we calculate a number of times that the scroll function should
        /// be called for a given encoder increment received. This allows the encoder to scroll more than one
        /// increment at a time.
        /// </summary>
        /// <returns></returns>
        public int GetScrollCountMultiplier()
        {
            double turnsPerSecond = Math.Abs(m_currentTurnsPerSecond);

            int scrollJumpFactor;
            if (turnsPerSecond > MaxScrollGearingIncreaseTurnsPerSecond)
            {
                scrollJumpFactor = ScrollGearingMaxIncreaseFactor;
            }
            else if (turnsPerSecond > MinScrollGearingIncreaseTurnsPerSecond)
            {
                // Interpolate between scrollJumpFactorMin and scrollJumpFactorMax - this needs to be exponential or we get
                // awkward loss of control as we switch boost phases.
                scrollJumpFactor = Convert.ToInt32(Math.Pow(ScrollGearingMaxIncreaseFactor, (turnsPerSecond - MinScrollGearingIncreaseTurnsPerSecond) / (MaxScrollGearingIncreaseTurnsPerSecond - MinScrollGearingIncreaseTurnsPerSecond)));
            }
            else
            {
                scrollJumpFactor = 1;
            }

            s_trace.TraceEvent(TraceEventType.Verbose, "GetScrollCountMultiplier: Current speed {0} so returning gearing {1}", turnsPerSecond, scrollJumpFactor);
            return scrollJumpFactor;
        }

        /// <summary>
        /// Call once for each delta received. The speed is recomputed on every call and stays
        /// unchanged between calls, so it is not reduced when the encoder stops.
        /// </summary>
        public void StoreNewIncomingDelta(int delta)
        {
            int nowTickCount = Environment.TickCount;
            lock (m_recentDeltaLock)
            {
                // Pop off old deltas. Use the unsigned subtraction method to avoid problems with the Ticks
                // counter looping back to zero after 23 days
                while (m_recentDeltas.Count > 0)
                {
                    DeltaAndTime oldestDelta = m_recentDeltas.Peek();
                    // Wrap-safe age check. The signed difference is reinterpreted as unsigned, so
                    // ages stay correct across the int wrap of TickCount.
                    if (unchecked((uint)(nowTickCount - oldestDelta.ReceivedTickCount)) <= RateMeasurementWindowMs)
                    {
                        break;
                    }

                    // Delta has expired - pop it off
                    DeltaAndTime expiredDelta = m_recentDeltas.Dequeue();

                    // Clears the merge target once it has expired, so a new delta in the same tick
                    // cannot add to a dequeued record.
                    if (expiredDelta == m_latestRecentDelta)
                    {
                        m_latestRecentDelta = null;
                    }

                    m_recentDeltasDeltaSum -= expiredDelta.Delta;
                }

                // Store this delta and time. If it's the same as the latest one (i.e. two in the one millisecond),
                // just add it to the sum instead of adding a new element - we don't really care about individual
                // times, just the speed over time.
                if (m_latestRecentDelta?.ReceivedTickCount == nowTickCount)
                {
                    m_latestRecentDelta.Delta += delta;
                }
                else
                {
                    var delAndTime = new DeltaAndTime { Delta = delta, ReceivedTickCount = nowTickCount };

                    m_recentDeltas.Enqueue(delAndTime);
                    m_latestRecentDelta = delAndTime;
                }

                m_recentDeltasDeltaSum += delta;

                // Use the window size unless we have less history than that because of where we are at the moment - e.g. startup.
                DeltaAndTime earliestDelta = m_recentDeltas.Peek();
                uint actualWindowSize = unchecked((uint)(nowTickCount - earliestDelta.ReceivedTickCount));
                double ratioOfExpectedIncrementsPerSecond;
                if (actualWindowSize == 0)
                {
                    // Don't let inf or NaN out the division below - wait for a later event
                    ratioOfExpectedIncrementsPerSecond = 0;
                }
                else
                {
                    // The oldest record's delta is left out because it marks the start of the
                    // window rather than movement within it. For example, deltas of 3 at t=0 and 5
                    // at t=10 give 5/10 increments per ms.
                    int sumAtEndOfWindow = (m_recentDeltasDeltaSum - earliestDelta.Delta);
                    ratioOfExpectedIncrementsPerSecond = (double)sumAtEndOfWindow / actualWindowSize;

                    s_trace.TraceEvent(TraceEventType.Verbose, "delta {0} at ticks {1} gives delta sum {2} during window of {3} ticks", delta, nowTickCount, sumAtEndOfWindow, actualWindowSize);
                }

                // Store the current speed in turns per second
                m_currentTurnsPerSecond = (ratioOfExpectedIncrementsPerSecond * 1000) / m_deltaPerTurn;
            }

            s_trace.TraceEvent(TraceEventType.Information, "Incoming delta {0} gives new averaged rate {1:F3} turns/s", delta, m_currentTurnsPerSecond);
        }

        // Use two records - one with total delta and one with origin tick count - so that we can efficiently keep
        // track of the sum of deltas seen in the period
        private class DeltaAndTime
        {
            public int Delta { get; set; }
            public int ReceivedTickCount { get; set; }
        }

        private const double MinGearingIncreaseTurnsPerSecond = 0.75;
        private const double MaxGearingIncreaseTurnsPerSecond = 2.5;
        private const double MinGearingDecreaseTurnsPerSecond = 0.4;
        private const double MaxGearingDecreaseTurnsPerSecond = 0.1;

        private const double GearingMaxIncreaseFactor = 2;
        private const double GearingMaxDecreaseFactor = 0.4;

        private const double OverallGearingFactor = 0.75;   // Overall scaling factor to get ScrollWheels close to how they used to work

        private const double MinScrollGearingIncreaseTurnsPerSecond = 1;
        private const double MaxScrollGearingIncreaseTurnsPerSecond = 5;
        private const int ScrollGearingMaxIncreaseFactor = 5;

        /// <summary>
        /// Deltas older than this many ms are dropped before each speed calculation.
        /// </summary>
        private const int RateMeasurementWindowMs = 50;

        private readonly Queue<DeltaAndTime> m_recentDeltas = new Queue<DeltaAndTime>();
        private int m_recentDeltasDeltaSum = 0;
        private DeltaAndTime m_latestRecentDelta = null;
        private readonly int m_deltaPerTurn;
        private double m_currentTurnsPerSecond;
        private readonly object m_recentDeltaLock = new object();

        public EncoderSpeedVariableGearing(int deltaPerTurn)
        {
            m_deltaPerTurn = deltaPerTurn;
        }
    }
}
