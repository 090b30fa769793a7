using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using PRIRORA.ControlRoomCore.Comms;
using PRIRORA.DrameTia;
using PRIRORA.NetworkTypes.Constants;

namespace PRIRORA.ControlRoomCore.GuiManager
{
    /// <summary>
    /// Accepts the connections of the GUI, which runs on this machine: the listener's endpoint is
    /// announced on the control room's internal discovery port, and each GUI that connects is
    /// served the view model tree through the notification manager.
    /// </summary>
    public class GuiConnectionManager : ConnectionManager
    {
        public GuiConnectionManager(string debugIdentifier)
            : base(debugIdentifier, IPAddress.Loopback, NetworkPortNumbers.UdpControlRoomInternalDiscoveryBroadcastPort)
        {
        }

        protected override RemoteConnection CreateNewRemoteConnection(List<string> supportedFeatures, Socket connection)
        {
            return new GuiRemoteConnection("Gui", connection, supportedFeatures);
        }
    }

    /// <summary>
    /// The link to one GUI: its registrations, value changes and method calls go to the
    /// notification manager (CoreRemoteConnection). Reading starts as soon as it is made.
    /// </summary>
    public class GuiRemoteConnection : CoreRemoteConnection
    {
        public GuiRemoteConnection(string instanceName, Socket connection, List<string> supportedFeatures)
            : base(instanceName, connection, true, false, supportedFeatures)
        {
            BeginReading();
        }

        /// <summary>
        /// A GUI's capabilities message carries nothing the core acts on.
        /// </summary>
        protected override void HandleMessage(EMessageEventType messageType, long hashId, MemoryStream protobufData)
        {
            if (messageType == EMessageEventType.EMET_ClientCapabilities)
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, $"{InstanceName}: GUI capabilities received.");
                return;
            }

            base.HandleMessage(messageType, hashId, protobufData);
        }
    }
}
