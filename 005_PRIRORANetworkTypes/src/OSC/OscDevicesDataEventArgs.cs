/*
 * Event argument that hands a set of OSC device data to handlers. It keeps the reference as given,
 * including null.
 */
using System;

namespace PRIRORA.NetworkTypes.OSC
{
    public class OscDevicesDataEventArgs : EventArgs
    {
        public OscDevicesDataEventArgs(OscDevicesData oscDevicesData)
        {
            OscDevicesData = oscDevicesData;
        }

        public OscDevicesData OscDevicesData { get; }
    }
}
