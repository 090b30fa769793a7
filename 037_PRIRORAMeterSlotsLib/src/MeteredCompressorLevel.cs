/*
 * Derives a single dB level for a compressor meter from its bound slots and exposes it as a fill
 * fraction for the configured display type. Refresh converts each slot's linear value to dB and
 * keeps the smallest one, starting from the initial value, so the stored level never rises above
 * that initial value. Reset, which the constructor also calls, restores the initial level.
 */
using System;
using System.Linq;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.MeterSlotsLib
{
    public class MeteredCompressorLevel
    {
        private readonly double m_initValueDecibels;

        public double DecibelLevel { get; private set; }
        public MeterDisplayType DisplayType { get; set; }
        public MeterFormatConverter.SingleMeterBarInfo MeterInfo { get; set; }

        public MeteredCompressorLevel(double initValueDecibels, MeterDisplayType displayType)
        {
            m_initValueDecibels = initValueDecibels;
            DisplayType = displayType;

            Reset();
        }

        public double MeterFillProportion
        {
            get { return MeterTableScale.GetMeterFill(DecibelLevel, DisplayType); }
        }

        public void Refresh()
        {
            double maxSignalLevel = m_initValueDecibels;

            if (MeterInfo != null)
            {
                foreach (MeterEntry entry in MeterInfo.MeterEntries)
                {
                    // The meter value for the entry is specified as linear power, so convert the value into dB
                    double rawMeterValue = MeterSlots.GetRawMeterValue(entry);
                    double signalLevel;
                    // Zero, negative and NaN readings have no logarithm, so they take the initial
                    // value and cannot lower the result.
                    if (double.IsNaN(rawMeterValue) || rawMeterValue <= 0)
                    {
                        signalLevel = m_initValueDecibels;
                    }
                    else
                    {
                        // Convert linear power into dB
                        signalLevel = 20 * Math.Log10(rawMeterValue);
                    }
                    // For example, with an initial value of 0 dB and readings of 0.5 and 0.1, the
                    // candidates are -6.02 and -20 dB, and the result is -20 dB.
                    maxSignalLevel = Math.Min(maxSignalLevel, signalLevel);
                }
            }

            DecibelLevel = maxSignalLevel;
        }

        public void Reset()
        {
            DecibelLevel = m_initValueDecibels;
        }
    }
}
