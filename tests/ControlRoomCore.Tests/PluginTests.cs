/*
 * Drives the plug-in side of the core end to end over loopback sockets. PluginMixer builds the
 * process-wide plug-in functions once and lets a test watch any function through an assigned
 * control. Discovery starts the plug-in manager's discovery and reads the port from its UDP
 * announcement, and TestPlugin then connects to that port, logs on, announces itself, registers
 * functions and sends values, invocations, meters and a disconnect. Each test checks the outcome
 * through watched displays or the plug-in manager's static events, and removes its handlers in a
 * finally block because those events outlive the test.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Metering;
using PRIRORA.ControlRoomCore.Plugin.Comms;
using PRIRORA.ControlRoomCore.Plugin.Layering;
using PRIRORA.ControlRoomCore.Plugin.PluginManagement;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.ControlRoomCore.Plugin.SelectedPlugin;
using PRIRORA.ControlRoomCore.Plugin.Solo;
using PRIRORA.DrameTia;
using PRIRORA.LgxProperties;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Constants;
using PRIRORA.NetworkTypes.Enums.DawControl;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Hashing;
using PRIRORA.ControlRoomCore.Plugin.Protobuf.EventArg;
using ProtoBuf;
using Xunit;
using LogitonixAssignerArgs = PRIRORA.NetworkTypes.LogitonixAssignerArgs;

namespace ControlRoomCore.Tests
{
    /// <summary>
    /// The plug-in mixer as the program's init builds it (InitPluginControllerFunctions). Made
    /// once: the host, selection and solo functions are process-wide.
    /// </summary>
    internal static class PluginMixer
    {
        /// <summary>
        /// Lazy runs this build at most once per process, and its default thread-safe mode makes
        /// concurrent callers wait for that single run.
        /// </summary>
        private static readonly Lazy<bool> s_built = new Lazy<bool>(() =>
        {
            // Sets the platform only when nothing set it earlier, so an earlier choice stands.
            if (PRIRORA.TalbeVik.ProcessUtil.SoftwarePlatform == PRIRORA.TalbeVik.SoftwarePlatform.Unset)
            {
                PRIRORA.TalbeVik.ProcessUtil.SetSoftwarePlatform(PRIRORA.TalbeVik.SoftwarePlatform.Linux);
            }

            // Touching the instance creates the test assigner before any function below is made.
            _ = TestAssigner.Instance;

            // The plug-in meter stores: the metering tests hold the process's one init of them.
            var meterStores = (Lazy<PluginDataManager>)typeof(MeteringTests).GetField("s_pluginData", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // Reading Value runs that init now, before the host, selection and solo managers are
            // built.
            _ = meterStores.Value;

            // The switch choosing the DAW's or the plug-ins' pan and fader levels, which every
            // channel strip's forwarding functions select with, as the program's init makes it.
            new ToggleSwitchFunction("PanAndFaderLevelSetToPlugins", AssignerRegularity.PerConsole, 0, 0);

            PerDawHostPluginInfoManager.Init();
            Singleton<SelectedPlugin>.Instance.Init();
            PluginSoloManager.BuildSoloManagers();
            Singleton<PluginDawHostSelection>.Instance.Init();
            return true;
        });

        /// <summary>
        /// Every Discovery calls this, so whichever test comes first does the build and the rest
        /// reuse it.
        /// </summary>
        public static void Build() => _ = s_built.Value;

        /// <summary>
        /// A control showing what a function displays, as a surface or view model assigned to it
        /// sees it.
        /// </summary>
        public static BlockingCollection<ValueEventArgs> Watch(FunctionId functionId, out EventAssignerControl control)
        {
            // Each display change is queued here for WaitFor to take in order.
            var shown = new BlockingCollection<ValueEventArgs>();
            // A fresh GUID in the name (the N format, 32 hex digits without hyphens) keeps every
            // control unique, so one function can be watched many times in a process.
            control = new EventAssignerControl($"PluginTests.{functionId.Name}.{Guid.NewGuid():N}", AssignerRegularity.PerAutomatic, 0, 0);
            control.DisplayChanged += (sender, e) => shown.Add(e);
            // Once assigned, the control receives the function's displays. The out control lets
            // the caller send to the function as a surface would, for example a press.
            Assigner.TheAssigner.AssignById(control.Id, functionId);
            return shown;
        }

        /// <summary>
        /// Takes displayed values until one passes the test, or fails after five seconds.
        /// </summary>
        public static T WaitFor<T>(BlockingCollection<ValueEventArgs> shown, Func<T, bool> test) where T : ValueEventArgs
        {
            // One deadline covers the whole wait, and each TryTake waits only the time left,
            // clamped at zero because a negative span would be rejected. After 4.9 seconds the
            // next wait is 0.1 seconds, and past the deadline any values already queued are still
            // taken at once until the queue is empty.
            DateTime until = DateTime.UtcNow.AddSeconds(5);
            while (shown.TryTake(out ValueEventArgs e, until - DateTime.UtcNow > TimeSpan.Zero ? until - DateTime.UtcNow : TimeSpan.Zero))
            {
                // Values of another type, or values that fail the test, are dropped, so an early
                // value the test does not want cannot hide a later match.
                if (e is T typed && test(typed))
                {
                    return typed;
                }
            }
            // Assert.Fail throws, so the return below is never reached.
            Assert.Fail($"No {typeof(T).Name} as expected was displayed");
            return null;
        }
    }

    /// <summary>
    /// A plug-in as 026's protocol has one talk to the core: it connects to the port the core's
    /// discovery announcement names and logs on, then announces itself with its configuration,
    /// registers its functions, sends their values and sends its meters over UDP.
    /// </summary>
    internal sealed class TestPlugin : IDisposable
    {
        private readonly TestLinkClient m_link;
        /// <summary>
        /// Holds the id the core hands out at log-on; it goes into the header of every meter packet
        /// this plug-in sends.
        /// </summary>
        private readonly uint m_authenticationId;

        /// <summary>
        /// Connecting and logging on happen here, so a TestPlugin is ready to announce as soon as
        /// it exists.
        /// </summary>
        public TestPlugin(int corePort)
        {
            m_link = new TestLinkClient(corePort);
            var logOn = m_link.LogOn();
            // The last message of the log-on exchange carries the id as an int property, which is
            // read here as unsigned.
            m_authenticationId = (uint)Serializer.Deserialize<LgxProperty<int>>(new MemoryStream(logOn[logOn.Count - 1].Payload)).GetValue();
        }

        public void Announce(PluginType pluginType, PluginHost daw, PluginWrapperType wrapper = PluginWrapperType.HostAax)
        {
            // The instantiation time is now in ticks, and the wrapper defaults to HostAax unless a
            // test gives another.
            var config = new PluginConfigMessage
            {
                PluginType = pluginType,
                InstantiationTime = DateTime.UtcNow.Ticks,
                Daw = daw,
                PluginCodeVersion = 1,
                HostType = wrapper,
                PluginVersionNumber = "1.0.0",
            };
            // Sent as the client's capabilities; the tests expect the instance to be created and a
            // server configuration to arrive after it.
            m_link.Send(EMessageEventType.EMET_ClientCapabilities, 0, ToBytes(config));
        }

        public void RegisterFunction(string name, PluginAssignerFunctionType type)
        {
            // A function is registered by name and type only; its values follow later, keyed by a
            // hash of the name.
            m_link.Send(EMessageEventType.EMET_RegisterForPluginEventArg, 0,
                ToBytes(new PluginAssignerFunctionRequest { AssignerFunctionIdentifier = name, AssignerFunctionType = type }));
        }

        /// <summary>
        /// Registers the track parameters a plug-in reports to the layering (version 1 set: the
        /// DAW's track index and name, its GUI slot, session and identity), ends its functions and
        /// sends their values, as a plug-in on a DAW track does once it is loaded.
        /// </summary>
        public void ReportTrack(int trackIndex, string trackName)
        {
            // Five int parameters and the track name are registered first, and the empty-named
            // end-of-functions entry then closes the list. Any function a test registers before
            // calling this is closed in with them.
            string[] intParameters = { "HostTrackIndex", "GuiSlotIndex", "SessionDataId", "PluginIdent", "GroupSense" };
            foreach (string name in intParameters)
            {
                RegisterFunction(name, PluginAssignerFunctionType.PAFT_IntValue);
            }
            RegisterFunction("HostTrackName", PluginAssignerFunctionType.PAFT_Text);
            RegisterFunction(string.Empty, PluginAssignerFunctionType.PAFT_EndOfFunctions);

            // Values go out only after the list is closed: the track index as given, no GUI slot
            // (-1), and zero for session, identity and group sense.
            SendInt("HostTrackIndex", trackIndex);
            SendInt("GuiSlotIndex", -1);
            SendInt("SessionDataId", 0);
            SendInt("PluginIdent", 0);
            SendInt("GroupSense", 0);
            SendText("HostTrackName", trackName);
        }

        public void SendInt(string name, int value)
        {
            // The function is addressed on the wire by a hash of its name, and the same hash is
            // used for its prepare args and its value.
            long function = HashingJuce.GetJuceHash(name);
            // The prepare args go first, spanning the whole int range and shown as an int, so any
            // value sent next lies within travel.
            m_link.Send(EMessageEventType.EMET_PrepareArgsUpdate, function, ToBytes(new PluginIntPrepareEventArgs
            {
                PrepareEventArgs = new PluginPrepareEventArgs { InputValid = InputValidity.InputValid, OutputValid = OutputValidity.OutputValid, DisplayAs = DisplayAs.DisplayAsInt },
                TravelMin = int.MinValue,
                TravelMax = int.MaxValue,
            }));
            // The value travels in the plug-in bridge type, configured from an ordinary int value.
            var bridge = new PluginIntValueEventArgs();
            bridge.ConfigureFromAssignerArgs(new IntValueEventArgs(value));
            m_link.Send(EMessageEventType.EMET_ValueArgsUpdate, function, ToBytes(bridge));
        }

        public void SendText(string name, string value)
        {
            long function = HashingJuce.GetJuceHash(name);
            // Text needs no travel, so plain prepare args, shown as a string, precede the value.
            m_link.Send(EMessageEventType.EMET_PrepareArgsUpdate, function, ToBytes(
                new PluginPrepareEventArgs { InputValid = InputValidity.InputValid, OutputValid = OutputValidity.OutputValid, DisplayAs = DisplayAs.DisplayAsString }));
            var bridge = new PluginTextValueEventArgs();
            bridge.ConfigureFromAssignerArgs(new TextValueEventArgs(value));
            m_link.Send(EMessageEventType.EMET_ValueArgsUpdate, function, ToBytes(bridge));
        }

        public void Invoke(string path)
        {
            // The path names a view model action; it is sent as a string property with function id
            // 0.
            m_link.Send(EMessageEventType.EMET_CallInvokeFor, 0, new LgxProperty<string>(path).SerializeThis());
        }

        public void Disconnect()
        {
            // The core reports this reason back as ClientSaysProgramClosing when the instance is
            // removed.
            m_link.Send(EMessageEventType.EMET_Disconnect, 0, new LgxProperty<int>((int)EClientDisconnectReason.ECDR_ProgramClosing).SerializeThis());
        }

        /// <summary>
        /// The next configuration the core sends; the core's heartbeats in between are skipped.
        /// </summary>
        public ServerConfigMessage NextServerConfig()
        {
            while (true)
            {
                // Every other message type, heartbeats among them, is read and dropped; the loop
                // returns only on a configuration.
                var (type, _, payload) = m_link.Receive();
                if (type == EMessageEventType.EMET_ServerConfigMessage)
                {
                    return Serializer.Deserialize<ServerConfigMessage>(new MemoryStream(payload));
                }
            }
        }

        /// <summary>
        /// The port the core receives this plug-in's meters on, from the configuration it sends
        /// once its receiver is open.
        /// </summary>
        public int NextMeterPort()
        {
            while (true)
            {
                var config = NextServerConfig();
                // Configurations with port 0 are skipped until one names the open receiver.
                if (config.UDPDataPortToCore != 0)
                {
                    return config.UDPDataPortToCore;
                }
            }
        }

        public void SendMeters(int corePort, PluginMeterDataMessage meters)
        {
            // Opens a sender for each call, aimed at the core's meter port on loopback. The packet
            // header carries the log-on id, and the sender is disposed once its single packet is
            // out.
            using (var sender = new UdpSender(new IPEndPoint(IPAddress.Loopback, corePort), "TestPluginMeters", CommsUtils.CreateMessagePacketHeader(m_authenticationId)))
            {
                sender.SendUdpMessage(EMessageEventType.EMET_DataStream, 0, ToBytes(meters));
            }
        }

        private static byte[] ToBytes<T>(T message)
        {
            using (var ms = new MemoryStream())
            {
                // Encodes the message with protobuf into a fresh array.
                Serializer.Serialize(ms, message);
                return ms.ToArray();
            }
        }

        public void Dispose()
        {
            m_link.Dispose();
        }
    }

    public class PluginTests
    {
        /// <summary>
        /// The plug-in manager's discovery, started as the program starts it, with the port its
        /// announcement names.
        /// </summary>
        private sealed class Discovery : IDisposable
        {
            public Discovery()
            {
                // Builds the shared plug-in mixer before discovery starts, whichever test comes
                // first.
                PluginMixer.Build();
                // The listener is bound to the discovery port before discovery starts, so the
                // first announcement cannot go out before anyone listens. The five-second timeout
                // makes Receive throw instead of hanging if nothing comes.
                using (var listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, NetworkPortNumbers.UdpControlRoomInternalPluginDiscoveryPort)))
                {
                    listener.Client.ReceiveTimeout = 5000;
                    PluginManager.Instance.StartPluginDiscovery();
                    IPEndPoint from = null;
                    // Only the first packet is read, and it must be a discovery announcement; its
                    // payload names the port that plug-ins connect to.
                    var (type, _, payload) = TestLinkClient.ParsePacket(listener.Receive(ref from));
                    Assert.Equal(EMessageEventType.EMET_Discovery, type);
                    Port = Serializer.Deserialize<LgxPropertyConnectionAnnouncementData>(new MemoryStream(payload)).Port;
                }
            }

            public int Port { get; }

            public void Dispose()
            {
                // Stops discovery so the next test starts it afresh.
                PluginManager.Instance.StopPluginDiscovery();
            }
        }

        [Fact]
        public void APluginAnnouncingItselfIsAddedToItsDawHost_AndRemovedWhenItDisconnects()
        {
            // Static events of the manager feed these queues. The handlers are kept in locals so
            // the finally block can remove exactly them.
            var created = new BlockingCollection<LogitonixAssignerArgs.PluginInstanceValueEventArgs>();
            var disconnecting = new BlockingCollection<PluginDisconnectingEventArgs>();
            EventHandler<LogitonixAssignerArgs.PluginInstanceValueEventArgs> onCreated = (sender, e) => created.Add(e);
            EventHandler<PluginDisconnectingEventArgs> onDisconnecting = (sender, e) => disconnecting.Add(e);
            PluginManager.PluginInstanceCreated += onCreated;
            PluginManager.PluginInstanceDisconnecting += onDisconnecting;
            try
            {
                using (var discovery = new Discovery())
                using (var plugin = new TestPlugin(discovery.Port))
                {
                    // Watched before the announce so the change of active hosts is not missed; the
                    // list holds the numbers of the DAW hosts that have plug-ins.
                    var hosts = PluginMixer.Watch(new FunctionId("ActivePluginDawHostRegulars", AssignerRegularity.PerConsole), out _);

                    plugin.Announce(PluginType.EPT_NativeChannelStrip, PluginHost.ProTools);

                    // A native channel strip plug-in becomes an instance of the native channel
                    // strip regularity on the DAW host it announced.
                    Assert.True(created.TryTake(out var instance, TimeSpan.FromSeconds(5)), "No plug-in instance was created");
                    Assert.Equal(AssignerRegularity.PerNativeChannelStripPlugin, instance.Regularity);
                    Assert.Equal(PluginHost.ProTools, instance.Host);
                    var config = plugin.NextServerConfig();
                    // The configuration gives the plug-in its view model scope, "PluginControls."
                    // followed by the regularity name, and the regular the instance was given.
                    Assert.Equal($"PluginControls.{instance.Regularity}", config.LgxVmRootScopeName);
                    Assert.Equal(instance.Regular, config.Regular);
                    // With one plug-in connected, host 1 is the only active host.
                    PluginMixer.WaitFor<IntListValueEventArgs>(hosts, e => e.IntListValue.SequenceEqual(new[] { 1 }));

                    plugin.Disconnect();

                    // The removal must name the same instance, and the host list empties once its
                    // only plug-in is gone.
                    Assert.True(disconnecting.TryTake(out var gone, TimeSpan.FromSeconds(5)), "The plug-in instance was not removed");
                    Assert.Equal(instance.RegularAndRegularity, gone.RegularAndRegularity);
                    Assert.Equal(ConnectionCloseReason.ClientSaysProgramClosing, gone.ConnectionCloseReason);
                    PluginMixer.WaitFor<IntListValueEventArgs>(hosts, e => e.IntListValue.Count == 0);
                }
            }
            finally
            {
                PluginManager.PluginInstanceCreated -= onCreated;
                PluginManager.PluginInstanceDisconnecting -= onDisconnecting;
            }
        }

        [Fact]
        public void APluginsMetersSentOverUdpLandInItsMeterSlot()
        {
            var created = new BlockingCollection<LogitonixAssignerArgs.PluginInstanceValueEventArgs>();
            EventHandler<LogitonixAssignerArgs.PluginInstanceValueEventArgs> onCreated = (sender, e) => created.Add(e);
            PluginManager.PluginInstanceCreated += onCreated;
            try
            {
                using (var discovery = new Discovery())
                using (var plugin = new TestPlugin(discovery.Port))
                {
                    plugin.Announce(PluginType.EPT_NativeChannelStrip, PluginHost.ProTools);
                    Assert.True(created.TryTake(out var instance, TimeSpan.FromSeconds(5)), "No plug-in instance was created");
                    // Waits for the configuration that names the open meter port.
                    int meterPort = plugin.NextMeterPort();
                    // The slot the instance publishes for its meters, as a display reads it.
                    var slotShown = PluginMixer.Watch(new FunctionId("MeterDataSlot", instance.Regularity, instance.Regular), out _);
                    int slot = PluginMixer.WaitFor<IntValueEventArgs>(slotShown, e => true).IntValue;
                    // The slot is the instance's regular counted from the lowest regular of its
                    // regularity, so a regular two above that minimum uses slot 2.
                    Assert.Equal(instance.Regular - AssignerRegularityHelper.Min(instance.Regularity), slot);

                    // Channel 0 sends level -18 and peak -6, while channel 1 sends level -9, peak
                    // -3 and an overload; only the output meter type is sent.
                    int output = (int)ChannelStripMeterType.ChannelStripMeterType_Output;
                    plugin.SendMeters(meterPort, new PluginMeterDataMessage
                    {
                        PluginType = PluginType.EPT_NativeChannelStrip,
                        DataType = output,
                        CurrentMeterValues = new[] { -18f, -9f },
                        PeakValues = new[] { -6f, -3f },
                        OverloadValues = new[] { false, true },
                        OverloadInfHoldValues = new[] { false, true },
                    });

                    var meters = PluginDataManager.Instance;
                    DateTime until = DateTime.UtcNow.AddSeconds(5);
                    // The UDP packet is handled on another thread, so the test polls every 10 ms
                    // for up to five seconds until channel 1's level reads -9, and only then
                    // checks everything.
                    while (meters.ReadProcessedMeterValue(PluginType.EPT_NativeChannelStrip, output, slot, 1) != -9 && DateTime.UtcNow < until)
                    {
                        System.Threading.Thread.Sleep(10);
                    }
                    // The processed level equals the level sent here, the peak is the peak sent,
                    // and each channel's overload follows its own flag.
                    Assert.Equal(-18, meters.ReadProcessedMeterValue(PluginType.EPT_NativeChannelStrip, output, slot, 0));
                    Assert.Equal(-9, meters.ReadProcessedMeterValue(PluginType.EPT_NativeChannelStrip, output, slot, 1));
                    Assert.Equal(-3, meters.ReadPeakMeterValue(PluginType.EPT_NativeChannelStrip, output, slot, 1));
                    Assert.False(meters.ReadOverloadValue(PluginType.EPT_NativeChannelStrip, output, slot, 0));
                    Assert.True(meters.ReadOverloadValue(PluginType.EPT_NativeChannelStrip, output, slot, 1));
                    // Another meter type of the same slot is untouched.
                    Assert.Equal(float.NegativeInfinity, meters.ReadProcessedMeterValue(PluginType.EPT_NativeChannelStrip, (int)ChannelStripMeterType.ChannelStripMeterType_Input, slot, 1));
                }
            }
            finally
            {
                PluginManager.PluginInstanceCreated -= onCreated;
            }
        }

        [Fact]
        public void PluginsFromTwoDawsTakeTwoHosts_AndOnlyAnActiveHostCanBeSelected()
        {
            // Two plug-ins on two different DAW hosts share one discovery.
            using (var discovery = new Discovery())
            using (var proTools = new TestPlugin(discovery.Port))
            using (var logic = new TestPlugin(discovery.Port))
            {
                var hosts = PluginMixer.Watch(new FunctionId("ActivePluginDawHostRegulars", AssignerRegularity.PerConsole), out _);
                var selected = PluginMixer.Watch(new FunctionId("CurrentSelectedDawHostNumber", AssignerRegularity.PerConsole), out _);

                proTools.Announce(PluginType.EPT_NativeChannelStrip, PluginHost.ProTools);
                // Hosts are numbered in the order their first plug-in announces: 1, then 2.
                PluginMixer.WaitFor<IntListValueEventArgs>(hosts, e => e.IntListValue.SequenceEqual(new[] { 1 }));
                logic.Announce(PluginType.EPT_NativeChannelStrip, PluginHost.LogicPro, PluginWrapperType.HostAu);
                PluginMixer.WaitFor<IntListValueEventArgs>(hosts, e => e.IntListValue.SequenceEqual(new[] { 1, 2 }));
                // The first host to become active is the selected one.
                PluginMixer.WaitFor<IntValueEventArgs>(selected, e => e.IntValue == 1);

                // Host select keys are per controlled DAW, with regular n for host n; the out
                // control is the key a surface presses.
                PluginMixer.Watch(new FunctionId("PluginDawHostSelect", AssignerRegularity.PerControlledDaw, 3), out var host3Key);
                host3Key.Send(SwitchValueEventArgs.Press);
                PluginMixer.Watch(new FunctionId("PluginDawHostSelect", AssignerRegularity.PerControlledDaw, 2), out var host2Key);
                host2Key.Send(SwitchValueEventArgs.Press);

                // Host 3 has no plug-ins, so its key selected nothing: the next selection is host 2's.
                Assert.Equal(2, PluginMixer.WaitFor<IntValueEventArgs>(selected, e => e.IntValue != 1).IntValue);

                logic.Disconnect();
                proTools.Disconnect();
                PluginMixer.WaitFor<IntListValueEventArgs>(hosts, e => e.IntListValue.Count == 0);
                // With no host left the selection goes back to the first host.
                PluginMixer.WaitFor<IntValueEventArgs>(selected, e => e.IntValue == 1);
            }
        }

        [Fact]
        public void TheSelectedPluginFollowsThePluginWhoseSelectButtonIsPressed()
        {
            using (var discovery = new Discovery())
            using (var first = new TestPlugin(discovery.Port))
            using (var second = new TestPlugin(discovery.Port))
            {
                // Watches the selected plug-in and the list of connected channel strip plug-ins,
                // both for DAW host 1.
                var selected = PluginMixer.Watch(new FunctionId("SelectedPlugin.ChannelStrip", AssignerRegularity.PerControlledDaw, 1), out _);
                var listed = PluginMixer.Watch(new FunctionId("ConnectedPluginManager.ChannelStrip", AssignerRegularity.PerControlledDaw, 1), out _);

                first.Announce(PluginType.EPT_NativeChannelStrip, PluginHost.Cubase, PluginWrapperType.HostVst3);
                // Read straight after the announce, this configuration gives the plug-in's regular
                // and its view model scope.
                var firstConfig = first.NextServerConfig();
                first.ReportTrack(3, "Drums");
                // The first plug-in listed on the host takes the selection.
                PluginMixer.WaitFor<RegularityRegularValueEventArgs>(selected, e => e.Regular == firstConfig.Regular);
                var firstSelectLed = PluginMixer.Watch(new FunctionId("IsSelectedByPlugin", AssignerRegularity.PerNativeChannelStripPlugin, firstConfig.Regular), out _);
                // The selected plug-in's own LED shows that it is selected.
                PluginMixer.WaitFor<LedValueEventArgs>(firstSelectLed, e => e.LedStatus == LedStatus.On);

                second.Announce(PluginType.EPT_NativeChannelStrip, PluginHost.Cubase, PluginWrapperType.HostVst3);
                var secondConfig = second.NextServerConfig();
                second.ReportTrack(5, "Bass");
                // Both plug-ins are listed on the host before the second one is selected.
                PluginMixer.WaitFor<LogitonixAssignerArgs.PluginInformationListValueEventArgs>(listed, e => e.PluginInfoList.Count == 2);

                // The second plug-in's select button, pressed in its window: its view model's
                // action, invoked over its link under the scope the core gave it.
                second.Invoke($"{secondConfig.LgxVmRootScopeName}.Selects.IsSelected[{secondConfig.Regular}].SendPressRelease");

                var now = PluginMixer.WaitFor<RegularityRegularValueEventArgs>(selected, e => e.Regular != firstConfig.Regular);
                // The selection now holds the second plug-in's regularity and regular.
                Assert.Equal(new RegularAndRegularity(AssignerRegularity.PerNativeChannelStripPlugin, secondConfig.Regular), now.RegularAndRegularity);
                // Only one plug-in is selected at a time.
                PluginMixer.WaitFor<LedValueEventArgs>(firstSelectLed, e => e.LedStatus == LedStatus.Off);
            }
        }

        [Fact]
        public void WithPanAndFaderLevelsSetToPluginsAChannelStripShowsItsPluginsPan()
        {
            // The test waits on this event before watching any function of the instance.
            var created = new BlockingCollection<RegularityRegularValueEventArgs>();
            EventHandler<RegularityRegularValueEventArgs> onCreated = (sender, e) => created.Add(e);
            PluginManager.PluginInstanceFunctionsCreated += onCreated;
            try
            {
                using (var discovery = new Discovery())
                using (var plugin = new TestPlugin(discovery.Port))
                {
                    // Pan is registered before ReportTrack, so the end-of-functions entry it sends
                    // closes the list with Pan in it; the value 42 is sent afterwards.
                    plugin.Announce(PluginType.EPT_4k_E, PluginHost.ProTools);
                    plugin.RegisterFunction("Pan", PluginAssignerFunctionType.PAFT_IntValue);
                    plugin.ReportTrack(2, "Vox");
                    plugin.SendInt("Pan", 42);
                    Assert.True(created.TryTake(out var instance, TimeSpan.FromSeconds(5)), "The plug-in's functions were not created");

                    // This channel strip function shows either the DAW's pan or the plug-in's,
                    // chosen by the console-wide switch that PluginMixer builds.
                    var pan = PluginMixer.Watch(new FunctionId("DawPanOrPluginPan", instance.Regularity, instance.Regular), out _);
                    PluginMixer.Watch(new FunctionId("PanAndFaderLevelSetToPlugins", AssignerRegularity.PerConsole, 0, 0), out var toPlugins);
                    // A press flips the toggle to the plug-ins' levels.
                    toPlugins.Send(SwitchValueEventArgs.Press);
                    try
                    {
                        PluginMixer.WaitFor<IntValueEventArgs>(pan, e => e.IntValue == 42);
                    }
                    finally
                    {
                        // Pressed again whatever happened, so the process-wide switch is back
                        // where other tests expect it.
                        toPlugins.Send(SwitchValueEventArgs.Press);
                    }
                }
            }
            finally
            {
                PluginManager.PluginInstanceFunctionsCreated -= onCreated;
            }
        }

        [Fact]
        public void FunctionsOfOneNameAndRegularOnTwoPluginRegularitiesAreTwoFunctions()
        {
            // Every plug-in instance has a MeterDataSlot; bus compressor 1 and channel strip 1 both
            // hold one. A DAW host's SoloClear and channel strip 1's SoloClear are two functions too.
            Assert.NotEqual(new FunctionId("MeterDataSlot", AssignerRegularity.PerNativeBusCompPlugin, 1).HashU64,
                new FunctionId("MeterDataSlot", AssignerRegularity.PerNativeChannelStripPlugin, 1).HashU64);
            // The regularity is part of an id's hash, so one name and regular under two
            // regularities give two functions.
            Assert.NotEqual(new FunctionId("SoloClear", AssignerRegularity.PerControlledDaw, 1).HashU64,
                new FunctionId("SoloClear", AssignerRegularity.PerNativeChannelStripPlugin, 1).HashU64);
            // Control ids keep the regularity in their hash in the same way.
            Assert.NotEqual(new ControlId("Automatic", AssignerRegularity.PerAutomatic, 1).HashU64,
                new ControlId("Automatic", AssignerRegularity.PerConsole, 1).HashU64);
        }
    }
}
