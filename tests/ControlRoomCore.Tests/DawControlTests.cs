/*
 * Tests the HUI and MCU protocol handlers without a MIDI driver. Each test builds a Connection,
 * which joins the interface's protocol handler to a recording port through a MidiHandler and gives
 * it a callback action handler. The test then either feeds raw bytes and checks the decoded
 * messages that registered callbacks collect, or sends messages toward the DAW and checks the
 * bytes kept on the port. Listen must run before bytes are fed, because only registered message
 * and channel pairs are recorded. A few tests go further, into the MCU handshake, the fader law
 * and MIDI 2.0 packing of system exclusive data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DawControl;
using PRIRORA.MidiUtilsLib;
using PRIRORA.NetworkTypes;
using Xunit;

namespace ControlRoomCore.Tests
{
    /// <summary>
    /// The HUI and MCU protocol handlers as HuiInterface and McuInterface build them with their
    /// connection managers, on a MIDI port: bytes as a DAW sends them go in through the port's
    /// MidiHandler, decoded messages come out through a CallbackDawActionHandler, and what the
    /// handler sends back is read off the port.
    /// </summary>
    public class DawControlTests
    {
        /// <summary>
        /// Every fake in this file reports port 1, so the port the handler is built with and the
        /// port the ports manager returns always agree.
        /// </summary>
        private const int PortNum = 1;

        /// <summary>
        /// Stands in for the virtual MIDI port: keeps what is sent on it.
        /// </summary>
        private class RecordingPort : IMidiPort
        {
            public int Index => PortNum;
            /// <summary>
            /// Each Send is kept as its own array. Tests can check message boundaries through Sent,
            /// or the joined bytes through AllSent.
            /// </summary>
            public List<byte[]> Sent { get; } = new List<byte[]>();
            public void Send(byte[] data) => Sent.Add(data);
            public byte[] AllSent => Sent.SelectMany(b => b).ToArray();
        }

        /// <summary>
        /// One DAW with one port.
        /// </summary>
        private class SinglePortDaw : IManagesDawPorts
        {
            public CallbackDawActionHandler Handler { get; set; }
            /// <summary>
            /// Whatever port is asked about, the only port on its DAW is port 1.
            /// </summary>
            public IReadOnlyList<int> GetAllPortsOnSameDawAsPort(int portNum) => new[] { PortNum };
            /// <summary>
            /// Returns the same handler for every port number; it stays null until the Connection
            /// constructor sets Handler.
            /// </summary>
            public CallbackDawActionHandler GetCallbackDawActionHandler(int portNum) => Handler;
        }

        private class Connection : IDisposable
        {
            private readonly IDisposable m_interface;

            public Connection(IDawControlInterface dawInterface)
            {
                // The cast throws InvalidCastException unless the interface object is IDisposable;
                // Dispose relies on this.
                m_interface = (IDisposable)dawInterface;
                Protocol = dawInterface.DawProtocolHandler;
                Port = new RecordingPort();
                Midi = new MidiHandler(Port, Protocol);
                var ports = new SinglePortDaw();
                // The ports manager and the handler refer to each other, so the handler is built
                // from the manager first and then stored on it.
                ports.Handler = new CallbackDawActionHandler(ports, PortNum);
                // Listen reads the handler back from this property, so it must be set before any
                // Listen call.
                Protocol.DawActionHandler = ports.Handler;
            }

            public DawProtocolHandler Protocol { get; }
            public RecordingPort Port { get; }
            public MidiHandler Midi { get; }
            /// <summary>
            /// Entries are filled in the order the handler reports messages. The channel recorded
            /// is the one passed to the callback, not the one registered.
            /// </summary>
            public List<(DawControlMessage Msg, int Chan, DawControlValue Value)> Received { get; } = new List<(DawControlMessage, int, DawControlValue)>();

            public void Listen(DawControlMessage msg, params int[] channels)
            {
                foreach (int chan in channels)
                {
                    int c = chan;
                    // A message and channel pair with no callback leaves no entry, which is how
                    // tests show that a message was ignored.
                    Protocol.DawActionHandler.RegisterCallback(msg, c, (PortChanValueCallback)((port, portChan, value) => Received.Add((msg, portChan, value))), null);
                }
            }

            public void FromDaw(params byte[] bytes) => Midi.ReceiveBytes(bytes);

            public void Dispose() => m_interface.Dispose();
        }

        /// <summary>
        /// Defaults to Logic Pro, whose note numbers and fader law the byte values in these tests
        /// follow.
        /// </summary>
        private static Connection Mcu(DawType dawType = DawType.LogicPro) => new Connection(new McuInterface(true, dawType, false));

        private static Connection Hui() => new Connection(new HuiInterface(true, false));

        /// <summary>
        /// Wraps a body in the system exclusive start byte 0xF0 and end byte 0xF7.
        /// </summary>
        private static byte[] SysEx(params byte[] body) => new byte[] { 0xF0 }.Concat(body).Concat(new byte[] { 0xF7 }).ToArray();

        [Fact]
        public void Mcu_PitchBendFromDaw_IsThatStripsFaderInDb()
        {
            using (Connection mcu = Mcu())
            {
                mcu.Listen(DawControlMessage.Fader, Enumerable.Range(0, 8).ToArray());

                // Logic's fader law puts 0 dB at position 777: MSB 97, LSB 1 << 4.
                mcu.FromDaw(0xE3, 0x10, 97);

                // Status 0xE3 is pitch bend on MIDI channel 3. The position is 97 << 3 = 776 plus
                // 0x10 >> 4 = 1, giving 777, which is 0 dB.
                var (msg, chan, value) = Assert.Single(mcu.Received);
                Assert.Equal(DawControlMessage.Fader, msg);
                Assert.Equal(3, chan);
                Assert.Equal(0.0, Assert.IsType<DoubleDawControlValue>(value).Value, 6);
            }
        }

        [Fact]
        public void Hui_SwitchPress_IsSentAsZoneThenPort()
        {
            using (Connection hui = Hui())
            {
                hui.Protocol.SendMessageToDaw(0, DawControlMessage.TcPlay, SwitchDawControlValue.Press);
                // Transport zone 0x0E, Play port 4 with 0x40 for pressed.
                Assert.Equal(new byte[] { 0xB0, 0x0F, 0x0E, 0xB0, 0x2F, 0x44 }, hui.Port.AllSent);

                // Clearing Sent leaves only the release bytes for the second assertion.
                hui.Port.Sent.Clear();
                hui.Protocol.SendMessageToDaw(2, DawControlMessage.Solo, SwitchDawControlValue.Release);
                // A strip key takes the strip's zone; a release leaves 0x40 clear.
                Assert.Equal(new byte[] { 0xB0, 0x0F, 0x02, 0xB0, 0x2F, 0x03 }, hui.Port.AllSent);
            }
        }

        [Fact]
        public void Mcu_ScribbleSysEx_IsTheStripsLabel()
        {
            using (Connection mcu = Mcu())
            {
                // Both the name and the scribble message are listened to on all eight strips, so
                // the single entry also shows that the other kind was not produced.
                mcu.Listen(DawControlMessage.ChName, Enumerable.Range(0, 8).ToArray());
                mcu.Listen(DawControlMessage.ChScrib, Enumerable.Range(0, 8).ToArray());

                // Mackie header, MCU model 0x14, LCD message 0x12, offset 7: strip 1 of the top line.
                mcu.FromDaw(SysEx(new byte[] { 0x00, 0x00, 0x66, 0x14, 0x12, 7 }.Concat("Kick 1 ".Select(c => (byte)c)).ToArray()));

                // Offsets step seven characters per strip: offset 7 is 7 / 7 = strip 1 of the top
                // line, and offset 56 = 8 × 7 starts the bottom line at strip 0.
                var (msg, chan, value) = Assert.Single(mcu.Received);
                Assert.Equal(DawControlMessage.ChName, msg);
                Assert.Equal(1, chan);
                // The trailing space is kept in the label.
                Assert.Equal("Kick 1 ", Assert.IsType<StringDawControlValue>(value).Value);

                // Offset 56 starts the bottom line.
                mcu.Received.Clear();
                mcu.FromDaw(SysEx(new byte[] { 0x00, 0x00, 0x66, 0x14, 0x12, 56 }.Concat("  <C>  ".Select(c => (byte)c)).ToArray()));
                (msg, chan, value) = Assert.Single(mcu.Received);
                Assert.Equal(DawControlMessage.ChScrib, msg);
                Assert.Equal(0, chan);
                Assert.Equal("  <C>  ", ((StringDawControlValue)value).Value);
            }
        }

        [Fact]
        public void Mcu_PitchBendOutsideTheBank_IsIgnored()
        {
            using (Connection mcu = Mcu())
            {
                mcu.Listen(DawControlMessage.Fader, Enumerable.Range(0, 8).ToArray());
                // The master fader is listened to separately on channel 0, so its report cannot be
                // mistaken for strip 0's fader.
                mcu.Listen(DawControlMessage.MasterFader, 0);

                // Pitch bend on MIDI channel 9 maps to no strip and not to the master, so nothing
                // is reported.
                mcu.FromDaw(0xE9, 0x10, 97);
                Assert.Empty(mcu.Received);

                // Channel 8 is the master fader, reported on index 0.
                mcu.FromDaw(0xE8, 0x10, 97);
                var (msg, chan, _) = Assert.Single(mcu.Received);
                Assert.Equal(DawControlMessage.MasterFader, msg);
                Assert.Equal(0, chan);
            }
        }

        [Fact]
        public void Hui_ControllerOutsideTheBank_IsIgnored()
        {
            using (Connection hui = Hui())
            {
                hui.Listen(DawControlMessage.Fader, Enumerable.Range(0, 8).ToArray());

                // Fader MSB and LSB of strip 2, in running status.
                hui.FromDaw(0xB0, 0x02, 0x40, 0x22, 0x00);
                var (msg, chan, value) = Assert.Single(hui.Received);
                Assert.Equal(DawControlMessage.Fader, msg);
                Assert.Equal(2, chan);
                // The expected dB comes from HUI's own fader law at 0x40 << 3 = 512; the LSB 0x00
                // adds nothing.
                Assert.Equal(new DawFaderGainLaw(DawType.Hui).DawFaderPosToDb(0x40 << 3), ((DoubleDawControlValue)value).Value);

                // Controllers 0x08 and 0x28 would be a ninth strip.
                hui.Received.Clear();
                hui.FromDaw(0xB0, 0x08, 0x40, 0x28, 0x00);
                Assert.Empty(hui.Received);
            }
        }

        [Fact]
        public void Hui_LedFromDaw_IsTheKeysLedState()
        {
            using (Connection hui = Hui())
            {
                hui.Listen(DawControlMessage.TcPlay, 0);
                hui.Listen(DawControlMessage.Cut, 5);

                // Zone select 0x0C with zone 0x0E, then port message 0x2C with 0x44, which is port
                // 4 with the 0x40 on bit: Play's LED on.
                hui.FromDaw(0xB0, 0x0C, 0x0E, 0x2C, 0x44);
                // Zone 5, port 2, with the on bit clear, reaches Cut on strip 5 as LED off.
                hui.FromDaw(0xB0, 0x0C, 0x05, 0x2C, 0x02);

                Assert.Equal(2, hui.Received.Count);
                // The middle element is cast to DawControlValue so the tuple type matches the
                // recorded entries.
                Assert.Equal((DawControlMessage.TcPlay, 0, (DawControlValue)LedDawControlValue.LedOn), hui.Received[0]);
                Assert.Equal((DawControlMessage.Cut, 5, (DawControlValue)LedDawControlValue.LedOff), hui.Received[1]);
            }
        }

        [Fact]
        public void Hui_ChannelNameSysEx_IsTheStripsLabel()
        {
            using (Connection hui = Hui())
            {
                hui.Listen(DawControlMessage.ChName, Enumerable.Range(0, 8).ToArray());

                // The strip index 2 comes before the name bytes 'V', 'o', 'x' and 0x01.
                hui.FromDaw(SysEx(0x00, 0x00, 0x66, 0x05, 0x00, 0x10, 0x02, (byte)'V', (byte)'o', (byte)'x', 0x01));

                var (msg, chan, value) = Assert.Single(hui.Received);
                Assert.Equal(DawControlMessage.ChName, msg);
                Assert.Equal(2, chan);
                // A byte that is not printable is shown as '_'.
                Assert.Equal("Vox_", ((StringDawControlValue)value).Value);
            }
        }

        [Fact]
        public void Mcu_VPotRingFromDaw_IsRingAndLed()
        {
            using (Connection mcu = Mcu())
            {
                mcu.Listen(DawControlMessage.ChVPot, 3);
                mcu.Listen(DawControlMessage.ChVPotLed, 3);

                // Controller 0x33 reaches strip 3. Value 0x46 carries 6 in its low bits and the
                // 0x40 bit, so one message gives a ring report and an LED report.
                mcu.FromDaw(0xB0, 0x33, 0x46);

                Assert.Equal(2, mcu.Received.Count);
                Assert.Equal(6, ((IntDawControlValue)mcu.Received.Single(r => r.Msg == DawControlMessage.ChVPot).Value).Value);
                Assert.Same(LedDawControlValue.LedOn, mcu.Received.Single(r => r.Msg == DawControlMessage.ChVPotLed).Value);
            }
        }

        [Fact]
        public void Mcu_KeyAndFader_AreSentAsNoteOnAndPitchBend()
        {
            using (Connection mcu = Mcu())
            {
                // Logic's Play key is note 94; an alias of the 022 vocabulary is the same key.
                bool? tally = mcu.Protocol.SendMessageToDaw(0, DawControlMessage.EDawPlay, SwitchDawControlValue.Press);
                // The bool? result is the tally the handler reports for the press. The bytes are
                // note-on 0x90, note 94, velocity 0x7F.
                Assert.True(tally);
                Assert.Equal(new byte[] { 0x90, 94, 0x7F }, mcu.Port.AllSent);

                mcu.Port.Sent.Clear();
                // The out overload returns the tally as a value. 0 dB goes out on strip 3 as the
                // same pitch bend the DAW sends for 0 dB.
                mcu.Protocol.SendMessageToDaw(3, DawControlMessage.Fader, new DoubleDawControlValue(0.0), out DawControlValue tallyValue);
                Assert.Equal(new byte[] { 0xE3, 0x10, 97 }, mcu.Port.AllSent);
                Assert.Equal(0.0, ((DoubleDawControlValue)tallyValue).Value, 6);
            }
        }

        [Fact]
        public void Mcu_UnknownSysExHeader_IsIgnored()
        {
            using (Connection mcu = Mcu())
            {
                mcu.Listen(DawControlMessage.ChName, Enumerable.Range(0, 8).ToArray());

                // An extender's model id (0x15) on the master port, then another maker's id.
                mcu.FromDaw(SysEx(new byte[] { 0x00, 0x00, 0x66, 0x15, 0x12, 0 }.Concat("Kick 1 ".Select(c => (byte)c)).ToArray()));
                mcu.FromDaw(SysEx(new byte[] { 0x00, 0x00, 0x67, 0x14, 0x12, 0 }.Concat("Kick 1 ".Select(c => (byte)c)).ToArray()));

                Assert.Empty(mcu.Received);
            }
        }

        [Fact]
        public void Mcu_ConnectionReplySoonAfterTheQuery_Authenticates()
        {
            var mcuInterface = new McuInterface(true, DawType.LogicPro);
            using (Connection mcu = new Connection(mcuInterface))
            {
                // The manager is reached through the interface and cast to its MCU type, so the
                // test can start handshaking and read AuthenticatedOk.
                var manager = (McuConnectionManager)mcuInterface.DawControlProtocolConnectionManager;
                manager.StartConnectionHandshaking();
                // The query goes out asynchronously, so the test waits up to 5 s for it. Byte 5,
                // after F0 and the header 00 00 66 14, is the message id 0x01.
                Assert.True(System.Threading.SpinWait.SpinUntil(() => mcu.Port.Sent.Count > 0, 5000));
                Assert.Equal(0x01, mcu.Port.Sent[0][5]);

                // The DAW's connection reply, some milliseconds after the query.
                System.Threading.Thread.Sleep(20);
                mcu.FromDaw(SysEx(0x00, 0x00, 0x66, 0x14, 0x02, 1, 2, 3, 4, 5, 6, 7, 1, 2, 3, 4));

                // Authentication is also set asynchronously, hence this second wait.
                Assert.True(System.Threading.SpinWait.SpinUntil(() => manager.AuthenticatedOk, 5000));
            }
        }

        [Fact]
        public void Mcu_CodeLookupsBuild_ForEveryMcuDaw()
        {
            // Building a lookup walks every DawControlMessage; a name that only aliases another
            // must not count as a second message with the same note.
            foreach (DawType dawType in DawTypeEx.McuProtocolDawTypes)
            {
                using (Connection mcu = Mcu(dawType))
                {
                    // Stop is note 93 for every MCU DAW type. A new Connection for each type
                    // starts with an empty port, so the same bytes are asserted on each pass.
                    mcu.Protocol.SendMessageToDaw(0, DawControlMessage.TcStop, SwitchDawControlValue.Press);
                    Assert.Equal(new byte[] { 0x90, 93, 0x7F }, mcu.Port.AllSent);
                }
            }
        }

        [Fact]
        public void Hui_CompoundKey_SendsModifierAroundTheKeyWithAPause()
        {
            using (Connection hui = Hui())
            {
                DateTime start = DateTime.UtcNow;
                // The compound send blocks for its pause, so timing the call measures that pause.
                hui.Protocol.SendMessageToDaw(1, DawControlMessage.ToStart, SwitchDawControlValue.Press);
                TimeSpan elapsed = DateTime.UtcNow - start;

                // Ctrl down, 20 ms, RTZ down and up, Ctrl up: each key is a zone and a port message.
                Assert.Equal(new[]
                {
                    new byte[] { 0xB0, 0x0F, 0x08 }, new byte[] { 0xB0, 0x2F, 0x40 },
                    new byte[] { 0xB0, 0x0F, 0x0F }, new byte[] { 0xB0, 0x2F, 0x40 },
                    new byte[] { 0xB0, 0x0F, 0x0F }, new byte[] { 0xB0, 0x2F, 0x00 },
                    new byte[] { 0xB0, 0x0F, 0x08 }, new byte[] { 0xB0, 0x2F, 0x00 },
                }, hui.Port.Sent);
                // The bound is 19 ms, a millisecond under the pause.
                Assert.True(elapsed >= TimeSpan.FromMilliseconds(19), $"sent in {elapsed.TotalMilliseconds} ms");

                // Release sends nothing.
                hui.Port.Sent.Clear();
                hui.Protocol.SendMessageToDaw(1, DawControlMessage.ToStart, SwitchDawControlValue.Release);
                Assert.Empty(hui.Port.Sent);
            }
        }

        [Fact]
        public void MidiHandler_DecodesAcrossReads_WithRunningStatusAndRealTime()
        {
            using (Connection mcu = Mcu())
            {
                mcu.Listen(DawControlMessage.Fader, 0, 1);
                mcu.Listen(DawControlMessage.ChName, 0);

                // A pitch bend split over two reads with a clock byte inside, then running status.
                mcu.FromDaw(0xE0, 0x10);
                // 0xF8 is a MIDI real-time clock byte, which may appear inside another message.
                // The last two bytes reuse 0xE0 as running status for a second fader message on
                // channel 0.
                mcu.FromDaw(0xF8, 97, 0x10, 97);
                // A system exclusive split over reads.
                mcu.FromDaw(0xF0, 0x00, 0x00, 0x66);
                // Offset 0 is strip 0 of the top line. The name is reported only once 0xF7 arrives
                // in the next read.
                mcu.FromDaw(0x14, 0x12, 0, (byte)'A', (byte)'B');
                mcu.FromDaw((byte)'C', (byte)'D', (byte)'E', (byte)'F', (byte)'G', 0xF7);

                Assert.Equal(new[] { DawControlMessage.Fader, DawControlMessage.Fader, DawControlMessage.ChName }, mcu.Received.Select(r => r.Msg));
                Assert.Equal(new[] { 0, 0, 0 }, mcu.Received.Select(r => r.Chan));
                Assert.Equal("ABCDEFG", ((StringDawControlValue)mcu.Received[2].Value).Value);
            }
        }

        [Fact]
        public void McuSysEx_InMidi2_IsSplitIntoUmpPackets()
        {
            // The body is bytes 1 to 8 with LCD message id 0x12. In MIDI 1.0 the message is F0,
            // the Mackie header, model 0x14, the id, the body and F7.
            var message = new McuDawSysExMessage(Enumerable.Range(1, 8).Select(i => (byte)i).ToArray(), 0x12, true, DawType.LogicPro);
            Assert.Equal(new byte[] { 0xF0, 0x00, 0x00, 0x66, 0x14, 0x12, 1, 2, 3, 4, 5, 6, 7, 8, 0xF7 }, message.ToBinary());

            // MidiVersion is static and shared, so the finally block sets it back to Version1 even
            // if an assertion fails, keeping other tests on MIDI 1.0.
            MidiUtils.MidiVersion = MidiUtils.MidiProtocolVersion.Version2;
            // In the packet's second byte, the high nibble is the position (1 start, 3 end) and
            // the low nibble is the byte count. So 0x16 carries six bytes and 0x32 two, with the
            // unused bytes zero.
            try
            {
                // Type 3 group 0; Start with six bytes, then End with the last two.
                Assert.Equal(new byte[]
                {
                    0x30, 0x16, 1, 2, 3, 4, 5, 6,
                    0x30, 0x32, 7, 8, 0, 0, 0, 0,
                }, message.ToBinary());
            }
            finally
            {
                MidiUtils.MidiVersion = MidiUtils.MidiProtocolVersion.Version1;
            }
        }
    }
}
