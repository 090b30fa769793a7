/*
 * Event data carrying one network hardware (MAC) address, set once at construction.
 */
using System;
using System.Net.NetworkInformation;

namespace PRIRORA.NetworkTypes.IODevice
{
    public class PhysicalAddressEventArgs : EventArgs
    {
        public PhysicalAddress PhysicalAddress { get; }

        public PhysicalAddressEventArgs(PhysicalAddress physicalAddress)
        {
            PhysicalAddress = physicalAddress;
        }
    }
}
