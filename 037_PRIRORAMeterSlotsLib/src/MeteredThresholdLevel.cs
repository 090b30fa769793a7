/*
 * Compares the loudest bound meter slot with a threshold given in dB, working in linear units.
 * Setting ThresholdDb converts the threshold to linear once. Refresh converts logarithmic slot
 * readings to linear and keeps the largest non-NaN value, starting from 0. The four comparison
 * properties test that stored level against the linear threshold.
 */
using System;
using System.Linq;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;

namespace PRIRORA.MeterSlotsLib
{
    public class MeteredThresholdLevel
    {
        private const double InitLevel = 0;

        private double m_level;
        private double m_threshold;
        /// <summary>
        /// Kept so the setter can skip reconversion when the value is unchanged.
        /// </summary>
        private double m_thresholdDb;

        public MeterFormatConverter.SingleMeterBarInfo MeterInfo { get; set; }

        public double ThresholdDb
        {
            get { return m_thresholdDb; }
            set
            {
                if (!m_thresholdDb.Equals(value))
                {
                    m_thresholdDb = value;
                    // For example, -6 dB becomes about 0.501 linear.
                    m_threshold = ConvertLogToLinearFormat(m_thresholdDb);
                }
            }
        }

        public bool LevelIsOverThreshold
        {
            get { return m_level > m_threshold; }
        }

        public bool LevelIsAtOrOverThreshold
        {
            get { return m_level >= m_threshold; }
        }

        public bool LevelIsUnderThreshold
        {
            get { return m_level < m_threshold; }
        }

        public bool LevelIsAtOrUnderThreshold
        {
            get { return m_level <= m_threshold; }
        }

        public MeteredThresholdLevel(double thresholdDb)
        {
            m_thresholdDb = thresholdDb;
            m_threshold = ConvertLogToLinearFormat(thresholdDb);
        }

        public void Refresh()
        {
            // Starting at 0 means no entries, or only NaN readings, give a level of 0, which is
            // under any finite threshold because the converted threshold is always positive.
            double maxLevel = 0;
            if (MeterInfo != null)
            {
                foreach (MeterEntry entry in MeterInfo.MeterEntries)
                {
                    double rawMeterValue = MeterSlots.GetRawMeterValue(entry);
                    if (double.IsNaN(rawMeterValue))
                    {
                        // NaN counts as 0 linear, which cannot raise the level, so the entry is skipped
                        // before any log conversion.
                        rawMeterValue = InitLevel;
                        continue;
                    }

                    switch (MeterSlots.GetSignalFormat(entry))
                    {
                        case SignalFormat.Linear:
                            break;
                        case SignalFormat.Logarithmic:
                            // For example, a reading of -20 dB becomes 0.1.
                            rawMeterValue = ConvertLogToLinearFormat(rawMeterValue);
                            break;
                        default:
                            // Throws out of Refresh before m_level is updated.
                            throw new NotSupportedException("Unsupported meter signal format");
                    }

                    maxLevel = Math.Max(maxLevel, rawMeterValue);
                }
            }

            m_level = maxLevel;
        }

        public void Reset()
        {
            m_level = 0;
        }

        private double ConvertLogToLinearFormat(double logValue)
        {
            // 10^(dB/20): 0 dB gives 1 and -20 dB gives 0.1.
            return Math.Pow(10, 0.05 * logValue);
        }
    }
}
