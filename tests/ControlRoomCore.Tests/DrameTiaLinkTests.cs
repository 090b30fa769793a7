using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using PRIRORA.DrameTia;
using PRIRORA.LgxProperties;
using PRIRORA.UtilsLib;
using ProtoBuf;
using Xunit;

namespace ControlRoomCore.Tests
{
    /// <summary>
    /// The server side of a GUI link as CoreRemoteConnection joins it: value changes from the
    /// client are handed to the property, and the property's change notifications go back out.
    /// </summary>
    internal sealed class TestRemoteConnection : RemoteConnection
    {
        private readonly BaseLgxProperty m_property;

        public TestRemoteConnection(Socket socket, BaseLgxProperty property, List<string> supportedFeatures = null)
            : base("TestConnection", socket, false, false, supportedFeatures)
        {
            m_property = property;
            if (m_property != null)
            {
                BaseLgxProperty.ChangeNotified += OnChangeNotified;
            }
            ConnectionClosed += (sender, e) => CloseReasons.Add(e.CloseReason);
            BeginReading();
        }

        public BlockingCollection<ConnectionCloseReason> CloseReasons { get; } = new BlockingCollection<ConnectionCloseReason>();

        private void OnChangeNotified(object sender, EventArgs e)
        {
            if (sender == m_property)
            {
                SendNewMessage(EMessageEventType.EMET_ValueUpdate, m_property.Id, m_property);
            }
        }

        protected override void HandleMessage(EMessageEventType messageType, long hashId, MemoryStream protobufData)
        {
            if (messageType == EMessageEventType.EMET_ValueUpdate && m_property != null && hashId == m_property.Id)
            {
                m_property.DeserializeThis(protobufData);
            }
            else
            {
                base.HandleMessage(messageType, hashId, protobufData);
            }
        }

        protected override void OnAuthorised()
        {
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            BaseLgxProperty.ChangeNotified -= OnChangeNotified;
            base.Dispose(canDisposeManagedResources);
        }
    }

    /// <summary>
    /// A GUI client: frames its messages with CommsUtils and reads the server's frames.
    /// </summary>
    internal sealed class TestLinkClient : IDisposable
    {
        private readonly TcpClient m_client;
        private readonly NetworkStream m_stream;
        private uint m_authenticationId;

        public TestLinkClient(int port)
        {
            m_client = new TcpClient(AddressFamily.InterNetwork);
            m_client.Connect(IPAddress.Loopback, port);
            m_client.ReceiveTimeout = 5000;
            m_stream = m_client.GetStream();
        }

        public void Send(EMessageEventType messageType, long whereTo, byte[] payload)
        {
            byte[] packet = CommsUtils.CreateMessagePacket(messageType, whereTo, CommsUtils.CreateMessagePacketHeader(m_authenticationId), payload);
            m_stream.Write(packet, 0, packet.Length);
        }

        /// <summary>
        /// Asks to connect and reads up to the authorisation, whose id then goes in every header.
        /// </summary>
        public List<(EMessageEventType Type, long WhereTo, byte[] Payload)> LogOn()
        {
            Send(EMessageEventType.EMET_ClientConnectionRequest, 0, new byte[0]);
            var received = new List<(EMessageEventType Type, long WhereTo, byte[] Payload)>();
            do
            {
                received.Add(Receive());
            }
            while (received[received.Count - 1].Type != EMessageEventType.EMET_Authorised);
            m_authenticationId = (uint)Serializer.Deserialize<LgxProperty<int>>(new MemoryStream(received[received.Count - 1].Payload)).GetValue();
            return received;
        }

        public (EMessageEventType Type, long WhereTo, byte[] Payload) Receive()
        {
            byte[] header = ReadExactly(8);
            byte[] body = ReadExactly((int)IntegerBufferCopy.CopyUInt32FromByteArray(header, 4));
            var packet = new byte[header.Length + body.Length];
            Buffer.BlockCopy(header, 0, packet, 0, header.Length);
            Buffer.BlockCopy(body, 0, packet, header.Length, body.Length);
            return ParsePacket(packet);
        }

        private byte[] ReadExactly(int count)
        {
            var buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = m_stream.Read(buffer, read, count - read);
                Assert.True(n > 0, "Link closed while reading");
                read += n;
            }
            return buffer;
        }

        /// <summary>
        /// Layout of a CommsUtils packet: type at 24, destination at 28, payload from 36.
        /// </summary>
        public static (EMessageEventType Type, long WhereTo, byte[] Payload) ParsePacket(byte[] packet)
        {
            var type = (EMessageEventType)IntegerBufferCopy.CopyUInt32FromByteArray(packet, 24);
            long whereTo = IntegerBufferCopy.CopyInt64FromByteArray(packet, 28);
            var payload = new byte[packet.Length - 36];
            Buffer.BlockCopy(packet, 36, payload, 0, payload.Length);
            return (type, whereTo, payload);
        }

        public void Dispose()
        {
            m_client.Dispose();
        }
    }

    public class DrameTiaLinkTests
    {
        private static ushort FreeLoopbackPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = (ushort)((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Starts a listener on a free loopback port that wraps each accepted socket in a
        /// TestRemoteConnection.
        /// </summary>
        private static EvratixTcpListener StartListener(BlockingCollection<TestRemoteConnection> accepted, BaseLgxProperty property, List<string> supportedFeatures = null)
        {
            var listener = new EvratixTcpListener("TestLink", IPAddress.Loopback, FreeLoopbackPort(), 10);
            listener.ConnectionAccepted += (sender, e) => accepted.Add(new TestRemoteConnection(e.Connection, property, supportedFeatures));
            listener.StartListening();
            return listener;
        }

        private static TestRemoteConnection Take(BlockingCollection<TestRemoteConnection> accepted)
        {
            Assert.True(accepted.TryTake(out var connection, TimeSpan.FromSeconds(5)), "No connection accepted");
            return connection;
        }

        [Fact]
        public void ClientFindsTheListenerThroughTheAnnouncementAndIsAccepted()
        {
            var accepted = new BlockingCollection<Socket>();
            ushort requestedPort = FreeLoopbackPort();
            using (var listener = new EvratixTcpListener("TestAnnounce", IPAddress.Loopback, requestedPort, 10))
            using (var discovery = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                listener.ConnectionAccepted += (sender, e) => accepted.Add(e.Connection);
                listener.StartListening();
                Assert.Equal(requestedPort, listener.GetListenPort());

                var broadcaster = new EndpointBroadcaster("TestAnnounce", 100, IPAddress.Loopback,
                    (ushort)((IPEndPoint)discovery.Client.LocalEndPoint).Port, IPAddress.Loopback, listener.GetListenPort());
                broadcaster.StartBroadcasting();
                try
                {
                    discovery.Client.ReceiveTimeout = 5000;
                    IPEndPoint from = null;
                    var (type, whereTo, payload) = TestLinkClient.ParsePacket(discovery.Receive(ref from));

                    Assert.Equal(EMessageEventType.EMET_Discovery, type);
                    Assert.Equal(0, whereTo);
                    var announcement = Serializer.Deserialize<LgxPropertyConnectionAnnouncementData>(new MemoryStream(payload));
                    Assert.Equal("127.0.0.1", announcement.IpAddress);
                    Assert.Equal(requestedPort, announcement.Port);
                    Assert.Equal(ProcessUtil.MachineName, announcement.MachineName);
                    Assert.Equal(ProcessUtil.AssemblyVersion.Major, announcement.AppVersionMajor);
                    Assert.Equal(ProcessUtil.AssemblyVersion.Minor, announcement.AppVersionMinor);

                    using (var client = new TcpClient(AddressFamily.InterNetwork))
                    {
                        client.Connect(IPAddress.Parse(announcement.IpAddress), announcement.Port);
                        Assert.True(accepted.TryTake(out Socket serverSide, TimeSpan.FromSeconds(5)), "No connection accepted");
                        Assert.Equal(client.Client.LocalEndPoint, serverSide.RemoteEndPoint);
                        serverSide.Dispose();
                    }
                }
                finally
                {
                    broadcaster.StopBroadcasting();
                }
            }
        }

        [Fact]
        public void UdpMessageArrivesAsOneFrame()
        {
            var frames = new BlockingCollection<byte[]>();
            var opened = new BlockingCollection<int>();
            using (var receiver = new UdpReceiver(IPAddress.Loopback, "TestUdp"))
            {
                receiver.ReceivePortOpened += (sender, e) => opened.Add(e.Port);
                receiver.MessageReceived += (sender, e) => frames.Add(e.Message);
                receiver.StartReceiving();
                Assert.True(opened.TryTake(out int port, TimeSpan.FromSeconds(5)), "Receive port not opened");

                using (var udpSender = new UdpSender(new IPEndPoint(IPAddress.Loopback, port), "TestUdp", CommsUtils.CreateMessagePacketHeader(7)))
                {
                    var property = new LgxPropertyStringArray();
                    property.SetValue(new[] { "meter", "data" });
                    udpSender.SendUdpMessage(EMessageEventType.EMET_DataStream, 99, property.SerializeThis());

                    Assert.True(frames.TryTake(out byte[] frame, TimeSpan.FromSeconds(5)), "No UDP frame arrived");
                    var (type, whereTo, payload) = TestLinkClient.ParsePacket(frame);
                    Assert.Equal(EMessageEventType.EMET_DataStream, type);
                    Assert.Equal(99, whereTo);
                    Assert.Equal(new[] { "meter", "data" }, Serializer.Deserialize<LgxPropertyStringArray>(new MemoryStream(payload)).GetValue());
                }
                receiver.StopReceiving();
            }
        }

        [Fact]
        public void PropertyValueSetOnEitherSideArrivesOnTheOther()
        {
            var accepted = new BlockingCollection<TestRemoteConnection>();
            var requested = new BlockingCollection<int>();
            var property = new LgxProperty<int> { Id = 0x1234567890L };
            property.RequestSetDelegate = requested.Add;
            using (var listener = StartListener(accepted, property))
            using (var client = new TestLinkClient(listener.GetListenPort()))
            {
                client.LogOn();
                using (var server = Take(accepted))
                {
                    // Client to server: the request reaches the property's RequestSetDelegate.
                    var fromClient = new LgxProperty<int>(-77);
                    client.Send(EMessageEventType.EMET_ValueUpdate, property.Id, fromClient.SerializeThis());
                    Assert.True(requested.TryTake(out int requestedValue, TimeSpan.FromSeconds(5)), "No value arrived at the server");
                    Assert.Equal(-77, requestedValue);

                    // Server to client: the change is sent to the client under the property's Id.
                    property.SetValue(4242);
                    var (type, whereTo, payload) = client.Receive();
                    Assert.Equal(EMessageEventType.EMET_ValueUpdate, type);
                    Assert.Equal(property.Id, whereTo);
                    Assert.Equal(4242, Serializer.Deserialize<LgxProperty<int>>(new MemoryStream(payload)).GetValue());
                    client.Dispose();
                }
            }
        }

        [Fact]
        public void LogOnAnswersWithTheSupportedFeaturesAndANonZeroAuthorisation()
        {
            var accepted = new BlockingCollection<TestRemoteConnection>();
            using (var listener = StartListener(accepted, null, new List<string> { "featureA", "featureB" }))
            using (var client = new TestLinkClient(listener.GetListenPort()))
            {
                var received = client.LogOn();
                using (var server = Take(accepted))
                {
                    Assert.Equal(new[] { EMessageEventType.EMET_LoginAttemptResponse, EMessageEventType.EMET_SupportedFeatures, EMessageEventType.EMET_Authorised },
                        received.ConvertAll(m => m.Type).ToArray());
                    var features = Serializer.Deserialize<LgxPropertyStringArray>(new MemoryStream(received[1].Payload));
                    Assert.Equal(new[] { "featureA", "featureB" }, features.GetValue());
                    Assert.NotEqual(0, Serializer.Deserialize<LgxProperty<int>>(new MemoryStream(received[2].Payload)).GetValue());
                    client.Dispose();
                }
            }
        }

        [Theory]
        [InlineData((int)EClientDisconnectReason.ECDR_ProgramClosing, ConnectionCloseReason.ClientSaysProgramClosing)]
        [InlineData((int)EClientDisconnectReason.ECDR_TimedOutOnServerHeartbeat, ConnectionCloseReason.ClientSaysTimedOutOnOurHeartbeat)]
        [InlineData(99, ConnectionCloseReason.ClientSaysClosingConnectionForUnknownReason)]
        public void ClientDisconnectReportsTheClientsReason(int clientReason, ConnectionCloseReason expected)
        {
            var accepted = new BlockingCollection<TestRemoteConnection>();
            using (var listener = StartListener(accepted, null))
            using (var client = new TestLinkClient(listener.GetListenPort()))
            {
                client.LogOn();
                using (var server = Take(accepted))
                {
                    client.Send(EMessageEventType.EMET_Disconnect, 0, new LgxProperty<int>(clientReason).SerializeThis());
                    Assert.True(server.CloseReasons.TryTake(out var reason, TimeSpan.FromSeconds(5)), "Connection did not close");
                    Assert.Equal(expected, reason);
                    Assert.False(server.Connected);
                }
            }
        }

        [Fact]
        public void ClientDroppingTheLinkReportsAFailedRead()
        {
            var accepted = new BlockingCollection<TestRemoteConnection>();
            using (var listener = StartListener(accepted, null))
            {
                TestRemoteConnection server;
                using (var client = new TestLinkClient(listener.GetListenPort()))
                {
                    client.LogOn();
                    server = Take(accepted);
                }
                using (server)
                {
                    Assert.True(server.CloseReasons.TryTake(out var reason, TimeSpan.FromSeconds(5)), "Connection did not close");
                    Assert.Equal(ConnectionCloseReason.WeFailedToReadFromConnection, reason);
                }
            }
        }

        [Fact]
        public void ServerDisconnectTellsTheClientWhyAndReportsItsOwnReason()
        {
            var accepted = new BlockingCollection<TestRemoteConnection>();
            using (var listener = StartListener(accepted, null))
            using (var client = new TestLinkClient(listener.GetListenPort()))
            {
                client.LogOn();
                using (var server = Take(accepted))
                {
                    server.Disconnect("closing for the test", ConnectionCloseReason.WeAreShuttingDown, true);

                    var (type, _, payload) = client.Receive();
                    Assert.Equal(EMessageEventType.EMET_Disconnect, type);
                    Assert.Equal("closing for the test", Serializer.Deserialize<LgxProperty<string>>(new MemoryStream(payload)).GetValue());
                    Assert.True(server.CloseReasons.TryTake(out var reason, TimeSpan.FromSeconds(5)), "Connection did not close");
                    Assert.Equal(ConnectionCloseReason.WeAreShuttingDown, reason);
                }
            }
        }
    }
}
