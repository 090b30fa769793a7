/*
 * Immutable event data pairing a previous and a new IP address string; HostNetworkInfo raises it
 * with a null new address when it has no provider.
 */
using System;

namespace PRIRORA.NetworkUtils
{
    public class IpAddressChangeEventArgs : EventArgs
    {
        public IpAddressChangeEventArgs(string oldIpAddress, string newIpAddress)
        {
            OldIpAddress = oldIpAddress;
            NewIpAddress = newIpAddress;
        }

        public string OldIpAddress { get; }
        public string NewIpAddress { get; }
    }
}
