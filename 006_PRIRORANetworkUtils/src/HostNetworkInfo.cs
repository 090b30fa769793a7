/*
 * Process-wide holder of one host network provider, set once through InitialiseFromHostProvider,
 * from which the getters read the main IP and MAC address. When no provider is set, the getters
 * return null or the loopback address and trace warnings. Per-method failure counters are passed
 * to ExpBackoffThrottler to decide which of those warnings are traced. IsLocalHost reads the same
 * state through Instance to decide whether a host string names this machine.
 */
using System;
using System.Diagnostics;
using System.Net;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkUtils
{
    public class HostNetworkInfo : Singleton<HostNetworkInfo>
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(HostNetworkInfo), SourceLevels.Information);
        private IHostNetworkInfoProvider m_mainNetworkInterface;
        /// <summary>
        /// Count of consecutive GetMainIpAddress calls that found no provider; reset to zero by the
        /// first call that finds one.
        /// </summary>
        private int m_noLanAdapterAvailableOnGetMainIpAddress;
        /// <summary>
        /// Same count for RegisterAndGetCurrentIpAddress, kept separately so each method's warnings
        /// are throttled on their own.
        /// </summary>
        private int m_noLanAdapterAvailableOnRegisterAndGetCurrentIpAddress;

        /// <summary>
        /// Raised only during InitialiseFromHostProvider, with the loopback address as the old
        /// value and the provider's address, or null without a provider, as the new one.
        /// </summary>
        public event EventHandler<IpAddressChangeEventArgs> HostProviderInitialised;

        public void InitialiseFromHostProvider(IHostNetworkInfoProvider mainNetworkInterfaceInfoProvider)
        {
            PriroraAssert.Assert(m_mainNetworkInterface == null, "HostNetworkInfo.Initialise() cannot be called more than once!");
            m_mainNetworkInterface = mainNetworkInterfaceInfoProvider;

            // Localhost is always available, so take this opportunity to signal it to anybody listening for updates...

            HostProviderInitialised?.Invoke(this, new IpAddressChangeEventArgs(IPAddress.Loopback.ToString(), m_mainNetworkInterface?.IpAddress));

            // A null provider is accepted, and every later getter then falls back to null or the
            // loopback address.
            if (m_mainNetworkInterface == null)
            {
                s_trace.TraceEvent(TraceEventType.Critical, 0, "Initialise: no host system network adapter information!");
            }
            
        }

        public string GetMainIpAddress()
        {
            if (m_mainNetworkInterface == null)
            {
                ++m_noLanAdapterAvailableOnGetMainIpAddress;
                // The warning is traced only when ShouldThrottle returns false for the current
                // count, so a long outage does not trace on every call.
                if (!ExpBackoffThrottler.ShouldThrottle(m_noLanAdapterAvailableOnGetMainIpAddress))
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, "GetMainIpAddress: no LAN adapter available!");
                }
                return null;
            }

            // Reset so a later outage is counted again from one.
            m_noLanAdapterAvailableOnGetMainIpAddress = 0;

            return m_mainNetworkInterface.IpAddress;
        }

        public string GetMainMacAddress()
        {
            if (m_mainNetworkInterface == null)
            {
                if (!ExpBackoffThrottler.ShouldThrottle(m_noLanAdapterAvailableOnGetMainIpAddress))
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, "GetMainMacAddress: no LAN adapter available!");
                }
                return null;
            }

            return m_mainNetworkInterface.MacAddress;
        }

        public string GetMainOrLoopbackIpAddress()
        {
            return m_mainNetworkInterface?.IpAddress ?? IPAddress.Loopback.ToString();
        }

        /// <summary>
        /// Subscribes the handler to the provider's address changes and returns its current address
        /// through ipAddress. With no provider, the handler is not registered, ipAddress is the
        /// loopback string and the result is false, so callers can tell the two cases apart.
        /// </summary>
        public bool RegisterAndGetCurrentIpAddress(EventHandler<IpAddressChangeEventArgs> args, out string ipAddress)
        {
            if (m_mainNetworkInterface == null)
            {
                ++m_noLanAdapterAvailableOnRegisterAndGetCurrentIpAddress;
                if (!ExpBackoffThrottler.ShouldThrottle(m_noLanAdapterAvailableOnRegisterAndGetCurrentIpAddress))
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, "RegisterAndGetCurrentIpAddress: no LAN adapter available!");
                }
                ipAddress = IPAddress.Loopback.ToString();
                return false;
            }

            ipAddress = m_mainNetworkInterface.RegisterForIpAddressChanges(args);

            m_noLanAdapterAvailableOnRegisterAndGetCurrentIpAddress = 0;

            return true;
        }

        /// <summary>
        /// Matches "localhost" or the machine name first, ignoring case. Otherwise the string must
        /// validate as an IP address, and its validated form must equal either the loopback string
        /// or the main address, which itself falls back to loopback when no provider is set.
        /// </summary>
        public static bool IsLocalHost(string hostString)
        {
            if ("localhost".Equals(hostString, StringComparison.OrdinalIgnoreCase) ||
                ProcessUtil.MachineName.Equals(hostString, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            string hostStringAsIpAddress = IpAddressUtils.GetValidatedIpString(hostString, out bool isIpString);
            // Calling GetMainIpAddress here also advances its failure counter and may trace a
            // warning when no provider is set.
            return isIpString && (Equals(IPAddress.Loopback.ToString(), hostStringAsIpAddress) ||
                                  Equals((Instance.GetMainIpAddress() ?? IPAddress.Loopback.ToString()), hostStringAsIpAddress));
        }
    }
}
