/*
 * Feeds raw USB audio meter packets into a shared meter values cache and resets that cache's meter
 * range when packets stop. Each ProcessInputValues call hands the bytes to
 * UsbAudioDeviceMeterUtils.WriteSignalAndOverloadValues for this meter type, offset and count,
 * then notifies the watchdog, which is built with ResetCacheValuesOnTimeout as its timeout action.
 */
namespace PRIRORA.ControlRoomCore.Metering
{
    using PRIRORA.MeterSlotsLib;

    public class ByteArrayMeterData {
        public byte[] Data { get; }
        public ByteArrayMeterData(byte[] data) { Data = data; }
    }

    /// <summary>
    /// Processes the inputs from the UsbAudio device into the specified meter values cache.
    /// </summary>
    public class UsbAudioDeviceMeterInputValuesProcessor {
        private const int DefaultWatchdogTimeoutMs = 500;

        private readonly short m_meterType;
        private readonly int m_numMeters;
        private readonly int m_meterNumOffset;
        private readonly MeterValuesCache m_valuesCache;

        public string Name { get; }
        private MeterDataWatchdog Watchdog { get; }  

        public UsbAudioDeviceMeterInputValuesProcessor(string name,
            MeterValuesCache cache,
            short meterType, int numMeters, int meterNumOffset = 0) {
            Name = name;
            m_meterType = meterType;
            m_numMeters = numMeters;
            m_meterNumOffset = meterNumOffset;
            m_valuesCache = cache;
            Watchdog = new ActionMeterDataWatchdog(DefaultWatchdogTimeoutMs, Name, ResetCacheValuesOnTimeout);
        }

        public void ProcessInputValues(byte[] data) {
            UsbAudioDeviceMeterUtils.WriteSignalAndOverloadValues(
                    m_valuesCache, m_meterType, m_meterNumOffset, m_numMeters, data);
            Watchdog.MeterDataReceived();
        }

        private void ResetCacheValuesOnTimeout() {
            // The range end is inclusive, so an offset of 4 with 8 meters resets meters 4 through
            // 11 for this meter type.
            m_valuesCache.Reset(m_meterType, m_meterNumOffset, m_meterNumOffset + m_numMeters - 1);
        }
    } 
}
