/*
 * Provides two meter-slot variants that add time-based peak hold on top of the base slot update;
 * the linear one also latches an overload flag. Each UpdateSlotVal call first lets the base store
 * the new value, then refreshes the derived fields unless ManuallyUpdatedFields marks them as set
 * elsewhere. Hold durations are compared with Stopwatch timestamp differences after conversion by
 * GetStopWatchTicks.
 */
using System.Diagnostics;

namespace PRIRORA.MeterSlotsLib
{
    internal class LinearValueMeterSlot : MeterSlot
    {
        /// <summary>
        /// On a linear scale, any slot value of 1.0 or above counts as overload.
        /// </summary>
        protected const double OverloadThreshold = 1.0;

        private long m_lastPeakUpdateTimestamp;
        private long m_lastOverloadUpdateTimestamp;

        public override void UpdateSlotVal(double newSlotVal, double peakHoldDuration, double overloadDuration)
        {
            base.UpdateSlotVal(newSlotVal, peakHoldDuration, overloadDuration);

            if (!ManuallyUpdatedFields.HasFlag(ManuallyUpdatedFields.PeakHoldVal))
            {
                UpdatePeakVal(peakHoldDuration);
            }

            if (!ManuallyUpdatedFields.HasFlag(ManuallyUpdatedFields.Overload))
            {
                UpdateOverload(overloadDuration);
            }
        }

        protected void UpdatePeakVal(double peakHoldDuration)
        {
            // The peak is replaced when exceeded, when still NaN, or when the hold time has run
            // out. For example, with a held peak of 0.8 and a new value of 0.5, the peak stays at
            // 0.8 until the hold period passes, then drops to 0.5.
            if (SlotVal > PeakHoldVal || double.IsNaN(PeakHoldVal) || Stopwatch.GetTimestamp() - m_lastPeakUpdateTimestamp > GetStopWatchTicks(peakHoldDuration))
            {
                PeakHoldVal = SlotVal;
                m_lastPeakUpdateTimestamp = Stopwatch.GetTimestamp();
            }
        }

        protected void UpdateOverload(double overloadHoldDuration)
        {
            if (SlotVal >= OverloadThreshold)
            {
                Overload = true;
                m_lastOverloadUpdateTimestamp = Stopwatch.GetTimestamp();
            }
            else
            {
                // Overload clears only once the value has stayed under the threshold for longer
                // than the hold time since the last overloading sample.
                if (Overload && Stopwatch.GetTimestamp() - m_lastOverloadUpdateTimestamp > GetStopWatchTicks(overloadHoldDuration))
                {
                    Overload = false;
                }
            }
        }
    }

    internal class LogValueMeterSlot : MeterSlot
    {
        private long m_lastPeakUpdateTimestamp;

        public override void UpdateSlotVal(double newSlotVal, double peakHoldDuration, double overloadDuration)
        {
            base.UpdateSlotVal(newSlotVal, peakHoldDuration, overloadDuration);

            if (!ManuallyUpdatedFields.HasFlag(ManuallyUpdatedFields.PeakHoldVal))
            {
                UpdatePeakVal(peakHoldDuration);
            }
        }

        protected void UpdatePeakVal(double peakHoldDuration)
        {
            // There is no NaN test here. A NaN peak compares false against every value, so it is
            // replaced only once the hold time has elapsed.
            if (SlotVal > PeakHoldVal || Stopwatch.GetTimestamp() - m_lastPeakUpdateTimestamp > GetStopWatchTicks(peakHoldDuration))
            {
                PeakHoldVal = SlotVal;
                m_lastPeakUpdateTimestamp = Stopwatch.GetTimestamp();
            }
        }
    }
}
