/*
 * Specialises ConnectionManager for plugin connections on the loopback address and general purpose
 * port. Discovery broadcasts go out every 1000 ms, or every 20 ms for a time after a connection,
 * and each accepted socket is wrapped in a PluginRemoteConnection.
 */
using System.Collections.Generic;
using System.Net;
using PRIRORA.ControlRoomCore.Plugin;
using PRIRORA.Diagnostics;
using PRIRORA.DrameTia;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Comms
{
    public class PluginConnectionManager : ConnectionManager
    {
        private const int DiscoveryBroadcastIntervalMs = 1000;
        private const int TemporaryBroadcastIntervalAfterConnectionMs = 20;

        public PluginConnectionManager(string debugIdentifier) :
            base(debugIdentifier, IPAddress.Loopback, ConnectionManager.GeneralPurposePort, null, DiscoveryBroadcastIntervalMs, TemporaryBroadcastIntervalAfterConnectionMs)
        {
            // Registers a report action so the ExportReport singleton lists plugin connections.
            Singleton<ExportReport>.Instance.RegisterInfoAction("Plugin Connections", ListConnectionsCmd);
        }

        protected override RemoteConnection CreateNewRemoteConnection(List<string> supportedFeatures, System.Net.Sockets.Socket connection)
        {
            return new PluginRemoteConnection("Plugin", ChooseCommunicationIpAddress(), connection);
        }
    }
}
