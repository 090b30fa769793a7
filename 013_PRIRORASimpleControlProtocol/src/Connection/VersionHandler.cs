/*
 * Controls whether a DspConnection becomes ready, based on version checks. On every
 * connected-state change it forgets both known versions and, if connected, requests the protocol
 * and DSP code versions. The replies come back through version handlers, which bypass the ready
 * check. Once both major versions are known, CheckVersionCompatibility tests the protocol against
 * the fixed range 1 to 1 and the DSP code against the range given by the connection. Only if all
 * four checks pass does it call SetDspReady; a failed check is traced and leaves the connection
 * connected but never ready.
 */
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.SimpleControlProtocol.DspMessages;

namespace PRIRORA.SimpleControlProtocol.Connection
{
    internal class VersionHandler
    {
        private const int MinSupportedProtocolMajorVersion = 1;
        private const int MaxSupportedProtcolMajorVersion = 1;

        private readonly int m_minSupportedDspMajorVersion;
        private readonly int m_maxSupportedDspMajorVersion;
        private readonly DspConnection m_dspConnection;

        /// <summary>
        /// Null until the matching reply arrives after the latest connected-state change.
        /// </summary>
        private int? m_dspProtocolMajorVersion;
        private int? m_dspCodeMajorVersion;

        internal VersionHandler(DspConnection dspConnection, int minSupportedDspMajorVersion, int maxSupportedDspMajorVersion)
        {
            m_dspConnection = dspConnection;
            m_minSupportedDspMajorVersion = minSupportedDspMajorVersion;
            m_maxSupportedDspMajorVersion = maxSupportedDspMajorVersion;

            m_dspConnection.RegisterVersionMessageHandler(typeof(ProtocolVersionInformationDspMessage), HandleProtocolVersion);
            m_dspConnection.RegisterVersionMessageHandler(typeof(DspVersionInformationDspMessage), HandleDspVersion);
            m_dspConnection.OnConnectedStateChanged += DspConnectionConnectedStateChanged;
            // When this runs inside the DspConnection constructor, DspIsConnected is still false,
            // so the requests wait for the first connected-state event.
            if (m_dspConnection.DspIsConnected)
            {
                SendVersionRequests();
            }
        }

        private void DspConnectionConnectedStateChanged(object sender, System.EventArgs e)
        {
            // Reset on disconnect as well as on connect, so each change needs fresh replies for
            // both versions before ready can be set.
            m_dspProtocolMajorVersion = null;
            m_dspCodeMajorVersion = null;
            if (m_dspConnection.DspIsConnected)
            {
                SendVersionRequests();
            }
        }

        /// <summary>
        /// Uses SendMessage rather than SendMessageIfReady, because the connection is not ready yet
        /// and the ready-gated path would dispose the requests.
        /// </summary>
        private void SendVersionRequests()
        {
            // Send request for protocol version. This will trigger callbacks for reception of version response.
            m_dspConnection.SendMessage(new RequestProtocolVersionDspMessage());
            
            // Send request for DSP version. This will trigger callbacks for reception of version response.
            m_dspConnection.SendMessage(new RequestDspVersionDspMessage());
        }

        private void HandleProtocolVersion(DspMessage dspMessage)
        {
            if (dspMessage is ProtocolVersionInformationDspMessage protocolVersionInformationDspMessage)
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, $"HandleProtocolVersion: Connected to DSP using protocol version {protocolVersionInformationDspMessage.MajorVersion}.{protocolVersionInformationDspMessage.MinorVersion}");
                m_dspProtocolMajorVersion = protocolVersionInformationDspMessage.MajorVersion;
                CheckVersionCompatibility();
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"HandleProtocolVersion: Expected message of type {typeof(ProtocolVersionInformationDspMessage)} but got message of type {(dspMessage == null ? "NULL!" : dspMessage.GetType().ToString())}");
            }
        }

        private void HandleDspVersion(DspMessage dspMessage)
        {
            if (dspMessage is DspVersionInformationDspMessage dspVersionInformationDspMessage)
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, $"HandleDspVersion: Connected to DSP running DSP code with version {dspVersionInformationDspMessage.MajorVersion}.{dspVersionInformationDspMessage.MinorVersion}");
                m_dspCodeMajorVersion = dspVersionInformationDspMessage.MajorVersion;
                CheckVersionCompatibility();
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"HandleDspVersion: Expected message of type {typeof(DspVersionInformationDspMessage)} but got message of type {(dspMessage == null ? "NULL!" : dspMessage.GetType().ToString())}");
            }
        }

        private void CheckVersionCompatibility()
        {
            // Replies may come in either order; both handlers call this, but it acts only once
            // both versions are set.
            if (m_dspProtocolMajorVersion != null && m_dspCodeMajorVersion != null)
            {
                if (m_dspProtocolMajorVersion.Value < MinSupportedProtocolMajorVersion)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"CheckVersionCompatibility: Protocol version is too old ({m_dspProtocolMajorVersion.Value}) we need at least {MinSupportedProtocolMajorVersion}");
                    return;
                }
                if (m_dspProtocolMajorVersion.Value > MaxSupportedProtcolMajorVersion)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"CheckVersionCompatibility: Protocol version is too new ({m_dspProtocolMajorVersion.Value}) we only support up to {MaxSupportedProtcolMajorVersion}");
                    return;
                }
                // Example: with a DSP range of 2 to 3, a DSP reporting protocol major 1 and code
                // major 4 passes both protocol checks and this one, then fails the too-new check,
                // so SetDspReady is not called.
                if (m_dspCodeMajorVersion.Value < m_minSupportedDspMajorVersion)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"CheckVersionCompatibility: DSP version is too old ({m_dspCodeMajorVersion.Value}) we need at least {m_minSupportedDspMajorVersion}");
                    return;
                }
                if (m_dspCodeMajorVersion.Value > m_maxSupportedDspMajorVersion)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"CheckVersionCompatibility: DSP version is too new ({m_dspCodeMajorVersion.Value}) we only support up to {m_maxSupportedDspMajorVersion}");
                    return;
                }

                s_trace.TraceEvent(TraceEventType.Information, 0, "CheckVersionCompatibility: DSP protocol and version compatible. Set DSP connection ready.");
                // A repeated reply after acceptance runs the checks again and raises the ready
                // event again.
                m_dspConnection.SetDspReady();
            }
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(VersionHandler), SourceLevels.Information);
    }
}
