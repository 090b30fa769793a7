/*
 * Runs one plugin's connection to the core: control messages come over the connection handled by
 * CoreRemoteConnection, and meter data comes through a separate UDP receiver. The constructor
 * creates the receiver and starts reading. When a client-capabilities message arrives, its
 * PluginConfigMessage creates the PluginInstance through PluginManager and starts UDP receiving.
 * Later register, prepare and value messages are routed to that instance, and meter datagrams are
 * decoded, handed to it and timed. Server settings (UDP port, root scope name, regular) build up
 * in one ServerConfigMessage, which is resent in full whenever any of them changes.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using ProtoBuf;
using PRIRORA.ControlRoomCore.Comms;
using PRIRORA.ControlRoomCore.Plugin.PluginManagement;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.Diagnostics.Timing;
using PRIRORA.DrameTia;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Plugin
{
    public class PluginRemoteConnection : CoreRemoteConnection
    {
        /// <summary>
        /// Null until a valid capabilities message arrives. Plugin messages that come earlier are
        /// traced and dropped.
        /// </summary>
        private PluginInstance m_pluginInstance;
        private UdpReceiver m_udpReceiver;
        /// <summary>
        /// One message is reused for every send. Fields not supplied in a call keep their earlier
        /// values, so each send carries the latest known port, scope name and regular.
        /// </summary>
        private readonly ServerConfigMessage m_serverConfigMessage = new ServerConfigMessage();
        /// <summary>
        /// Tick count of the previous meter datagram. Zero means none has arrived yet, so the first
        /// datagram records no interval.
        /// </summary>
        private ulong m_lastMeterDataTicks;
        /// <summary>
        /// Minimum and maximum gaps between meter datagrams, printed by Show.
        /// </summary>
        private readonly MinMaxTickTiming m_meterDataTimingStats = new MinMaxTickTiming();

        public PluginRemoteConnection(string uniqueName, IPAddress address, Socket connection)
            : base(uniqueName, connection, true) // core does *not* ignore src:sel
        {
            // We need to start a UDP receive thread for metering data ASAP because PluginMeteringController
            //  might be expecting some immediately it creates its meter set controllers. Only when we get the
            //  succeeded message from our MessageReceived subscriber do we know the UDP port so we can register
            //  our interest with the CRC server
            m_udpReceiver = new UdpReceiver(address, base.InstanceName);
            m_udpReceiver.ReceivePortOpened += UdpReceiverOnReceivePortOpened;
            m_udpReceiver.MessageReceived += UdpReceiverOnMessageReceived;

            // The receiver's handlers are attached before reading starts. UDP receiving itself
            // begins only in ProcessClientCapabilitiesMsg.
            BeginReading();
        }

        public void SetLgxVmRootScopeName(string lgxVmRootScopeName, Int32 regular)
        {
            // A null name is ignored. Otherwise a full config message goes out with the stored UDP
            // port unchanged.
            if (lgxVmRootScopeName != null)
            {
                ServerConfigurationChanged(null, lgxVmRootScopeName, regular);
            }
        }

        private void UdpReceiverOnMessageReceived(object sender, UdpMessageReceivedEventArgs e)
        {
            // Datagrams that fail VerifyMsg are dropped without a trace.
            if (!VerifyMsg(e.Message, out var remoteMessage, out var messageLength))
            {
                return;
            }

            // Every datagram must hold at least the 4-byte message id; shorter ones are dropped.
            if (messageLength < sizeof(UInt32))
            {
                return;
            }

            var msgIndex = 0;

            // The first four bytes are the message id. msgIndex then points at offset 4, where the
            // hash id and payload are read.
            var messageId = IntegerBufferCopy.CopyUInt32FromByteArray(remoteMessage, 0);
            msgIndex += sizeof(UInt32);

            var messageType = (EMessageEventType)messageId;

            switch (messageType)
            {
                case EMessageEventType.EMET_DataStream:
                {
                    GetHashIdAndPayloadFromMessage(remoteMessage, messageLength, msgIndex, out var hashId, out var protobufData);
                    // Before a plugin instance exists, the data is discarded, but the timing below
                    // is still recorded.
                    m_pluginInstance?.ProcessMeterData(protobufData);

                    var now = EnvironmentEx.TickCount64;
                    if (m_lastMeterDataTicks != 0ul)
                    {
                        // Example: previous tick 1000 and now 1016 record a 16-tick gap.
                        m_meterDataTimingStats.SetMinMax(now - m_lastMeterDataTicks);
                    }

                    m_lastMeterDataTicks = now;
                            
                    // The payload stream is disposed right after processing, so ProcessMeterData
                    // must not keep it.
                    protobufData.Dispose();
                }
                break;

                default:
                {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, $"UdpReceiverOnMessageReceived: bad message type {messageType}");
                }
                break;
            }
            
        }

        private void UdpReceiverOnReceivePortOpened(object sender, UdpPortOpenedEventArgs e)
        {
            // The port is known only now. Regular comes from the plugin instance if one exists; a
            // null leaves the stored regular as it was.
            ServerConfigurationChanged(e.Port, null, m_pluginInstance?.Regular);
        }

        protected override void HandleMessage(EMessageEventType messageType, long hashId, MemoryStream protobufData)
        {
            switch (messageType)
            {
                // Creates the plugin instance and starts UDP receiving.
                case EMessageEventType.EMET_ClientCapabilities:
                    // We're expecting a config message, so log it and create the interface
                    ProcessClientCapabilitiesMsg(protobufData);
                    break;

                case EMessageEventType.EMET_RegisterForPluginEventArg:
                {
                    // The field is read once into a local, so the null check and the call use the
                    // same instance.
                    var pluginInstance = m_pluginInstance;
                    if (pluginInstance == null)
                    {
                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"{base.InstanceName}: HandleMessage for message {messageType} but plugin instance was null.");
                        return;
                    }
                    pluginInstance.RegisterFunctionReceived(protobufData);
                }
                break;

                case EMessageEventType.EMET_PrepareArgsUpdate:
                {
                    var pluginInstance = m_pluginInstance;
                    if (pluginInstance == null)
                    {
                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"{base.InstanceName}: HandleMessage for message {messageType} but plugin instance was null.");
                        return;
                    }
                    pluginInstance?.PrepareEventArgsReceived(hashId, protobufData);
                }
                break;

                case EMessageEventType.EMET_ValueArgsUpdate:
                {
                    var pluginInstance = m_pluginInstance;
                    if (pluginInstance == null)
                    {
                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"{base.InstanceName}: HandleMessage for message {messageType} but plugin instance was null.");
                        return;
                    }
                    pluginInstance?.ValueEventArgsReceived(hashId, protobufData);
                }
                break;

                default:
                    // Message types not handled here go to the base connection.
                    base.HandleMessage(messageType, hashId, protobufData);
                    break;
            }
        }

        protected override void OnConnectionClosing(ConnectionCloserReasonEventArgs closeReason)
        {
            // The plugin instance is told of the disconnect before the base closing logic runs.
            m_pluginInstance?.OnRemoteConnectionDisconnecting(closeReason.CloseReason);

            base.OnConnectionClosing(closeReason);
        }

        protected override void OnConnectionClosed(ConnectionCloserReasonEventArgs closeReason)
        {
            // The receiver may already be null after Dispose; the null-conditional call skips it
            // then.
            m_udpReceiver?.StopReceiving();

            base.OnConnectionClosed(closeReason);
        }

        protected override void OnAuthorised()
        {
        }

        private void ProcessClientCapabilitiesMsg(MemoryStream stream)
        {
            var pluginConfig = Serializer.Deserialize<PluginConfigMessage>(stream);

            if (pluginConfig != null)
            {
                // Each capabilities message creates a new instance and replaces any earlier
                // reference.
                m_pluginInstance = PluginManager.Instance.CreatePluginInstanceForConnection(this, pluginConfig);

                // Meter datagrams reach the plugin only from this point on.
                m_udpReceiver.StartReceiving();

                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0,
                    $"{base.InstanceName}: Connected with plugin type {pluginConfig.PluginType} version " +
                    $"\"{pluginConfig.PluginVersionNumber}\"");

                // The view-model version the plugin targets is taken from its config.
                TargetViewModelVersion = pluginConfig.TargetViewModelVersion;
            }
            else
            {
                // this is no plugin config!!!
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                    $"{base.InstanceName}: Could not get a valid plugin configuration message from the connection!");
            }


        }

        /// <summary>
        /// A null argument means "leave unchanged". Example: port 5000 with a null scope keeps the
        /// earlier scope name and sends port 5000 with it.
        /// </summary>
        private void ServerConfigurationChanged(int? udpReceivePort, string lgxVmRootScope, int? regular)
        {
            // Update our configuration we'll send to our client
            if (udpReceivePort != null)
            {
                m_serverConfigMessage.UDPDataPortToCore = (int)udpReceivePort;
            }
            if (lgxVmRootScope != null)
            {
                m_serverConfigMessage.LgxVmRootScopeName = lgxVmRootScope;
            }
            if (regular != null)
            {
                m_serverConfigMessage.Regular = (int)regular;
            }
            // Send notification of the client config message event
            SendNewMessage(EMessageEventType.EMET_ServerConfigMessage, s_systemMessageHash, m_serverConfigMessage.SerialiseThis());
        }

        public override void Show(string preamble)
        {
            Console.WriteLine(preamble + "Plugin: [" + (m_pluginInstance != null ? m_pluginInstance.ToString() : "Null") + "]");
            Console.WriteLine(preamble + "UDP Receiver: " + (m_udpReceiver != null ? m_udpReceiver.ToString() : "Null"));
            Console.WriteLine($"{preamble}Meter Data Timing: {m_meterDataTimingStats}");
            base.Show(preamble);
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            m_udpReceiver?.Dispose();
            // Nulling the field makes a later OnConnectionClosed skip StopReceiving.
            m_udpReceiver = null;

            base.Dispose(canDisposeManagedResources);
        }
    }
}
