/*
 * Converts incoming delta messages into integer steps in a fixed target range. Fractional
 * leftovers are carried in m_pendingDeltaFraction between calls, so small deltas eventually add up
 * to a step. The carry is dropped when consecutive deltas arrive more than SmallDeltaTimeout
 * milliseconds apart.
 */
using System;

namespace PRIRORA.NetworkTypes
{
    public class DeltaValueDecoder
    {
        private readonly int m_targetNominalFullScaleDelta;
        private readonly int m_targetMinDelta;

        // Pending scaled fractional deltas.
        private double m_pendingDeltaFraction;

        // Pending deltas are discarded if no delta arrives within SmallDeltaTimeout.
        private const int SmallDeltaTimeout = 2000;
        /// <summary>
        /// Starts at 0, so on the first call the difference equals the current tick count, and the
        /// carry is reset unless that count is at most 2000.
        /// </summary>
        private int m_lastDeltaTickCount;


        public DeltaValueDecoder(int targetNominalFullScaleDelta, int targetMinDelta = 1)
        {
            m_targetNominalFullScaleDelta = targetNominalFullScaleDelta;
            m_targetMinDelta = targetMinDelta;

            m_pendingDeltaFraction = 0;
        }


        public int ProcessDeltaValue(DeltaValueEventArgs deltaValueEventArgs)
        {
            int tickCount = Environment.TickCount;
            int tickCountDifference = tickCount - m_lastDeltaTickCount;
            m_lastDeltaTickCount = tickCount;
            // A gap below 0 or above 2000 ms clears the carry, so a leftover fraction from an
            // earlier burst of deltas cannot add an extra step to a new one.
            if (tickCountDifference < 0 || tickCountDifference > SmallDeltaTimeout)
            {
                m_pendingDeltaFraction = 0;
            }

            // The carry is passed by ref and updated in place, which keeps the remainder across
            // calls.
            return deltaValueEventArgs.GetAntiAliasedScaledDeltaAndAccumulate(m_targetNominalFullScaleDelta, m_targetMinDelta,
                                                                               ref m_pendingDeltaFraction);
        }
    }
}
