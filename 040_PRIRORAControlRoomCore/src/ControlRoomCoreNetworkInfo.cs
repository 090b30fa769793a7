namespace PRIRORA.ControlRoomCore;

using System;
using System.Linq;
using System.Diagnostics;
using System.Net.NetworkInformation;
using NetworkUtils;
using Severity;
using UtilsLib;

using TalbeVik;
using ProcessUtil = PRIRORA.TalbeVik.ProcessUtil;
using TraceEventType = System.Diagnostics.TraceEventType;
using TraceSource = System.Diagnostics.TraceSource;

/// <summary>
/// Provides current IP address and MAC address.
/// </summary>
public sealed class ControlRoomCoreNetworkInfo : IHostNetworkInfoProvider
{
    /// <summary>
    /// One trace source shared by all instances, logging at Information level and above.
    /// </summary>
    private static readonly SeverityTraceSource s_trace = new(nameof(ControlRoomCoreNetworkInfo), SourceLevels.Information);

    /// <summary>
    /// Null when no interface qualifies; IpAddress and MacAddress then become null as well.
    /// </summary>
    private NetworkInterface m_curPrimaryInterface;
    /// <summary>
    /// Guards the refresh and subscription so a handler cannot be added halfway through an update,
    /// and so the old and new address pair stays consistent.
    /// </summary>
    private readonly object m_lock = new();

    public ControlRoomCoreNetworkInfo()
    {
        // Fills the cached addresses before subscribing, so they hold values as soon as
        // construction ends.
        UpdateIpAndMacAddressInfo();
        NetworkChange.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;
        NetworkChange.NetworkAddressChanged += OnNetworkAddressChanged;
    }

    /// <summary>
    /// Refresh the cached IpAddress and MacAddress properties, from the current primary network interface.
    /// </summary>
    private void UpdateIpAndMacAddressInfo()
    {
        lock (m_lock)
        {
            // Captured before the refresh so the change event can report both the old and the new
            // address.
            string oldIpAddress = IpAddress;

            FindPrimaryIpv4Interface();
            IpAddress = GetFirstIpv4AddressForInterface(m_curPrimaryInterface);
            MacAddress = m_curPrimaryInterface?.GetPhysicalAddress().ToString();

            // Raised on every refresh, even when the address is unchanged, and while the lock is
            // held; handlers must not wait on another thread that needs this lock.
            OnIpAddressChanged(new IpAddressChangeEventArgs(oldIpAddress, IpAddress));

            s_trace.TraceEvent(
                TraceEventType.Information, 0, $"UpdateIpAndMacAddressInfo: found IP Address {IpAddress} and MAC address {MacAddress}");
        }
    }

    private void OnNetworkAddressChanged(object? sender, EventArgs e)
    {
        // Network change callbacks arrive on system threads, so the thread is labelled only for
        // the duration of the refresh.
        ThreadManager.AddAndSetDebugName("Network Address Change");
        UpdateIpAndMacAddressInfo();
        ThreadManager.ClearDebugName();
    }

    private void OnNetworkAvailabilityChanged(object? sender, NetworkAvailabilityEventArgs e)
    {
        ThreadManager.AddAndSetDebugName("Network Availability Change");
        UpdateIpAndMacAddressInfo();
        ThreadManager.ClearDebugName();
    }

    /// <summary>
    /// Event handler to call when the IP address changes.
    /// </summary>
    public event EventHandler<IpAddressChangeEventArgs> IpAddressChanged;

    /// <summary>
    /// Gets the IpAddress address for the primary network interface (cached to avoid timing issues on fast DHCP networks).
    /// </summary>
    /// <value>The Ip address.</value>
    public string IpAddress { get; private set; }

    /// <summary>
    /// The MAC address assigned to the control room computer.
    /// </summary>
    public string MacAddress { get; private set; }

    /// <summary>
    /// Register interest in receiving callbacks when the network address changes. Each time it does, you will receive
    /// your callback. Non-networking clients of this module do not need to call this method.
    /// </summary>
    /// <param name="args">Callback to be called when the IpAddressChanged event is raised.</param>
    /// <returns>The current IP address.</returns>
    public string RegisterForIpAddressChanges(EventHandler<IpAddressChangeEventArgs> args)
    {
        lock (m_lock)
        {
            // Logged at Warning level so each registration shows up in traces even when
            // Information is filtered out.
            s_trace.TraceEvent(TraceEventType.Warning, 0, "RegisterForIpAddressChanges called...");
            IpAddressChanged += args;
            // Returned under the same lock as the subscription, so the caller's starting value is
            // not missed by a refresh that runs in between.
            return IpAddress;
        }
    }

    private void OnIpAddressChanged(IpAddressChangeEventArgs e)
    {
        s_trace.TraceEvent(TraceEventType.Information, 0,
            $"OnIpAddressChanged called with old IP '{e.OldIpAddress}' new IP '{e.NewIpAddress}' ");

        IpAddressChanged?.Invoke(this, e);
    }

    #region Platform Specific NIC selection

    /// <summary>
    /// Scans every candidate and keeps the last one that has an IPv4 address, not the first; with
    /// several wired or wireless adapters the enumeration order decides which one wins.
    /// </summary>
    private void FindPrimaryIpv4Interface()
    {
        m_curPrimaryInterface = null;

        foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces()
                                                        .Where(ni => IsValidNetworkInterface(ni) && InterfaceHasGatewayAddress(ni.GetIPProperties())))
        {
            string message = $"Found NIC: " +
                             $"Name: \"{ni.Name}\" " +
                             $"Hardware: \"{ni.Description}\" " +
                             $"Type: {ni.NetworkInterfaceType} " +
                             $"Flags: [{ni.OperationalStatus} " +
                             $"{(ni.Supports(NetworkInterfaceComponent.IPv4) ? "IPv4 " : "")}" +
                             $"{(ni.Supports(NetworkInterfaceComponent.IPv6) ? "IPv6" : "")}";

            // The DHCP flag is read only on Win64, and only for adapters with IPv4 enabled, whose
            // IPv4 properties can be read; on other platforms they are not queried here.
            if (ProcessUtil.SoftwarePlatform == SoftwarePlatform.Windows && ni.Supports(NetworkInterfaceComponent.IPv4))
            {
                message += ni.GetIPProperties()
                             .GetIPv4Properties()
                             .IsDhcpEnabled
                               ? " DHCP"
                               : "";
            }

            message += "]";
            s_trace.TraceEvent(TraceEventType.Information, 0, message);

            if (GetFirstIpv4AddressForInterface(ni) != null)
            {
                m_curPrimaryInterface = ni;
            }
        }
    }

    /// <summary>
    /// Check if the supplied network interface is a valid network interface and whether we should consider it as a
    /// candidate for the primary interface.
    /// </summary>
    /// <param name="ni">The interface to consider.</param>
    /// <returns><c>true</c> if the interface may be the primary interface; otherwise <c>false</c>.</returns>
    private bool IsValidNetworkInterface(NetworkInterface ni)
    {
        // Only physical Ethernet or Wi-Fi adapters that are up count, and any whose description
        // contains "virtual" in any letter case is excluded.
        if (ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
            ni.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
        {
            if (ni.OperationalStatus == OperationalStatus.Up)
            {
                return !ni.Description.Contains("virtual", StringComparison.OrdinalIgnoreCase);
            }
        }

        return false;
    }

    /// <summary>
    /// Determines whether the interface has gateway addresses.
    /// </summary>
    /// <param name="ipip">The interface properties.</param>
    /// <returns>
    ///   <c>true</c> if [has gateway addresses] [the specified ipip]; otherwise, <c>false</c>.
    /// </returns>
    private bool InterfaceHasGatewayAddress(IPInterfaceProperties ipip)
    {
        // An adapter with no gateway is treated as not leading off-host, so it cannot become the
        // primary interface.
        return ipip.GatewayAddresses.Count > 0;
    }

    /// <summary>
    /// Gets the first IPV4 address for the specified interface, or null if none are available.
    /// </summary>
    /// <param name="ni">The network interface.</param>
    private string GetFirstIpv4AddressForInterface(NetworkInterface ni)
    {
        // Accepts null so callers can pass the cached interface directly when no primary interface
        // was found.
        if (ni == null)
        {
            return null;
        }

        // Find the first IPv4 address (if any)
        return ni.GetIPProperties()
                 .UnicastAddresses.Select(a => a.Address)
                 .FirstOrDefault(add => add.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                 ?.ToString();
    }

    #endregion
}
