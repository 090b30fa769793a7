using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Metering
{
    /// <summary>
    /// Holds the UsbAudioDevice meter values cache
    /// </summary>
    public static class UsbAudioDeviceMeterValuesCache
    {
        /// <summary>
        /// Null until Init runs, and then set once for the lifetime of the process.
        /// </summary>
        static MeterValuesCache s_meterValuesCache;
        /// <summary>
        /// Gets the prirora12 static meter values cache
        /// </summary>
        public static MeterValuesCache ValuesCache
        {
            get
            {
                // Reading this before Init is a programming error, so it asserts instead of
                // returning null silently.
                PriroraAssert.Assert(s_meterValuesCache != null);
                return s_meterValuesCache;
            }
        }


        /// <summary>
        /// Creates the meters cache and registers entries
        /// </summary>
        public static void Init()
        {
            // Init may run only once; a second call would register the metering domain again.
            PriroraAssert.Assert(s_meterValuesCache == null);
            s_meterValuesCache = CreateAndRegisterUsbAudioDeviceMeterValuesCache();
        }
        
        /// <summary>
        /// Creates the cache for the PRIRORA 12 usb audio device
        /// </summary>
        /// <returns>Configured cache object</returns>
        static MeterValuesCache CreateAndRegisterUsbAudioDeviceMeterValuesCache()
        {
            //For now everything on UsbAudioDevice is a meter
            return MeterSlots.RegisterMetering(new MeteringProfile(MeterDomain.UsbAudioDevice, (short) SlotVersion.Version1,
                    29, 1)
                    {LatchOverloads = true, SignalFormat = SignalFormat.Linear});
        }
    }
}
