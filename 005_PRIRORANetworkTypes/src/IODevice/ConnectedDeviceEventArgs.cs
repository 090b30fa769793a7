using System;
using System.Net.NetworkInformation;

namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>
    /// Container class to store new connected device information.
    /// </summary>
    public class ConnectedDeviceEventArgs : EventArgs
    {
        /// <summary>
        /// Both values are set once in the constructor and cannot change afterwards.
        /// </summary>
        public int ConnectionIndex { get; }
        public PhysicalAddress MacAddress { get; }

        public ConnectedDeviceEventArgs(int connectionIndex, PhysicalAddress macAddress)
        {
            ConnectionIndex = connectionIndex;
            MacAddress = macAddress;
        }
    }
}
