namespace PRIRORA.MeterSlotsLib.Daw
{
    /// <summary>
    /// DAW meters arrive as level, peak and overload from the DAW's own metering, all three set
    /// explicitly in the slot.
    /// </summary>
    public class DawMeterValuesCacheSlotSetter : MeterValuesCacheSlotSetter<byte, byte, bool>
    {
        public DawMeterValuesCacheSlotSetter(string diagName, MeterValuesCache cache, short meterType)
            : base(diagName, cache, meterType)
        {
        }

        public override void UpdateMeter(int slot, byte signalValue, byte peakValue, bool overloadState)
        {
            UpdateMeterInCache(slot, signalValue, peakValue, overloadState);
        }
    }
}
