/*
 * Exercises parts of the program in-process: a mock virtual MIDI port passing notes in and control
 * changes out for a recording protocol, the port manager building its ports with a supplied
 * creator, the mode inhibitor refusing a mode, and the GUI starter reporting a dropped link. The
 * class joins the "Program" collection, whose definition disables parallel runs, so it never runs
 * alongside the started-program tests that bind the same discovery port.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using PRIRORA.CmdInterp;
using PRIRORA.ControlRoomCore.GuiManager;
using PRIRORA.DrameTia;
using PRIRORA.LgxProperties;
using PRIRORA.MidiUtilsLib;
using PRIRORA.NetworkTypes.Constants;
using PRIRORA.VirtualMidi;
using ProtoBuf;
using Xunit;

namespace ControlRoomCore.Tests
{
    /// <summary>
    /// A protocol on a port: keeps the notes the port decodes for it.
    /// </summary>
    internal sealed class RecordingMidiInterface : IMidiInterface
    {
        /// <summary>
        /// Filled in by the port when it is configured with this protocol, and set back to null by
        /// a reset, as the first test checks.
        /// </summary>
        public MidiHandler MidiHandler { get; set; }

        /// <summary>
        /// Take blocks until a note is added, so the test waits for the port's decoding rather than
        /// racing it.
        /// </summary>
        public BlockingCollection<(int Channel, int Note, int Velocity)> NotesOn { get; } = new BlockingCollection<(int, int, int)>();

        /// <summary>
        /// Only note-on messages are recorded; every other kind is ignored.
        /// </summary>
        public void ReceiveNoteOn(int channel, int note, int velocity) => NotesOn.Add((channel, note, velocity));
        public void ReceiveNoteOff(int channel, int note, int velocity) { }
        public void ReceiveAfterTouch(int channel, int note, int pressure) { }
        public void ReceiveController(int channel, int controller, int value) { }
        public void ReceivePitchWheel(int channel, int controller, int value) { }
        public void ReceiveChannelPressure(int channel, int value) { }
        public void ReceiveQuarterFrame(byte[] data) { }
        public void ReceiveRealtimeSystemExclusive(byte[] data) { }
        public void ReceiveDawSystemExclusive(byte[] data) { }
    }

    [Collection("Program")]
    public class ProgramPartsTests
    {
        [Fact]
        public void AVirtualMidiPortCarriesTheDawsMidiToAndFromTheProtocolConfiguredOnIt()
        {
            var port = new MockVirtualMidiPort("ProgramPartsTests 1", 1, new VirtualMidiPortModeInhibitor(), MidiPortMode.PollOnly);
            var sent = new BlockingCollection<byte[]>();
            port.Sent += (sender, data) => sent.Add(data);
            var protocol = new RecordingMidiInterface();

            Assert.True(port.TryConfigurePort(MidiPortMode.PollOnly, protocol));
            // Standard MIDI note-on on channel 0 (status 0x90), note 0x3C, velocity 0x7F, so the
            // recorded tuple must be (0, 0x3C, 0x7F).
            port.Receive(new byte[] { 0x90, 0x3C, 0x7F });
            // A control change on channel 0, controller 7, value 100 should leave the port as
            // 0xB0, 7, 100, since status 0xB0 is control change and the low nibble is the channel.
            protocol.MidiHandler.SendMidiSequence(new MidiSequence(new ControlChangeMessage(0, 7, 100)));

            Assert.Equal((0, 0x3C, 0x7F), protocol.NotesOn.Take());
            Assert.Equal(new byte[] { 0xB0, 7, 100 }, sent.Take());

            // Reset, the port drops what arrives and the protocol no longer sends on it.
            Assert.True(port.TryResetPort(MidiPortMode.PollOnly));
            // Received after the reset, so nothing may reach NotesOn.
            port.Receive(new byte[] { 0x90, 0x3D, 0x7F });
            Assert.Null(protocol.MidiHandler);
            Assert.Empty(protocol.NotesOn);
        }

        [Fact]
        public void ThePortManagerMakesOnePortForEveryDawControlMidiPortWithTheCreatorSet()
        {
            var manager = VirtualMidiPortManager.Instance;
            // The manager passes each port its own label and number, so the last port should be
            // labelled "ControlRoomCore 12".
            manager.SetVirtualMidiPortCreator((label, portNum, inhibitor) => new MockVirtualMidiPort(label, portNum, inhibitor, MidiPortMode.PollOnly));

            manager.CreateVirtualMidiPorts(new VirtualMidiPortModeInhibitor());

            // Port 12 is expected and port 13 is not, with the out value left null.
            Assert.True(manager.TryGetVirtualMidiPort(12, out IVirtualMidiPort last));
            Assert.Equal("ControlRoomCore 12", ((MockVirtualMidiPort)last).Label);
            Assert.False(manager.TryGetVirtualMidiPort(13, out IVirtualMidiPort none));
            Assert.Null(none);
        }

        [Fact]
        public void TheModeInhibitorRefusesAModeThePortsDoNotHave()
        {
            bool changed = false;

            // The callback must not run when the inhibitor refuses the mode.
            Assert.False(new VirtualMidiPortModeInhibitor().TryChangeMode(1, (MidiPortMode)7, () => changed = true));
            Assert.False(changed);
        }

        [Fact]
        public void AGuiThatDropsItsLinkRaisesLocalGuiConnectionLost()
        {
            var lost = new BlockingCollection<object>();
            EventHandler onLost = (sender, e) => lost.Add(sender);
            GuiCommsStarter.LocalGuiConnectionLost += onLost;
            try
            {
                // Binding the discovery port before starting means the first announcement is
                // caught; the 5000 ms timeout makes a missing one fail instead of hanging.
                using (var discovery = new UdpClient(new IPEndPoint(IPAddress.Loopback, NetworkPortNumbers.UdpControlRoomInternalDiscoveryBroadcastPort)))
                {
                    discovery.Client.ReceiveTimeout = 5000;
                    GuiCommsStarter.StartAcceptingConnections();
                    IPEndPoint from = null;
                    var (_, _, payload) = TestLinkClient.ParsePacket(discovery.Receive(ref from));
                    // The announcement payload is a protobuf message carrying the TCP port the GUI
                    // should connect to.
                    int port = Serializer.Deserialize<LgxPropertyConnectionAnnouncementData>(new MemoryStream(payload)).Port;

                    using (var gui = new TestLinkClient(port))
                    {
                        gui.LogOn();
                        // The manager lists a connection under the lock it joins its close handler
                        // under; a link dropped before that would go unreported.
                        Assert.True(SpinWait.SpinUntil(() => AppDiagnosticsTests.CaptureConsole(() =>
                        {
                            // "/" returns to the top command level so the Connections command
                            // resolves, and the last one leaves the interpreter at that level for
                            // later tests.
                            Interp.Instance.Execute("/");
                            Interp.Instance.Execute("Connections GuiConnections");
                            Interp.Instance.Execute("/");
                        }).Contains("The following connections exist for Gui"), 5000));
                        // No loss may be reported while the link is still open.
                        Assert.Empty(lost);
                    }

                    // Disposing the client drops the link; the report may arrive on another
                    // thread, so it is awaited for up to five seconds.
                    Assert.True(lost.TryTake(out _, TimeSpan.FromSeconds(5)), "No lost connection was reported");
                }
            }
            finally
            {
                // The event is static, so the handler is removed and connecting stopped, letting
                // later tests start with no leftover handler and a free port.
                GuiCommsStarter.LocalGuiConnectionLost -= onLost;
                GuiCommsStarter.StopConnecting();
            }
        }
    }
}
