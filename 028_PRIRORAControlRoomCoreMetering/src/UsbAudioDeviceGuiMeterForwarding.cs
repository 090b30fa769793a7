using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.UtilsLib;


namespace PRIRORA.ControlRoomCore.Metering
{
    /// <summary>
    /// This is a small class that allows us to broadcast usb audio device meter values to the GUI via udp
    /// </summary>
    class UsbAudioDeviceGuiMeterForwarding
    {
        /// <summary>
        /// With a 50 ms period, each timer sends at most 20 updates per second.
        /// </summary>
        const int UdpMeterUpdateMs = 50;
        /// <summary>
        /// This method should only be called by device classes and not exposed to plugins
        /// </summary>
        public static void InitGuiMeterForwarding(GuiMeterGroup guiMeterGroup, int[] meterTypesToSend)
        {
            //Create the meter values cache data source which the udp timer can send data
            var udpSendableDataSource = new MeterValueCacheDataSource(UsbAudioDeviceMeterValuesCache.ValuesCache, meterTypesToSend);

            // Each call adds another timer to the store, so calling this twice for the same group
            // sends that group twice.
            Singleton<UdpMeterDataSendTimerStore>.Instance.AddSendTimer(new UdpMeterDataSendTimer(guiMeterGroup, udpSendableDataSource, UdpMeterUpdateMs));
        }
    }
}
