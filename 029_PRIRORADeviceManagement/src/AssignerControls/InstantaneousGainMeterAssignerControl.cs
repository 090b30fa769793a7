/*
 * Reduces the meters feeding one tile meter bar to a single dB level and sends it to that bar's
 * driver. UpdateLevel reads each meter's raw value from the MeterSlots cache, converts linear
 * values to dB unless ValuesAlreadydB is set, and keeps the largest or smallest result according
 * to the CombineAs chosen at construction. Subclasses differ only in which CombineAs they pass.
 * The driver is turned off when there is no bar info, no entries, invalid output or no usable
 * value.
 */
using System;
using System.Linq;
using PRIRORA.DisplayUtils;
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    /// <summary>
    /// Base class for Gain Functions: uses instantaneous meter data.
    /// </summary>
    public abstract class InstantaneousGainMeterAssignerControl : MeterAssignerControl
    {
        /// <summary>
        /// Used instead of the logarithm for a linear value of exactly 0, where 20·log10 would give
        /// negative infinity.
        /// </summary>
        private const double ZeroLevelDb = -1000.0;

        /// <summary>
        /// Chooses how several meter entries are reduced to one level: Max keeps the loudest value,
        /// Min the quietest.
        /// </summary>
        public enum CombineAs
        {
            Max,
            Min
        }

        private readonly CombineAs m_combineAs;


        protected InstantaneousGainMeterAssignerControl(string name, AssignerRegularity regularity, int regular, int index, 
            IHasMeterRangeInfo meterRangeInfo, TileMeterDriver meterDriver, CombineAs combineAs):
            base(name, regularity, regular, index, meterDriver)
        {
            m_combineAs = combineAs;
        }

        /// <summary>
        /// This class reads only the first driver and the first bar info, so it drives a single
        /// meter leg.
        /// </summary>
        private TileMeterDriver MeterDriver => m_meterDrivers[0];

        public override void UpdateLevel()
        {
            if (ManualMeterDisplayMode) return;

            var meterBarInfo = m_meterBarInfos[0];

            // Null or empty entries are caught here so the loop below always has at least one
            // meter.
            if (meterBarInfo == null || meterBarInfo.MeterEntries == null || meterBarInfo.MeterEntries.Count == 0 ||
                m_outputValidity != OutputValidity.Valid)
            {
                MeterDriver.TurnOff();
                return;
            }

            double? value = null;

            // Loop over the meters contributing to this assigner control, taking values from the 
            // value cache, converting them and adding them to the pool of meter values, and 
            // choosing the largest or smallest value.
            foreach (var meter in meterBarInfo.MeterEntries)
            {
                var meterValue = MeterSlots.GetRawMeterValue(meter);
                double? v = null;

                if (!double.IsNaN(meterValue))
                {
                    // In linear mode negatives are dropped, 0 maps to ZeroLevelDb and positives go
                    // through 20·log10, e.g. 0.5 gives about -6.02 dB.
                    if (!ValuesAlreadydB)
                    {
                        if (meterValue >= 0.0)
                        {
                            v = meterValue > 0 ? 20.0 * Math.Log10(meterValue) : ZeroLevelDb;
                        }
                    }
                    else
                    {
                        v = meterValue;
                    }
                }

                if (!v.HasValue) continue;

                // The first usable value seeds the result; the default branch makes any other enum
                // value behave like Min.
                if (!value.HasValue)
                {
                    value = v;
                }
                else switch (m_combineAs)
                {
                    case CombineAs.Max:
                        value = Math.Max(value.Value, v.Value);
                        break;

                    case CombineAs.Min:
                    default:
                        value = Math.Min(value.Value, v.Value);
                        break;
                }
            }

            // Reached when every entry was NaN or a negative linear value.
            if (!value.HasValue)
            {
                MeterDriver.TurnOff();
                return;
            }

            MeterDriver.SendLevel(value.Value);
        }
    }
}
