using PRIRORA.UtilsLib;

namespace PRIRORA.MeterSlotsLib
{
    /// <summary>
    /// Writes readings of one meter type into slots, in whatever value types the source delivers.
    /// </summary>
    public interface ISetsMeterSlot<in TSignal, in TPeak, in TOverload>
    {
        string DiagName { get; }

        void UpdateMeter(int slot, TSignal signalValue, TPeak peakValue, TOverload overloadState);

        /// <summary>
        /// Both slots inclusive.
        /// </summary>
        void Reset(int firstSlot, int lastSlot);
    }

    /// <summary>
    /// Slot setter over one meter type of a MeterValuesCache. A peak or overload an update leaves
    /// out is held for the duration MeterSettings gives for the cache's domain and this meter type.
    /// </summary>
    public abstract class MeterValuesCacheSlotSetter<TSignal, TPeak, TOverload> : ISetsMeterSlot<TSignal, TPeak, TOverload>
    {
        private readonly MeterValuesCache m_cache;
        private readonly short m_meterType;

        protected MeterValuesCacheSlotSetter(string diagName, MeterValuesCache cache, short meterType)
        {
            DiagName = diagName;
            m_cache = cache;
            m_meterType = meterType;
        }

        public string DiagName { get; }

        public abstract void UpdateMeter(int slot, TSignal signalValue, TPeak peakValue, TOverload overloadState);

        public void Reset(int firstSlot, int lastSlot)
        {
            m_cache.Reset(m_meterType, firstSlot, lastSlot);
        }

        /// <summary>
        /// A null peak or overload is left to the slot's own hold logic, and only then is its hold
        /// duration asked for; a given one is set as it is and needs none.
        /// </summary>
        protected void UpdateMeterInCache(int slot, double signalValue, double? peakValue, bool? overloadState)
        {
            var settings = Singleton<MeterSettings>.Instance;
            m_cache.UpdateMeter(m_meterType, slot, signalValue, peakValue, overloadState,
                peakValue.HasValue ? 0 : settings.GetPeakHoldDurationForDomainAndType(m_cache.Domain, m_meterType),
                overloadState.HasValue ? 0 : settings.GetOverloadDurationForDomainAndType(m_cache.Domain, m_meterType));
        }

        public override string ToString()
        {
            return $"{DiagName} {m_cache.Domain} type {m_meterType}";
        }
    }
}
