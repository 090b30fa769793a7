/*
 * Collects segment counts from meter slots that report a number of lit segments. It keeps the
 * highest signal and peak segment across all bound entries and notes whether any entry is
 * overloaded. Refresh publishes the outputs of ProcessMeterSlots whatever success flag it returns,
 * so values gathered from readable entries are shown even when other entries fail. With no entries
 * or no MeterInfo, the segments read 0 and the overload flag reads false.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.DisplayUtils;

namespace PRIRORA.MeterSlotsLib
{
    public class MeteredDawControlSignalLevel
    {
        private const int DefaultSignalSegment = 0;
        private const int DefaultPeakSegment = 0;
        private const bool DefaultOverloadState = false;

        public int SignalSegment { get; private set; }
        public int PeakSegment { get; private set; }
        public bool IsOverloaded { get; private set; }
        public MeterFormatConverter.SingleMeterBarInfo MeterInfo { get; set; }

        public MeteredDawControlSignalLevel()
        {
            SignalSegment = DefaultSignalSegment;
            PeakSegment = DefaultPeakSegment;
            IsOverloaded = DefaultOverloadState;
        }

        public void Refresh()
        {
            int signalLevelSegment;
            int peakLevelSegment;
            bool overloaded;

            // Each Refresh computes from scratch; nothing carries over from the previous call.
            ProcessMeterSlots(out signalLevelSegment, out peakLevelSegment, out overloaded);

            SignalSegment = signalLevelSegment;
            PeakSegment = peakLevelSegment;
            IsOverloaded = overloaded;
        }

        private bool ProcessMeterSlots(out int maxSignalLevelSegment, out int maxPeakLevelSegment, out bool isOverloaded)
        {
            // Starting at 0 means zero or negative counts never show, and with no usable entries
            // the outputs stay at 0.
            int currentMaxSignalLevelSegment = DefaultSignalSegment;
            int currentMaxPeakLevelSegment = DefaultPeakSegment;
            bool currentIsOverloaded = false;

            // Cleared by a missing MeterInfo, a wrong signal format, missing cached contents, a
            // NaN level, or a conversion overflow.
            bool allSegmentsAcquired = true;

            if (MeterInfo == null)
            {
                allSegmentsAcquired = false;
            }
            else
            {
                foreach (MeterEntry entry in MeterInfo.MeterEntries)
                {
                    // Entries in any other format trigger an assert and are skipped without
                    // affecting the maxima.
                    if (MeterSlots.GetSignalFormat(entry) != SignalFormat.NumberOfLitSegments)
                    {
                        PriroraAssert.Assert(false, "MeteredDawControlSignalLevel.ProcessMeterSlots given unsupported meter signal format " + MeterSlots.GetSignalFormat(entry));
                        allSegmentsAcquired = false;
                        continue;
                    }

                    MeterValuesCache.MeterSlotContents? meterSlotContents = MeterSlots.GetRawPeakOverloadValue(entry);

                    // No value means the cache holds nothing for this entry yet.
                    if (!meterSlotContents.HasValue)
                    {
                        allSegmentsAcquired = false;
                        continue;
                    }

                    var signalLevel = meterSlotContents.Value.Level;
                    var peakValue = meterSlotContents.Value.Peak;
                    var isOverload = meterSlotContents.Value.IsOverload;

                    if (!double.IsNaN(signalLevel))
                    {
                        try
                        {
                            // Convert.ToInt32 rounds half to even, so 2.5 becomes 2 and 3.5
                            // becomes 4. A NaN or out-of-range peak throws OverflowException on
                            // the next line, after the signal maximum has already been updated.
                            currentMaxSignalLevelSegment = Math.Max(currentMaxSignalLevelSegment, Convert.ToInt32(signalLevel));
                            currentMaxPeakLevelSegment = Math.Max(currentMaxPeakLevelSegment, Convert.ToInt32(peakValue));
                        }
                        catch (OverflowException)
                        {
                            allSegmentsAcquired = false;
                            PriroraAssert.Assert(false, "MeteredDawControlSignalLevel.ProcessMeterSlots: OverflowException processing " + meterSlotContents);
                        }

                        // The overload state is still merged when conversion overflowed, provided
                        // the level itself is not NaN.
                        currentIsOverloaded |= isOverload;
                    }
                    else
                    {
                        allSegmentsAcquired = false;
                    }
                }
            }

            maxSignalLevelSegment = currentMaxSignalLevelSegment;
            maxPeakLevelSegment = currentMaxPeakLevelSegment;
            isOverloaded = currentIsOverloaded;

            return allSegmentsAcquired;
        }
    }
}
