/*
 * Contract for a source of one network adapter's IP and MAC address strings that also publishes IP
 * address changes to subscribers.
 */
using System;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkUtils
{
    public interface IHostNetworkInfoProvider
    {
        event EventHandler<IpAddressChangeEventArgs> IpAddressChanged;

        string IpAddress { get; }
        string MacAddress { get; }

        string RegisterForIpAddressChanges(EventHandler<IpAddressChangeEventArgs> args);
    }
}
