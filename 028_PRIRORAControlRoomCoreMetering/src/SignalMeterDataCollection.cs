/*
 * A meter collection for level-style readings: each incoming message overwrites the current, peak
 * and overload values of one slot in place.
 */
using PRIRORA.ControlRoomCore.Plugin.Protobuf;

namespace PRIRORA.ControlRoomCore.Metering
{
    public class SignalMeterDataCollection : MeterDataCollection
    {
        public SignalMeterDataCollection(PluginType pluginType, int meterDataType, int numValuesPerEntry, float defaultMeterValue, int udpUpdateFrequency) 
            : base(pluginType, meterDataType, numValuesPerEntry, defaultMeterValue, true, true, udpUpdateFrequency)
        {
        }

        public override void CopyValuesIn(int slotId, PluginMeterDataMessage dataMessage)
        {
            // Messages for a slot at or beyond CurrentSlotCount are dropped without any error, so
            // AddOrResetSlotId must have covered that slot first.
            if (slotId < CurrentSlotCount)
            {
                var slotData = Slots[slotId];
                // Copies at most NumberOfDataPointsPerEntry values. Example: with two entries per
                // slot and a message carrying one value, only index 0 changes and index 1 keeps
                // its old value.
                for (int i = 0; i < NumberOfDataPointsPerEntry && i < dataMessage.CurrentMeterValues.Length; ++i)
                {
                    slotData.MeterValues[i] = dataMessage.CurrentMeterValues[i];
                    // A null optional array keeps the slot's previous values. A non-null one is
                    // read at the same index i, so it must be at least as long as the number of
                    // values being copied.
                    if (HasPeaks && dataMessage.PeakValues != null)
                    {
                        slotData.PeakValues[i] = dataMessage.PeakValues[i];
                    }

                    if (HasOverloads)
                    {
                        if (dataMessage.OverloadValues != null)
                        {
                            slotData.OverloadValues[i] = dataMessage.OverloadValues[i];
                        }
                        if (dataMessage.OverloadInfHoldValues != null)
                        {
                            slotData.InfOverloadValues[i] = dataMessage.OverloadInfHoldValues[i];
                        }
                    }
                }
            }
        }
    }
}
