using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.ControlRoomCore.Daw.HuiPluginEditor.Scribbles;
using PRIRORA.ControlRoomCore.Daw.Init;
using PRIRORA.ControlRoomCore.Tiles;
using PRIRORA.DawControl;
using PRIRORA.DawControlAssigner.DawAssignerFunctions;
using PRIRORA.EvratixDisplay;
using PRIRORA.MidiUtilsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.ValdaRio;
using PRIRORA.VirtualMidi;
using Xunit;

namespace ControlRoomCore.Tests
{
    /// <summary>
    /// The program's DAW control manager with its ports on recording MIDI ports in place of the
    /// virtual MIDI driver: each port the manager configures gets a MidiHandler over the protocol
    /// handler the manager built for it, bytes a DAW sends go in through that handler and what the
    /// protocol sends is kept.
    /// </summary>
    internal sealed class DawTestRig : ControlRoomDawControlManager
    {
        private static readonly object s_lock = new object();
        private static DawTestRig s_instance;

        private readonly Dictionary<int, MidiHandler> m_handlers = new Dictionary<int, MidiHandler>();
        private readonly Dictionary<int, List<byte[]>> m_sent = new Dictionary<int, List<byte[]>>();

        private class RecordingPort : IMidiPort
        {
            private readonly List<byte[]> m_sent;

            public RecordingPort(int index, List<byte[]> sent)
            {
                Index = index;
                m_sent = sent;
            }

            public int Index { get; }

            public void Send(byte[] data)
            {
                lock (m_sent)
                    m_sent.Add(data);
            }
        }

        public static DawTestRig Instance
        {
            get
            {
                lock (s_lock)
                {
                    if (s_instance == null)
                    {
                        // The port sizes among the constants need the platform the program sets at start.
                        if (PRIRORA.TalbeVik.ProcessUtil.SoftwarePlatform == PRIRORA.TalbeVik.SoftwarePlatform.Unset)
                            PRIRORA.TalbeVik.ProcessUtil.SetSoftwarePlatform(PRIRORA.TalbeVik.SoftwarePlatform.Linux);
                        _ = TestAssigner.Instance;
                        s_instance = new DawTestRig();
                        // DAW 1 (ports 1 and 2) and DAW 3 (port 9) speak MCU as Logic Pro; ports 5
                        // and 6 of DAW 2 speak HUI. Each has the centre section functions of its
                        // port where the tests need them.
                        foreach (int port in new[] { 1, 2, 9 })
                            s_instance.ConfigurePortForDawType(port, DawType.LogicPro, false);
                        foreach (int port in new[] { 5, 6 })
                        {
                            // The port's configured protocol, which the DAW port configuration
                            // (036) holds for each port and the centre section's navigation
                            // encoder follows.
                            new ReadonlyEnumAssignerFunction<DawType>("DawPortConfiguredProtocol", AssignerRegularity.PerDawControlMidiPort, port, 0, DawType.ProTools);
                            new CentreSectionDawFunctionBlock(port, false);
                            s_instance.ConfigurePortForDawType(port, DawType.ProTools, false);
                        }
                    }
                    return s_instance;
                }
            }
        }

        protected override bool TryResetPort(int portNum, MidiPortMode mode)
        {
            lock (m_handlers)
                m_handlers.Remove(portNum);
            return true;
        }

        protected override bool TryConfigurePort(int portNum, MidiPortMode newMode, IMidiInterface midiInterface)
        {
            lock (m_handlers)
            {
                m_sent[portNum] = new List<byte[]>();
                m_handlers[portNum] = new MidiHandler(new RecordingPort(portNum, m_sent[portNum]), midiInterface);
            }
            return true;
        }

        public void FromDaw(int port, params byte[] bytes)
        {
            MidiHandler handler;
            lock (m_handlers)
                handler = m_handlers[port];
            handler.ReceiveBytes(bytes);
        }

        public byte[] TakeSent(int port)
        {
            List<byte[]> sent = m_sent[port];
            lock (sent)
            {
                byte[] all = sent.SelectMany(b => b).ToArray();
                sent.Clear();
                return all;
            }
        }

        /// <summary>
        /// What the port is sent until at least the given number of bytes, or the time is up.
        /// </summary>
        public byte[] TakeSent(int port, int atLeast, int timeoutMs)
        {
            var sent = new List<byte>();
            SpinWait.SpinUntil(() => { sent.AddRange(TakeSent(port)); return sent.Count >= atLeast; }, timeoutMs);
            return sent.ToArray();
        }
    }

    /// <summary>
    /// The DAW functions of 022 over the DAW control manager and 020's HUI and MCU protocol
    /// handlers: what a DAW sends reaches the surface controls assigned to the functions, and what
    /// a surface control does goes to the DAW as the protocol's bytes.
    /// </summary>
    public class DawFunctionTests
    {
        private const AssignerRegularity ChanRegularity = AssignerRegularity.CurrentDawFirstChannelType;
        private const AssignerRegularity CentreRegularity = AssignerRegularity.Centre;
        private const int McuPort = 9;
        private const int HuiPort = 5;

        private static readonly object s_stripsLock = new object();
        private static bool s_stripsBuilt;

        /// <summary>
        /// The fader and track name label of each strip of the MCU port, as ChannelsDawFunctionBlock
        /// builds them.
        /// </summary>
        private static DawTestRig McuStrips()
        {
            DawTestRig rig = DawTestRig.Instance;
            lock (s_stripsLock)
            {
                if (!s_stripsBuilt)
                {
                    foreach (int regular in RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(McuPort))
                    {
                        new FaderDawAssignerFunction(new FunctionId("FaderGain", ChanRegularity, regular),
                            DawCommandLegends.LookUpLegends(DawControlMessage.ImHuiGainFader), DawControlMessage.ImHuiGainFader,
                            DawControlMessage.ImHuiGainFaderTouch);
                        new LabelDawAssignerFunction(new FunctionId("PathLabel", ChanRegularity, regular),
                            DawCommandLegends.LookUpLegends(DawControlMessage.ImHuiTrackName), DawControlMessage.ImHuiTrackName, 8,
                            DisplayAs.Standard1, true);
                    }
                    s_stripsBuilt = true;
                }
            }
            return rig;
        }

        /// <summary>
        /// A surface control assigned to a function; it keeps what the function shows after the
        /// assignment.
        /// </summary>
        private sealed class Surface
        {
            public Surface(string name, FunctionId functionId)
            {
                Control = new EventAssignerControl(new ControlId("DawFunctionTests." + name + "." + functionId.Name, functionId.Regularity, functionId.Regular));
                Assigner.TheAssigner.AssignById(Control, functionId);
                Control.DisplayChanged += (sender, e) =>
                {
                    lock (Shown)
                        Shown.Add(e);
                };
                Shown.Clear();
            }

            public EventAssignerControl Control { get; }

            public List<ValueEventArgs> Shown { get; } = new List<ValueEventArgs>();
        }

        private static int Strip(int port, int stripNumber) => RegularityUtils.GetPerDawChanRegularFromPortAndStripNumber(port, stripNumber);

        private static byte[] SysEx(params byte[] body) => new byte[] { 0xF0 }.Concat(body).Concat(new byte[] { 0xF7 }).ToArray();

        [Fact]
        public void McuFaderMoveFromTheDaw_ReachesThatStripsFaderFunction()
        {
            DawTestRig rig = McuStrips();
            var strip4 = new Surface("FaderMove", new FunctionId("FaderGain", ChanRegularity, Strip(McuPort, 4)));
            var strip3 = new Surface("FaderMove", new FunctionId("FaderGain", ChanRegularity, Strip(McuPort, 3)));

            // Pitch bend on channel 3 (the fourth strip); Logic's fader law has 0 dB at 777.
            rig.FromDaw(McuPort, 0xE3, 0x10, 97);

            var gain = Assert.IsType<RealValueEventArgs>(Assert.Single(strip4.Shown));
            Assert.Equal(0.0, gain.RealValue, 6);
            Assert.Empty(strip3.Shown);
        }

        [Fact]
        public void HuiSwitchPressOnASurfaceControl_IsSentToTheDawAsTheHuiBytesForIt()
        {
            DawTestRig rig = DawTestRig.Instance;
            var play = new Surface("Press", new FunctionId("Play", CentreRegularity, HuiPort));
            rig.TakeSent(HuiPort);

            play.Control.Send(SwitchValueEventArgs.Press);

            // Transport zone 0x0E, then port 4 (Play) with 0x40 for pressed.
            Assert.Equal(new byte[] { 0xB0, 0x0F, 0x0E, 0xB0, 0x2F, 0x44 }, rig.TakeSent(HuiPort));
        }

        [Fact]
        public void McuScribbleStripSysEx_SetsTheStripsLabelText()
        {
            DawTestRig rig = McuStrips();
            var strip2 = new Surface("Scribble", new FunctionId("PathLabel", ChanRegularity, Strip(McuPort, 2)));

            // Mackie header, MCU model 0x14, LCD message 0x12, offset 7: the second strip's top line.
            rig.FromDaw(McuPort, SysEx(new byte[] { 0x00, 0x00, 0x66, 0x14, 0x12, 7 }.Concat("Kick 1 ".Select(c => (byte)c)).ToArray()));

            var label = Assert.IsType<TextValueEventArgs>(Assert.Single(strip2.Shown));
            Assert.Equal("Kick 1", label.TxtValue);
        }

        [Fact]
        public void ThePluginEditorsUpperParameterTextShowsAgainWhenItsSpecialMessagesEnd()
        {
            _ = DawTestRig.Instance;
            const int port = 12;
            var scribbles = new PluginEditorScribbleFunctions(port,
                new ReadonlyLedAssignerFunction("DawFunctionTests.ShowingSpecialMessages", AssignerRegularity.DawControlMidiPort, port, 0));
            var switchText = new Surface("Upper", new FunctionId("HuiPluginEditorSwitchText1", AssignerRegularity.Menu, port));

            scribbles.SetUpperParameterString("Bypass", 1);
            scribbles.SetIsShowingSpecialMessages(true);
            scribbles.SetIsShowingSpecialMessages(false);

            Assert.Equal("Bypass", ((TextValueEventArgs)switchText.Shown.Last()).TxtValue);
        }

        [Fact]
        public void AMidiMessageForAChannelOutsideTheBank_IsIgnored()
        {
            DawTestRig rig = McuStrips();
            var strips = Enumerable.Range(1, 8).Select(s => new Surface("OutsideBank", new FunctionId("FaderGain", ChanRegularity, Strip(McuPort, s)))).ToList();

            // Channel 9 is past the eight strips and channel 8 is the master fader.
            rig.FromDaw(McuPort, 0xE9, 0x10, 97);
            rig.FromDaw(McuPort, 0xE8, 0x10, 97);

            Assert.All(strips, strip => Assert.Empty(strip.Shown));
        }

        [Fact]
        public void WhileTheSurfaceFaderIsTouched_TheDawsFaderMovesAreNotShown_AndTheTouchGoesToTheDaw()
        {
            DawTestRig rig = McuStrips();
            var strip6 = new Surface("Touched", new FunctionId("FaderGain", ChanRegularity, Strip(McuPort, 6)));
            rig.TakeSent(McuPort);

            strip6.Control.Send(new TouchValueEventArgs(TouchEventType.Touched, 1));
            rig.FromDaw(McuPort, 0xE5, 0x10, 97);
            // Logic's fader touch of the sixth strip is note 104 + 5.
            Assert.Equal(new byte[] { 0x90, 109, 0x7F }, rig.TakeSent(McuPort));
            Assert.DoesNotContain(0.0, strip6.Shown.OfType<RealValueEventArgs>().Select(g => g.RealValue));

            strip6.Control.Send(new TouchValueEventArgs(TouchEventType.NotTouched, 1));
            Assert.Equal(new byte[] { 0x90, 109, 0x00 }, rig.TakeSent(McuPort));
            rig.FromDaw(McuPort, 0xE5, 0x10, 97);

            Assert.Equal(0.0, ((RealValueEventArgs)strip6.Shown.Last()).RealValue, 6);
        }

        [Fact]
        public void AKeyTheDawDoesNotLight_LightsWhilePressed_ButPlayWaitsForTheDawsLed()
        {
            DawTestRig rig = DawTestRig.Instance;
            var keypadOne = new Surface("Tally", new FunctionId("KeypadOne", CentreRegularity, HuiPort));
            var play = new Surface("Tally", new FunctionId("Play", CentreRegularity, HuiPort));

            keypadOne.Control.Send(SwitchValueEventArgs.Press);
            keypadOne.Control.Send(SwitchValueEventArgs.Release);
            play.Control.Send(SwitchValueEventArgs.Press);
            play.Control.Send(SwitchValueEventArgs.Release);

            Assert.Equal(new[] { LedStatus.On, LedStatus.Off }, keypadOne.Shown.Cast<LedValueEventArgs>().Select(l => l.LedStatus));
            Assert.Empty(play.Shown);

            // The DAW lights Play: zone 0x0E, port 4 on.
            rig.FromDaw(HuiPort, 0xB0, 0x0C, 0x0E, 0x2C, 0x44);
            Assert.Equal(LedStatus.On, Assert.IsType<LedValueEventArgs>(Assert.Single(play.Shown)).LedStatus);
        }

        [Fact]
        public void AKeyOnALaterPortOfTheDaw_GoesToTheDawOnItsFirstPort()
        {
            DawTestRig rig = DawTestRig.Instance;
            var play = new SwitchLedDawAssignerFunction(new FunctionId("Play", CentreRegularity, 2), new[] { "PLAY" }, DawControlMessage.EDawPlay);
            var surface = new Surface("LaterPort", play.Id);
            rig.TakeSent(1);
            rig.TakeSent(2);

            surface.Control.Send(SwitchValueEventArgs.Press);

            // Logic's Play is note 94; MCU sends transport keys on the DAW's first port only.
            Assert.Equal(new byte[] { 0x90, 94, 0x7F }, rig.TakeSent(1));
            Assert.Empty(rig.TakeSent(2));
        }

        [Fact]
        public void SurfaceEncoderTurns_GoToTheHuiVPot_AndTheSlowVPotSendsATenthOfThem()
        {
            DawTestRig rig = DawTestRig.Instance;
            int strip3 = Strip(HuiPort, 3);
            var vPot = new EncoderDawAssignerFunction(new FunctionId("VPot", ChanRegularity, strip3),
                DawCommandLegends.LookUpLegends(DawControlMessage.ImHuiPan), DawControlMessage.ImHuiPan);
            var slowVPot = new EncoderDawAssignerFunction(new FunctionId("VPot.Slow", ChanRegularity, strip3),
                DawCommandLegends.LookUpLegends(DawControlMessage.ImHuiPan), DawControlMessage.ImHuiPan,
                ouputBehaviour: null, inputBehaviour: null, outputMultiply: 0.1);
            var knob = new Surface("VPot", vPot.Id);
            var slowKnob = new Surface("SlowVPot", slowVPot.Id);
            rig.TakeSent(HuiPort);

            // Two detents right (four counts each): V-Pot controller 0x40 + channel 2, two steps up.
            knob.Control.Send(new DeltaValueEventArgs(8, 96, 4));
            Assert.Equal(new byte[] { 0xB0, 0x42, 0x42 }, rig.TakeSent(HuiPort));

            // A tenth of four turns of ten counts left makes one step (four counts), sent when it is
            // whole.
            for (int turn = 1; turn <= 4; turn++)
            {
                slowKnob.Control.Send(new DeltaValueEventArgs(-10, 96, 1));
                Assert.Equal(turn == 4 ? new byte[] { 0xB0, 0x42, 0x01 } : new byte[0], rig.TakeSent(HuiPort));
            }
        }

        [Fact]
        public void OnHui_TheJogWheelTurnsAtDoubleSpeedWhileTheDawLightsShuttle_AndAtSingleSpeedWhileShuttleIsOff()
        {
            DawTestRig rig = DawTestRig.Instance;
            var navEncoder = new Surface("Shuttle", new FunctionId("HuiNavModeEncoder", CentreRegularity, HuiPort));
            var jogWheel = new Surface("Shuttle", new FunctionId("JogWheel", CentreRegularity, HuiPort));
            var doubleSpeed = new Surface("Shuttle", new FunctionId("DoubleSpeedJogWheel", CentreRegularity, HuiPort));
            byte[] Turned(Surface wheel)
            {
                rig.TakeSent(HuiPort);
                wheel.Control.Send(new DeltaValueEventArgs(8, 96, 4));
                return rig.TakeSent(HuiPort);
            }

            // Zone 0x0D, port 6 (Shuttle) off, then on.
            rig.FromDaw(HuiPort, 0xB0, 0x0C, 0x0D, 0x2C, 0x06);
            Assert.Equal(Turned(jogWheel), Turned(navEncoder));
            rig.FromDaw(HuiPort, 0xB0, 0x0C, 0x0D, 0x2C, 0x46);
            Assert.Equal(Turned(doubleSpeed), Turned(navEncoder));
            Assert.NotEqual(Turned(jogWheel), Turned(doubleSpeed));
        }

        /// <summary>
        /// Strip 1's meter function of the MCU port as ChannelsDawFunctionBlock makes it, on the
        /// faked UF8's first strip meter, as a DAW layer's groups give it: the meter the DAW sends
        /// goes out by the strip's meter driver to the strip display.
        /// </summary>
        [Fact]
        public void AnMcuMeterFromTheDaw_IsSentByTheFakedUf8sStripMeterToItsStripDisplay()
        {
            using (TileTestManager.Use(out var manager))
            {
                NucleusXTile tile = manager.FakeUf8();
                DawTestRig rig = DawTestRig.Instance;
                var connection = (RecordingFakeTileConnection)tile.Connection.DeviceCommunication;
                ControlId Uf8Control(string name) =>
                    tile.GetValueEventArgs().ControlList.Where(id => id.Name == name).OrderBy(id => id.Regular).First();
                var meter = new ControlRoomMeterDawAssignerFunction(new FunctionId("Meter", ChanRegularity, Strip(McuPort, 1)), new[] { "Mtr", "DawMeter" });
                Assigner.TheAssigner.AssignById(Uf8Control("Logitonix.DisplayTile.Strip.Display.HuiMcuMeter"), meter.Id);
                // The display takes HUI and MCU meters on a DAW layer.
                var layerOption = new ReadonlyEnumAssignerFunction<LayerOption>("DawFunctionTests.LayerOption", AssignerRegularity.PerConsole, 7, 0, LayerOption.LogicProMcu);
                Assigner.TheAssigner.AssignById(Uf8Control("Logitonix.DisplayTile.Display.LayerOption"), layerOption.Id);

                // Channel pressure: strip 1 (channel 0) at 12 segments, 0 dB.
                rig.FromDaw(McuPort, 0xD0, 0x0C);

                // The strip display's meter data: the object, then left and right of each strip.
                Assert.True(connection.WaitForSentFrame(frame => frame[1] == MessageCodes.USB_SEND_GRAPHICS_OBJECT_VALUES &&
                    frame[3] == (byte)NcUf8GraphicsObject.GOBJ_METER_DATA && frame[4] == 12));
            }
        }

        [Fact]
        public void OnACubasePort_TheLayersPlus12DbSwitchMakesTheFaderPositionOf0DbMeanMinus12Db_AndOffRestoresIt()
        {
            DawTestRig rig = McuStrips();
            _ = TestMementoFileStorageProvider.Instance;
            new PRIRORA.ControlRoomCore.AssignerConfig.CubaseNuendoFaderGainLawManager();
            rig.SetPortDawType(McuPort, DawType.Cubase, false);
            var fader = new Surface("TwelveDb", new FunctionId("FaderGain", ChanRegularity, Strip(McuPort, 1)));
            var plus12Db = new Surface("TwelveDb", new FunctionId("CubaseNuendoSetToTwelveDb", AssignerRegularity.DawLayer, 3));
            byte[] Sent(double db)
            {
                rig.TakeSent(McuPort);
                fader.Control.Send(new RealValueEventArgs(db));
                return rig.TakeSent(McuPort);
            }
            try
            {
                byte[] zeroDb = Sent(0), minus12Db = Sent(-12);
                plus12Db.Control.Send(SwitchValueEventArgs.Press);
                Assert.Equal(zeroDb, Sent(-12));
                plus12Db.Control.Send(SwitchValueEventArgs.Press);
                Assert.Equal(minus12Db, Sent(-12));
                Assert.NotEqual(zeroDb, minus12Db);
            }
            finally
            {
                rig.SetPortDawType(McuPort, DawType.LogicPro, false);
            }
        }

        [Fact]
        public void GivingAPortToAnotherDawType_ResetsWhatItsFunctionsShow()
        {
            DawTestRig rig = DawTestRig.Instance;
            const int port = 6;
            var play = new Surface("Reset", new FunctionId("Play", CentreRegularity, port));
            rig.FromDaw(port, 0xB0, 0x0C, 0x0E, 0x2C, 0x44);
            Assert.Equal(LedStatus.On, ((LedValueEventArgs)play.Shown.Last()).LedStatus);

            ControlRoomDawControlManager.TheControlRoomDawControlManager.ConfigurePortForDawType(port, DawType.ProTools, false);

            Assert.Equal(LedStatus.Off, ((LedValueEventArgs)play.Shown.Last()).LedStatus);
        }
    }
}
