/*
 * Exercises the message link over loopback sockets. TestLinkClient acts as a GUI client: it frames
 * outgoing messages with CommsUtils, reads each incoming packet by its length header, and splits
 * it into type, destination and payload. Until LogOn has run, its headers carry authentication id
 * zero. The UDP test sends one packet from a UdpSender to a UdpReceiver whose port comes from an
 * event. The TCP test holds a port first so that the link listener cannot bind it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using PRIRORA.DrameTia;
using PRIRORA.LgxProperties;
using PRIRORA.PropertyNotification;
using PRIRORA.UtilsLib;
using ProtoBuf;
using Xunit;

namespace ControlRoomCore.Tests
{
    /// <summary>
    /// A GUI client: frames its messages with CommsUtils and reads the server's frames.
    /// </summary>
    internal sealed class TestLinkClient : IDisposable
    {
        private readonly TcpClient m_client;
        private readonly NetworkStream m_stream;
        /// <summary>
        /// Zero until LogOn reads the authorisation; Send puts it in every header.
        /// </summary>
        private uint m_authenticationId;

        public TestLinkClient(int port)
        {
            m_client = new TcpClient(AddressFamily.InterNetwork);
            m_client.Connect(IPAddress.Loopback, port);
            // A read blocks for at most five seconds, so a silent server ends Receive with an
            // IOException instead of hanging the test.
            m_client.ReceiveTimeout = 5000;
            m_stream = m_client.GetStream();
        }

        public void Send(EMessageEventType messageType, long whereTo, byte[] payload)
        {
            // The header is built on each call, so it picks up the id once LogOn has set it.
            byte[] packet = CommsUtils.CreateMessagePacket(messageType, whereTo, CommsUtils.CreateMessagePacketHeader(m_authenticationId), payload);
            m_stream.Write(packet, 0, packet.Length);
        }

        /// <summary>
        /// Asks to connect and reads up to the authorisation, whose id then goes in every header.
        /// </summary>
        public List<(EMessageEventType Type, long WhereTo, byte[] Payload)> LogOn()
        {
            // The request goes to destination 0 with an empty payload.
            Send(EMessageEventType.EMET_ClientConnectionRequest, 0, new byte[0]);
            var received = new List<(EMessageEventType Type, long WhereTo, byte[] Payload)>();
            // Every packet up to and including the authorisation is kept and returned, so callers
            // can see what the server sent during logon; at least one packet is always read.
            do
            {
                received.Add(Receive());
            }
            while (received[received.Count - 1].Type != EMessageEventType.EMET_Authorised);
            // The authorisation payload is an integer property that holds the id.
            m_authenticationId = (uint)Serializer.Deserialize<LgxProperty<int>>(new MemoryStream(received[received.Count - 1].Payload)).GetValue();
            return received;
        }

        public (EMessageEventType Type, long WhereTo, byte[] Payload) Receive()
        {
            // The first 8 bytes hold the count of remaining bytes as a uint at offset 4; for
            // example, 40 there means a 48-byte packet.
            byte[] header = ReadExactly(8);
            byte[] body = ReadExactly((int)IntegerBufferCopy.CopyUInt32FromByteArray(header, 4));
            // Header and body are joined back together so that ParsePacket's offsets count from
            // the start of the packet.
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
                // Read may return fewer bytes than asked, so the loop keeps reading; a return of 0
                // means the peer closed the link.
                int n = m_stream.Read(buffer, read, count - read);
                Assert.True(n > 0, "Link closed while reading");
                read += n;
            }
            return buffer;
        }

        /// <summary>
        /// Registers for the property at the path and answers the value the core sends at once.
        /// </summary>
        public TProperty Watch<TProperty>(string path) where TProperty : BaseLgxProperty
        {
            // The registration goes to destination 0 with the path as a string property, and the
            // reply is read at once.
            Send(EMessageEventType.EMET_RegisterForNotifications, 0, new LgxProperty<string>(path).SerializeThis());
            return Next<TProperty>(path);
        }

        /// <summary>
        /// The next value sent for the path; values of other paths are passed over.
        /// </summary>
        public TProperty Next<TProperty>(string path) where TProperty : BaseLgxProperty
        {
            while (true)
            {
                var (type, whereTo, payload) = Receive();
                // Packets are matched by update type and by the hash of the path; any other packet
                // is dropped and cannot be read again.
                if (type == EMessageEventType.EMET_ValueUpdate && whereTo == new VmPath(path).GetHash())
                {
                    return Serializer.Deserialize<TProperty>(new MemoryStream(payload));
                }
            }
        }

        /// <summary>
        /// Layout of a CommsUtils packet: type at 24, destination at 28, payload from 36.
        /// </summary>
        public static (EMessageEventType Type, long WhereTo, byte[] Payload) ParsePacket(byte[] packet)
        {
            // Bytes 24 to 27 hold the type, and bytes 28 to 35 hold the destination.
            var type = (EMessageEventType)IntegerBufferCopy.CopyUInt32FromByteArray(packet, 24);
            long whereTo = IntegerBufferCopy.CopyInt64FromByteArray(packet, 28);
            // Everything from byte 36 on is payload; a 48-byte packet has 12 payload bytes.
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
        [Fact]
        public void UdpMessageArrivesAsOneFrame()
        {
            // The receiver raises its events on its own thread; these collections hand the values
            // to the test with a timeout.
            var frames = new BlockingCollection<byte[]>();
            var opened = new BlockingCollection<int>();
            using (var receiver = new UdpReceiver(IPAddress.Loopback, "TestUdp"))
            {
                receiver.ReceivePortOpened += (sender, e) => opened.Add(e.Port);
                receiver.MessageReceived += (sender, e) => frames.Add(e.Message);
                receiver.StartReceiving();
                // The receiver chooses its own port and reports it through the event, and the
                // sender is pointed at that port.
                Assert.True(opened.TryTake(out int port, TimeSpan.FromSeconds(5)), "Receive port not opened");

                // The header carries 7 as the authentication id.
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
        public void AListenerThatCannotBindGivesPortZeroInsteadOfBlocking()
        {
            // Port 0 lets the system choose a free port, and this listener then holds it, so the
            // link listener's bind on the same port must fail.
            var taken = new TcpListener(IPAddress.Loopback, 0);
            taken.Start();
            using (var listener = new EvratixTcpListener("TestTcp", IPAddress.Loopback, (ushort)((IPEndPoint)taken.LocalEndpoint).Port, 1))
            {
                listener.ConnectionAccepted += (sender, e) => { };
                listener.StartListening();
                // The call runs on a task so that, if it never returns, the five-second wait
                // catches it instead of stalling the test.
                var port = System.Threading.Tasks.Task.Run(() => listener.GetListenPort());

                Assert.True(port.Wait(TimeSpan.FromSeconds(5)), "GetListenPort did not return");
                Assert.Equal(0, port.Result);
            }
            // The held port is released only after the link listener has been disposed.
            taken.Stop();
        }
    }
}
