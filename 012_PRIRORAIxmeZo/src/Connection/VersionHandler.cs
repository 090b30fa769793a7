/*
 * Collects the protocol and DSP code major versions a DSP reports and marks the connection ready
 * once both are in range. The constructor registers handlers for the two version replies and
 * subscribes to connection state changes. If the link is already up, it sends both requests. Every
 * state change clears the stored versions and, when connected, asks again. Each reply handler
 * stores its major version and calls CheckVersionCompatibility, which waits for both values. It
 * then checks four bounds and calls SetDspReady only if all of them hold.
 */
namespace PRIRORA.IxmeZo.Connection {
    using System;
    using System.Diagnostics;
    using DspMessages;
    using Severity;

    /// <summary>
    /// Performs the version handshake at the start of the DSP connection.
    /// </summary>
    internal class VersionHandler {
        /// <summary>
        /// Inclusive protocol major range; both bounds are 1, so only protocol major 1 passes.
        /// </summary>
        private const int MinSupportedProtocolMajorVersion = 1;
        private const int MaxSupportedProtcolMajorVersion = 1;

        /// <summary>
        /// Inclusive DSP code major range supplied by the caller.
        /// </summary>
        private readonly int m_minSupportedDspMajorVersion;
        private readonly int m_maxSupportedDspMajorVersion;

        private readonly DspConnection m_dspConnection;

        /// <summary>
        /// Null until the matching reply arrives and again after every connection state change.
        /// </summary>
        private int? m_dspProtocolMajorVersion;
        private int? m_dspCodeMajorVersion;

        internal VersionHandler(DspConnection dspConnection, int minSupportedDspMajorVersion, int maxSupportedDspMajorVersion) {
            m_dspConnection = dspConnection;
            m_minSupportedDspMajorVersion = minSupportedDspMajorVersion;
            m_maxSupportedDspMajorVersion = maxSupportedDspMajorVersion;

            // Handlers are registered before any request below goes out, so the replies have
            // somewhere to land.
            m_dspConnection.RegisterVersionMessageHandler(typeof(ProtocolVersionInformationDspMessage), HandleProtocolVersion);
            m_dspConnection.RegisterVersionMessageHandler(typeof(DspVersionInformationDspMessage), HandleDspVersion);

            m_dspConnection.OnConnectedStateChanged += DspConnectionConnectedStateChanged;

            // The event covers only later changes, so a link that is already up needs its requests
            // sent here.
            if (m_dspConnection.DspIsConnected) {
                SendVersionRequests();
            }
        }

        /// <summary>
        /// Fires on both connect and disconnect; clearing first stops a version from an earlier
        /// session pairing with one from the new session.
        /// </summary>
        private void DspConnectionConnectedStateChanged(object sender, EventArgs e) {
            m_dspProtocolMajorVersion = null;
            m_dspCodeMajorVersion = null;

            if (m_dspConnection.DspIsConnected) {
                SendVersionRequests();
            }
        }

        /// <summary>
        /// The two replies are handled independently and may arrive in either order.
        /// </summary>
        private void SendVersionRequests() {
            m_dspConnection.SendMessage(new RequestProtocolVersionDspMessage());
            m_dspConnection.SendMessage(new RequestDspVersionDspMessage());
        }

        private void HandleProtocolVersion(DspMessage dspMessage) {
            // A message of another type, or null, is logged and leaves the stored version
            // unchanged.
            var protocolVersion = dspMessage as ProtocolVersionInformationDspMessage;
            if (protocolVersion != null) {
                s_trace.TraceEvent(TraceEventType.Information, 0, $"HandleProtocolVersion: Connected to DSP using protocol version {protocolVersion.MajorVersion}.{protocolVersion.MinorVersion}");

                // Only the major part is kept for checking; the minor part is just logged.
                m_dspProtocolMajorVersion = protocolVersion.MajorVersion;

                CheckVersionCompatibility();
            } else {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"HandleProtocolVersion: Expected message of type {typeof(ProtocolVersionInformationDspMessage)} but got message of type {dspMessage?.GetType().ToString() ?? "NULL!"}");
            }
        }

        private void HandleDspVersion(DspMessage dspMessage) {
            var dspVersion = dspMessage as DspVersionInformationDspMessage;
            if (dspVersion != null) {
                s_trace.TraceEvent(TraceEventType.Information, 0, $"HandleDspVersion: Connected to DSP running DSP code with version {dspVersion.MajorVersion}.{dspVersion.MinorVersion}");

                m_dspCodeMajorVersion = dspVersion.MajorVersion;

                CheckVersionCompatibility();
            } else {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"HandleDspVersion: Expected message of type {typeof(DspVersionInformationDspMessage)} but got message of type {dspMessage?.GetType().ToString() ?? "NULL!"}");
            }
        }

        private void CheckVersionCompatibility() {
            // Nothing happens until both majors are known, so the first of the two replies can
            // never make the connection ready.
            if (m_dspProtocolMajorVersion.HasValue && m_dspCodeMajorVersion.HasValue) {
                // Protocol bounds are checked before code bounds, and the first failure logs and
                // returns without SetDspReady. For example, with code bounds 2 to 4, protocol 1
                // with code 3 passes, while protocol 1 with code 5 stops at the too-new check.
                if (m_dspProtocolMajorVersion.Value < MinSupportedProtocolMajorVersion) {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"CheckVersionCompatibility: Protocol version is too old ({m_dspProtocolMajorVersion.Value}) we need at least {MinSupportedProtocolMajorVersion}");
                    return;
                }

                if (m_dspProtocolMajorVersion.Value > MaxSupportedProtcolMajorVersion) {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"CheckVersionCompatibility: Protocol version is too new ({m_dspProtocolMajorVersion.Value}) we only support up to {MaxSupportedProtcolMajorVersion}");
                    return;
                }

                if (m_dspCodeMajorVersion.Value < m_minSupportedDspMajorVersion) {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"CheckVersionCompatibility: DSP version is too old ({m_dspCodeMajorVersion.Value}) we need at least {m_minSupportedDspMajorVersion}");
                    return;
                }

                if (m_dspCodeMajorVersion.Value > m_maxSupportedDspMajorVersion) {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"CheckVersionCompatibility: DSP version is too new ({m_dspCodeMajorVersion.Value}) we only support up to {m_maxSupportedDspMajorVersion}");
                    return;
                }

                s_trace.TraceEvent(TraceEventType.Information, 0, "CheckVersionCompatibility: DSP protocol and version compatible. Set DSP connection ready.");
                // Reached only when all four bounds hold. A later in-range reply while both values
                // are still set calls it again.
                m_dspConnection.SetDspReady();
            }
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(VersionHandler), SourceLevels.Information);
    }
}
