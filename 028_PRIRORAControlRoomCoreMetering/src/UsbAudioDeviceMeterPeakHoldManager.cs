using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Metering
{
    /// <summary>
    /// Manages the peak holds for a Usb Audio Device
    /// </summary>
    public class UsbAudioDeviceMeterPeakHoldManager : Singleton<UsbAudioDeviceMeterPeakHoldManager>
    {
        /// <summary>
        /// Resets only the given entries in the shared values cache, and an empty collection does
        /// nothing.
        /// </summary>
        public void ClearPeakHolds(IReadOnlyCollection<MeterEntry> entries)
        {
            foreach (var entry in entries)
            {
                // Asserts if the values cache has not been initialised.
                UsbAudioDeviceMeterValuesCache.ValuesCache.ResetPeakHold(entry);
            }
        }
    }
}
