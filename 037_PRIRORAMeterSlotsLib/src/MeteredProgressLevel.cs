/*
 * Reports the largest progress value among the bound meter slots, never below the initial value.
 * NaN and non-positive readings count as the initial value. Refresh recomputes from scratch on
 * every call, and Reset, also called by the constructor, restores the initial value.
 */
using System;
using System.Linq;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;

namespace PRIRORA.MeterSlotsLib
{
    public class MeteredProgressLevel
    {
        private readonly double m_initProgressValue;
        private double m_progress;

        public MeterDisplayType DisplayType { get; set; }
        public MeterFormatConverter.SingleMeterBarInfo MeterInfo { get; set; }

        public MeteredProgressLevel(double initProgressValue)
        {
            m_initProgressValue = initProgressValue;
            Reset();
        }

        public double Progress
        {
            get
            {
                return m_progress;
            }
        }

        public void Refresh()
        {
            double maxProgressLevel = m_initProgressValue;

            if (MeterInfo != null)
            {
                foreach (MeterEntry entry in MeterInfo.MeterEntries)
                {
                    double progress = MeterSlots.GetRawMeterValue(entry);
                    if (double.IsNaN(progress) || progress <= 0)
                    {
                        progress = m_initProgressValue;
                    }
                    // For example, with an initial value of 0 and readings of 0.3 and NaN, the
                    // result is 0.3.
                    maxProgressLevel = Math.Max(maxProgressLevel, progress);
                }
            }

            m_progress = maxProgressLevel;
        }

        public void Reset()
        {
            m_progress = m_initProgressValue;
        }
    }
}
