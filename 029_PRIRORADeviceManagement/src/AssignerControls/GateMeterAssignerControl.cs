using System;
using System.Linq;
using PRIRORA.DisplayUtils;
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    /// <summary>
    /// This class provides functionality to assigner controls for Tile's gate tiles.
    /// </summary>
    public class GateMeterAssignerControl : MeterAssignerControl
    {
        // Default to -1000 dB if there is no meter value for this meter so the tile will get a min value meter update.  Otherwise what is drawn is just whatever the last value was.
        private const double ZeroLevelDb = -1000.0;

        public GateMeterAssignerControl(string name, AssignerRegularity regularity, int regular, int index, 
            IHasMeterRangeInfo meterRangeInfo, TileMeterDriver meterDriver):
            base(name, regularity, regular, index, meterDriver)
        {
        }

        private TileMeterDriver MeterDriver => m_meterDrivers[0];

        /// <summary>
        /// Takes the smallest usable value across meters, with no smoothing.
        /// </summary>
        public override void UpdateLevel()
        {
            if (ManualMeterDisplayMode) return;

            var meterBarInfo = m_meterBarInfos[0];

            if (meterBarInfo == null || m_outputValidity != OutputValidity.Valid)
            {
                MeterDriver.TurnOff();
                return;
            }

            double? value = null;

            // Loop over the meters contributing to this assigner control, taking values from the 
            // value cache, converting them and adding them to the pool of meter values, and 
            // choosing the smallest value.
            foreach (var meter in meterBarInfo.MeterEntries)
            {
                var meterValue = MeterSlots.GetRawMeterValue(meter);
                double? v = null;

                if (!double.IsNaN(meterValue))
                {
                    if (!ValuesAlreadydB)
                    {
                        // A raw reading of exactly 9.0 is excluded, as are negative ones.
                        if (meterValue != 9.0 && meterValue >= 0.0)
                        {
                            v = meterValue > 0 ? 20.0 * Math.Log10(meterValue) : ZeroLevelDb;
                        }
                    }
                    else
                    {
                        v = meterValue;
                    }
                }

                // Skipped readings take no part in the minimum.
                if (!v.HasValue) continue;
                if (!value.HasValue)
                {
                    value = v;
                }
                else
                {
                    value = Math.Min(value.Value, v.Value);
                }
            }

            // With no usable reading the meter is turned off.
            if (!value.HasValue)
            {
                MeterDriver.TurnOff();
                return;
            }

            MeterDriver.SendLevel(value.Value);
        }
    }
}
