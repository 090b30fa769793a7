/*
 * Runs the core's network link end to end on loopback. A ConnectionManager subclass broadcasts its
 * announcement to a UDP port the test owns; a TestLinkClient reads the announced port, connects
 * and logs on; and the manager's CreateNewRemoteConnection override hands back the accepted
 * TestCoreRemoteConnection. Link bundles that setup and its teardown for each test, which then
 * exchanges messages made of a type, a target hash and a payload to check notification
 * registration, commands, disconnect reasons and plugin value bridges. Accepted connections, close
 * reasons and lost connections go into blocking collections, so tests wait for them with timeouts
 * instead of polling.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using PRIRORA.CmdInterp;
using PRIRORA.ControlRoomCore.Comms;
using PRIRORA.ControlRoomCore.Plugin.Protobuf.EventArg;
using PRIRORA.DrameTia;
using PRIRORA.LgxProperties;
using PRIRORA.NetworkTypes;
using PRIRORA.PropertyNotification;
using SoftwarePlatform = PRIRORA.TalbeVik.SoftwarePlatform;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Hashing;
using ProtoBuf;
using Xunit;

namespace ControlRoomCore.Tests
{
    /// <summary>
    /// A core connection as the plugin connection of 016 makes one: reading starts in the
    /// constructor. Close reasons are kept for the tests.
    /// </summary>
    internal sealed class TestCoreRemoteConnection : CoreRemoteConnection
    {
        /// <summary>
        /// The three base arguments after the name are passed as shown, with this connection's
        /// feature list.
        /// </summary>
        public TestCoreRemoteConnection(Socket connection, List<string> supportedFeatures)
            : base("TestCore", connection, false, false, supportedFeatures)
        {
            // Subscribed before BeginReading, so a close caused by the very first read is still
            // recorded.
            ConnectionClosed += (sender, e) => CloseReasons.Add(e.CloseReason);
            BeginReading();
        }

        /// <summary>
        /// Blocking so a test can wait, with a timeout, for a close that happens after its own call
        /// returns.
        /// </summary>
        public BlockingCollection<ConnectionCloseReason> CloseReasons { get; } = new BlockingCollection<ConnectionCloseReason>();
    }

    /// <summary>
    /// A connection manager as the plugin connection manager of 016 is one, broadcasting to a
    /// test port.
    /// </summary>
    internal sealed class TestCoreConnectionManager : ConnectionManager
    {
        /// <summary>
        /// Every connection made by this manager is a TestCoreRemoteConnection, and broadcasts go
        /// to the port given here.
        /// </summary>
        public TestCoreConnectionManager(ushort broadcastPort, List<string> supportedFeatures)
            : base("LinksTest", IPAddress.Loopback, broadcastPort, supportedFeatures, 50)
        {
        }

        public BlockingCollection<TestCoreRemoteConnection> Created { get; } = new BlockingCollection<TestCoreRemoteConnection>();

        /// <summary>
        /// Called by the base class for each accepted socket; the connection is queued in Created
        /// so Link can pick up the server side.
        /// </summary>
        protected override RemoteConnection CreateNewRemoteConnection(List<string> supportedFeatures, Socket connection)
        {
            var remoteConnection = new TestCoreRemoteConnection(connection, supportedFeatures);
            Created.Add(remoteConnection);
            return remoteConnection;
        }
    }

    public class LinksTests
    {
        /// <summary>
        /// Runs once before any test in the class; a platform already set in the process is left
        /// alone.
        /// </summary>
        static LinksTests()
        {
            // As the program's start does (EvratixApp): the file paths of the notification
            // manager's version mapper need it.
            if (PRIRORA.TalbeVik.ProcessUtil.SoftwarePlatform == SoftwarePlatform.Unset)
            {
                PRIRORA.TalbeVik.ProcessUtil.SetSoftwarePlatform(SoftwarePlatform.Linux);
            }
        }

        /// <summary>
        /// A manager broadcasting to a UDP port of the test, the announcement it sent, and a
        /// logged-on client connected to the announced endpoint.
        /// </summary>
        private sealed class Link : IDisposable
        {
            public Link(List<string> supportedFeatures = null)
            {
                // Port 0 lets the system pick a free port, and the manager is then told to
                // broadcast to it.
                Discovery = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
                // Makes Receive throw after 5 s instead of blocking for ever if no announcement
                // arrives.
                Discovery.Client.ReceiveTimeout = 5000;
                Manager = new TestCoreConnectionManager((ushort)((IPEndPoint)Discovery.Client.LocalEndPoint).Port, supportedFeatures);
                Manager.AnyConnectionMade += (sender, e) => Made++;
                // A blocking collection rather than a counter, because tests wait for the loss to
                // be reported.
                Manager.AnyConnectionLost += (sender, e) => Lost.Add(true);
                Manager.StartBroadcasting();

                IPEndPoint from = null;
                // The first datagram must be a discovery message with target 0; its payload is the
                // announcement.
                var (type, whereTo, payload) = TestLinkClient.ParsePacket(Discovery.Receive(ref from));
                Assert.Equal(EMessageEventType.EMET_Discovery, type);
                Assert.Equal(0, whereTo);
                Announcement = Serializer.Deserialize<LgxPropertyConnectionAnnouncementData>(new MemoryStream(payload));

                // Connects to the port taken from the announcement, not to a known port, so the
                // announcement itself is tested.
                Client = new TestLinkClient(Announcement.Port);
                // LogOn returns the messages the client received while logging on, in order.
                LogOnMessages = Client.LogOn();
                // The server side exists only once the manager has accepted the client; waits up
                // to 5 s for it.
                Assert.True(Manager.Created.TryTake(out var server, TimeSpan.FromSeconds(5)), "No connection accepted");
                Server = server;
            }

            public UdpClient Discovery { get; }
            public TestCoreConnectionManager Manager { get; }
            public LgxPropertyConnectionAnnouncementData Announcement { get; }
            public TestLinkClient Client { get; }
            public List<(EMessageEventType Type, long WhereTo, byte[] Payload)> LogOnMessages { get; }
            public TestCoreRemoteConnection Server { get; }
            public int Made { get; private set; }
            public BlockingCollection<bool> Lost { get; } = new BlockingCollection<bool>();

            public ConnectionCloseReason NextCloseReason()
            {
                // Fails the test if no close is recorded within 5 s.
                Assert.True(Server.CloseReasons.TryTake(out var reason, TimeSpan.FromSeconds(5)), "Connection did not close");
                return reason;
            }

            public void Dispose()
            {
                Client.Dispose();
                Manager.StopBroadcastingAndCloseConnections();
                Manager.Dispose();
                Discovery.Dispose();
            }
        }

        /// <summary>
        /// Reads one message and deserialises its payload as an LgxProperty of T; the caller must
        /// know which type comes next.
        /// </summary>
        private static (EMessageEventType Type, long WhereTo, T Value) ReceiveProperty<T>(TestLinkClient client)
        {
            var (type, whereTo, payload) = client.Receive();
            return (type, whereTo, Serializer.Deserialize<LgxProperty<T>>(new MemoryStream(payload)).GetValue());
        }

        [Fact]
        public void ClientFindsTheCoreThroughItsAnnouncementAndIsAccepted()
        {
            using (var link = new Link(new List<string> { "featureA", "featureB" }))
            {
                // The announced address is the loopback address the manager was given.
                Assert.Equal("127.0.0.1", link.Announcement.IpAddress);
                Assert.NotEqual(0, link.Announcement.Port);
                Assert.Equal(ProcessUtil.MachineName, link.Announcement.MachineName);
                Assert.Equal(ProcessUtil.AssemblyVersion.Major, link.Announcement.AppVersionMajor);
                Assert.Equal(ProcessUtil.AssemblyVersion.Minor, link.Announcement.AppVersionMinor);

                // The logon replies come in a fixed order: login response, supported features,
                // then authorised.
                Assert.Equal(new[] { EMessageEventType.EMET_LoginAttemptResponse, EMessageEventType.EMET_SupportedFeatures, EMessageEventType.EMET_Authorised },
                    link.LogOnMessages.ConvertAll(m => m.Type).ToArray());
                // The second logon message carries the feature list exactly as passed to the
                // manager.
                Assert.Equal(new[] { "featureA", "featureB" }, Serializer.Deserialize<LgxPropertyStringArray>(new MemoryStream(link.LogOnMessages[1].Payload)).GetValue());
                // The authorised message carries a non-zero integer.
                Assert.NotEqual(0, Serializer.Deserialize<LgxProperty<int>>(new MemoryStream(link.LogOnMessages[2].Payload)).GetValue());
                // Exactly one connection made, and the manager counts it as established.
                Assert.Equal(1, link.Made);
                Assert.Equal(1, link.Manager.NumberOfEstablishedConnections());
            }
        }

        [Fact]
        public void PropertyValueSetOnEitherSideArrivesThroughTheNotificationManager()
        {
            var property = new LgxProperty<int>(5);
            var requested = new BlockingCollection<int>();
            property.RequestSetDelegate = requested.Add;
            var path = new VmPath("linkstest").Extend("either").Extend("level");
            // Registered with the process-wide NotificationManager under the path; messages
            // address it by the path's hash.
            Singleton<NotificationManager>.Instance.RegisterProperty(property, path);
            try
            {
                using (var link = new Link())
                {
                    // A registration is sent with target 0 and the path as a string payload.
                    link.Client.Send(EMessageEventType.EMET_RegisterForNotifications, 0, new LgxProperty<string>(path.Path).SerializeThis());

                    // The current value is sent as soon as the client registers.
                    Assert.Equal((EMessageEventType.EMET_ValueUpdate, path.GetHash(), 5), ReceiveProperty<int>(link.Client));

                    // Core to client.
                    property.SetValue(4242);
                    // A change made in the core is pushed to the registered client, addressed by
                    // the path hash.
                    Assert.Equal((EMessageEventType.EMET_ValueUpdate, path.GetHash(), 4242), ReceiveProperty<int>(link.Client));

                    // Client to core: the request reaches the property's RequestSetDelegate.
                    link.Client.Send(EMessageEventType.EMET_ValueUpdate, path.GetHash(), new LgxProperty<int>(-77).SerializeThis());
                    Assert.True(requested.TryTake(out int requestedValue, TimeSpan.FromSeconds(5)), "No value arrived at the core");
                    Assert.Equal(-77, requestedValue);
                }
            }
            finally
            {
                // The NotificationManager is a singleton shared by every test, so the property is
                // removed even when an assert fails.
                Singleton<NotificationManager>.Instance.UnregisterProperty(property.Id);
            }
        }

        [Fact]
        public void ARegistrationCountsUntilEveryRegisterIsUndone()
        {
            var watched = new LgxProperty<string>("a");
            var marker = new LgxProperty<int>(0);
            // Marker's registration replies serve as a barrier: once its value arrives, the
            // messages sent before it have been handled.
            var watchedPath = new VmPath("linkstest.counted.watched");
            var markerPath = new VmPath("linkstest.counted.marker");
            Singleton<NotificationManager>.Instance.RegisterProperty(watched, watchedPath);
            Singleton<NotificationManager>.Instance.RegisterProperty(marker, markerPath);
            try
            {
                using (var link = new Link())
                {
                    link.Client.Send(EMessageEventType.EMET_RegisterForNotifications, 0, new LgxProperty<string>(markerPath.Path).SerializeThis());
                    Assert.Equal(0, ReceiveProperty<int>(link.Client).Value);
                    link.Client.Send(EMessageEventType.EMET_RegisterForNotifications, 0, new LgxProperty<string>(watchedPath.Path).SerializeThis());
                    Assert.Equal("a", ReceiveProperty<string>(link.Client).Value);
                    // A second registration of the same path is answered again with the current
                    // value, and counts as a second registration.
                    link.Client.Send(EMessageEventType.EMET_RegisterForNotifications, 0, new LgxProperty<string>(watchedPath.Path).SerializeThis());
                    Assert.Equal("a", ReceiveProperty<string>(link.Client).Value);

                    // One of two registrations undone: changes still arrive.
                    // The core answers a registration once the messages before it are done.
                    link.Client.Send(EMessageEventType.EMET_UnregisterForNotifications, watchedPath.GetHash(), new byte[0]);
                    // The marker's reply confirms the unregister was handled before the value is
                    // changed below.
                    link.Client.Send(EMessageEventType.EMET_RegisterForNotifications, 0, new LgxProperty<string>(markerPath.Path).SerializeThis());
                    Assert.Equal(0, ReceiveProperty<int>(link.Client).Value);
                    watched.SetValue("b");
                    // One registration is still active, so the change arrives.
                    Assert.Equal((EMessageEventType.EMET_ValueUpdate, watchedPath.GetHash(), "b"), ReceiveProperty<string>(link.Client));

                    // Both undone: the next message is the marker's, not the watched property's.
                    link.Client.Send(EMessageEventType.EMET_UnregisterForNotifications, watchedPath.GetHash(), new byte[0]);
                    link.Client.Send(EMessageEventType.EMET_RegisterForNotifications, 0, new LgxProperty<string>(markerPath.Path).SerializeThis());
                    Assert.Equal(0, ReceiveProperty<int>(link.Client).Value);
                    // Set before the marker; if any registration of the watched path were left,
                    // "c" would arrive first and the next assert would fail.
                    watched.SetValue("c");
                    marker.SetValue(3);
                    Assert.Equal((EMessageEventType.EMET_ValueUpdate, markerPath.GetHash(), 3), ReceiveProperty<int>(link.Client));
                }
            }
            finally
            {
                Singleton<NotificationManager>.Instance.UnregisterProperty(watched.Id);
                Singleton<NotificationManager>.Instance.UnregisterProperty(marker.Id);
            }
        }

        [Fact]
        public void ClientCommandInvokesTheRegisteredMethod()
        {
            var invoked = new BlockingCollection<string>();
            var path = new VmPath("linkstest.commands.reset");
            // A method registered under a path, which the client invokes by name.
            Singleton<NotificationManager>.Instance.RegisterMethod(() => invoked.Add("reset"), path);
            try
            {
                using (var link = new Link())
                {
                    // The invocation carries target 0 and the path as a string payload.
                    link.Client.Send(EMessageEventType.EMET_CallInvokeFor, 0, new LgxProperty<string>(path.Path).SerializeThis());
                    Assert.True(invoked.TryTake(out string name, TimeSpan.FromSeconds(5)), "The method was not invoked");
                    Assert.Equal("reset", name);
                }
            }
            finally
            {
                // Methods are removed by the path's hash, not by the path itself.
                Singleton<NotificationManager>.Instance.UnregisterMethod(path.GetHash());
            }
        }

        [Fact]
        public void ManagerSendsACommandToTheClientAsItsHash()
        {
            using (var link = new Link())
            {
                // The manager sends the command to its connected client.
                link.Manager.SendCommand("refresh");

                var (type, whereTo, payload) = link.Client.Receive();
                Assert.Equal(EMessageEventType.EMET_CallInvokeFor, type);
                // The command name travels as its hash in the target field, with an empty payload.
                Assert.Equal(HashingJuce.GetJuceHash("refresh"), whereTo);
                Assert.Empty(payload);
            }
        }

        /// <summary>
        /// Each client reason maps to a close reason; 99 is outside the named reasons and maps to
        /// the unknown-reason case.
        /// </summary>
        [Theory]
        [InlineData((int)EClientDisconnectReason.ECDR_ProgramClosing, ConnectionCloseReason.ClientSaysProgramClosing)]
        [InlineData((int)EClientDisconnectReason.ECDR_TimedOutOnServerHeartbeat, ConnectionCloseReason.ClientSaysTimedOutOnOurHeartbeat)]
        [InlineData(99, ConnectionCloseReason.ClientSaysClosingConnectionForUnknownReason)]
        public void ClientDisconnectReportsTheClientsReasonAndTheManagerDropsTheConnection(int clientReason, ConnectionCloseReason expected)
        {
            using (var link = new Link())
            {
                // The client's reason is sent as an integer property in the disconnect message.
                link.Client.Send(EMessageEventType.EMET_Disconnect, 0, new LgxProperty<int>(clientReason).SerializeThis());

                Assert.Equal(expected, link.NextCloseReason());
                Assert.True(link.Lost.TryTake(out _, TimeSpan.FromSeconds(5)), "The manager did not report the lost connection");
                // After the disconnect, the server side is closed and the manager holds no
                // established connections.
                Assert.False(link.Server.Connected);
                Assert.Equal(0, link.Manager.NumberOfEstablishedConnections());
            }
        }

        [Fact]
        public void ClientDroppingTheLinkReportsAFailedRead()
        {
            using (var link = new Link())
            {
                // Closing the client without a disconnect message leaves the core only a failed
                // read to report.
                link.Client.Dispose();

                Assert.Equal(ConnectionCloseReason.WeFailedToReadFromConnection, link.NextCloseReason());
                Assert.True(link.Lost.TryTake(out _, TimeSpan.FromSeconds(5)), "The manager did not report the lost connection");
            }
        }

        [Fact]
        public void StoppingTheManagerTellsTheClientWhyAndClosesAsShuttingDown()
        {
            using (var link = new Link())
            {
                // Stopping sends the client a disconnect message carrying a text reason before the
                // connection closes.
                link.Manager.StopBroadcastingAndCloseConnections();

                var (type, _, reason) = ReceiveProperty<string>(link.Client);
                Assert.Equal(EMessageEventType.EMET_Disconnect, type);
                Assert.Equal("TestCoreConnectionManager.StopBroadcasting: Shutting down.", reason);
                Assert.Equal(ConnectionCloseReason.WeAreShuttingDown, link.NextCloseReason());
            }
        }

        [Fact]
        public void PluginValueMessageSurvivesTheLinkAndComesBackAsItsAssignerArgs()
        {
            using (var link = new Link())
            {
                // As a plugin assigner function sends a value: the bridge is configured from the
                // core's args and serialised through its base type.
                PluginDataBridge bridge = new PluginRealValueEventArgs();
                // The sequence number is set so the check below shows it survives the link, not
                // just the value.
                bridge.ConfigureFromAssignerArgs(new RealValueEventArgs(0.25) { SequenceNo = 17 });
                byte[] bytes;
                using (var ms = new MemoryStream())
                {
                    Serializer.Serialize(ms, bridge);
                    bytes = ms.ToArray();
                }
                long function = HashingJuce.GetJuceHash("linkstest.plugin.gain");
                // Sent straight from the server connection, with the function's hash as the
                // target.
                Assert.True(link.Server.SendNewMessage(EMessageEventType.EMET_ValueArgsUpdate, function, bytes));

                var (type, whereTo, payload) = link.Client.Receive();
                Assert.Equal(EMessageEventType.EMET_ValueArgsUpdate, type);
                Assert.Equal(function, whereTo);
                // The payload is read as the concrete PluginRealValueEventArgs, although it was
                // written through the PluginDataBridge base, and converts back to a
                // RealValueEventArgs.
                var args = Assert.IsType<RealValueEventArgs>(Serializer.Deserialize<PluginRealValueEventArgs>(new MemoryStream(payload)).GetAsAssignerArgs());
                Assert.Equal(0.25, args.RealValue);
                Assert.Equal(17, args.SequenceNo);
            }
        }

        [Fact]
        public void PluginRealPrepareBecomesAMappedLawOnlyWithBothTables()
        {
            // Only the control reference points are set, and HasNullValue is not, so no mapped law
            // is possible yet.
            var prepare = new PluginRealPrepareEventArgs
            {
                PrepareEventArgs = new PluginPrepareEventArgs { DisplayAs = DisplayAs.DisplayAsUnknown },
                TravelMin = -10,
                TravelMax = 10,
                NullValue = 3,
                MappedControlRefPoints = new[] { 0.0, 1.0 },
            };

            var plain = Assert.IsType<RealPrepareEventArgs>(prepare.GetAsAssignerArgs());
            Assert.Equal(-10, plain.TravelMin);
            Assert.Equal(10, plain.TravelMax);
            // HasNullValue is false, so NullValue 3 is dropped and NaN is reported instead.
            Assert.True(double.IsNaN(plain.NullValue));

            // With both tables present and HasNullValue set, the conversion gives a mapped law and
            // keeps the null value 3.
            prepare.MappedFunctionValues = new[] { -10.0, 10.0 };
            prepare.HasNullValue = true;
            var mapped = Assert.IsType<MappedLawRealPrepareEventArgs>(prepare.GetAsAssignerArgs());
            Assert.Equal(new[] { -10.0, 10.0 }, mapped.MappedFunctionValues);
            Assert.Equal(3, mapped.NullValue);
        }

        [Fact]
        public void GenerateProtoFileCommandListsTheWireTypesOfTheProduct()
        {
            // Constructed before the commands are run; the ProtoBufManager commands below depend
            // on it.
            new ProtoBufManager();
            var output = new StringWriter();
            TextWriter console = Console.Out;
            // The command prints to Console, so output is captured here and restored in finally,
            // even if a command throws.
            Console.SetOut(output);
            try
            {
                Interp.Instance.Execute("/");
                Interp.Instance.Execute("ProtoBufManager GenerateProtoFile 360 -l");
                Interp.Instance.Execute("ProtoBufManager GenerateProtoFile Plugin -l");
                // Nucleus is not an accepted product; the command prints a rejection instead of a
                // listing.
                Interp.Instance.Execute("ProtoBufManager GenerateProtoFile Nucleus -l");
            }
            finally
            {
                Console.SetOut(console);
            }

            string listed = output.ToString();
            // One message is checked from each listing, along with the rejection text.
            Assert.Contains("message LgxPropertyConnectionAnnouncementData {", listed);
            Assert.Contains("message Prirora360ProtoBufExporter {", listed);
            Assert.Contains("message PluginProtoBufExporter {", listed);
            Assert.Contains("message PluginRealValueEventArgs {", listed);
            Assert.Contains("Provided product 'Nucleus' is not an option, please use '360' or 'Plugin'.", listed);
        }
    }
}
