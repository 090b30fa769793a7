using System.Diagnostics;
using PRIRORA.PriroraDeviceControlsEx;

namespace PRIRORA.DeviceManagement
{
    public abstract partial class PriroraDevice
    {
        /// <summary>
        /// Sends a volume and a transport media key to the computer the tile is plugged into. The
        /// tile message that carries media keys is not known (ValdaRio's MessageCodes hold the
        /// keyboard and mouse messages only), so nothing is sent: the keys are traced.
        /// </summary>
        public void SendMediaKeyToDevice(MediaKeysVolume mkVolume, MediaKeysTransport mkTransport)
        {
            s_trace.TraceEvent(TraceEventType.Warning, 0, $"SendMediaKeyToDevice: no tile message for media keys; {mkVolume} {mkTransport} not sent to 0x{TileId:x4}");
        }
    }
}
