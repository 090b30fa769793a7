using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.ControlRoomCore.AssignerConfig;
using PRIRORA.ControlRoomCore.AssignerConfig.Prirora12Gui;
using PRIRORA.ControlRoomCore.AssignerConfig.UfGui;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.ControlRoomCore.Daw.SelectionManagement;
using PRIRORA.ControlRoomCore.Functions.Common;
using PRIRORA.ControlRoomCore.Functions.NucleusX;
using PRIRORA.ControlRoomCore.Tiles;
using PRIRORA.DawControl;
using PRIRORA.DawControlAssigner.DawAssignerFunctions;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO.Faders;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.PriroraDeviceControlsEx;
using PRIRORA.UtilsLib;
using PRIRORA.ValdaRio;
using Xunit;

namespace ControlRoomCore.Tests
{
    /// <summary>
    /// 001/039's tile manager as the program makes it (ControlRoomCoreTileManager) with the
    /// program's fake tiles: the FakeATile command builds a UF8 from what the fake answers, and
    /// the tile then talks the tile protocol over the fake connection.
    /// </summary>
    public class TileManagerTests
    {
        private const int TimeoutMs = 5000;

        private static List<ControlId> ControlsNamed(NucleusXTile tile, string name) =>
            tile.GetValueEventArgs().ControlList.Where(id => id.Name == name).OrderBy(id => id.Regular).ToList();

        /// <summary>
        /// A fresh UF8 calibrates its faders first (the fake echoes every position it is sent, and
        /// answers the touch calibration); fader moves count only after that.
        /// </summary>
        private static void WaitForFaderCalibration(NucleusXTile tile, RecordingFakeTileConnection connection)
        {
            Assert.True(connection.WaitForSentFrame(frame => frame[1] == MessageCodes.USB_START_FADER_TOUCH_CALIBRATION, 30000));
            Assert.True(SpinWait.SpinUntil(() => !tile.InFaderCalibrationMode, 30000));
        }

        /// <summary>
        /// A press and release of a tile switch as the tile sends them: code 34, the switch as a
        /// little-endian ushort, then 1 for down and 0 for up.
        /// </summary>
        private static void Tap(RecordingFakeTileConnection connection, byte tileSwitch)
        {
            connection.SendFromTile(FakeTileDevice.Frame(MessageCodes.USB_DO_SWITCH_EVENT, tileSwitch, 0, 1));
            connection.SendFromTile(FakeTileDevice.Frame(MessageCodes.USB_DO_SWITCH_EVENT, tileSwitch, 0, 0));
        }

        /// <summary>
        /// Port 1 (DAW 1's first port, MCU) with its configured protocol and its centre section
        /// functions, made once as the start makes them for the port.
        /// </summary>
        private static readonly Lazy<DawTestRig> s_portOne = new Lazy<DawTestRig>(() =>
        {
            DawTestRig rig = DawTestRig.Instance;
            new ReadonlyEnumAssignerFunction<DawType>("DawPortConfiguredProtocol", AssignerRegularity.PerDawControlMidiPort, 1, 0, DawType.McuCubase);
            new CentreSectionDawFunctionBlock(1, true);
            return rig;
        });

        [Fact]
        public void FakingAUf8ByItsTypeIdCreatesTheTileWithTheControlsOfTheFourBoardsItReports()
        {
            using (TileTestManager.Use(out var manager))
            {
                NucleusXTile tile = manager.FakeUf8();
                var connection = (RecordingFakeTileConnection)tile.Connection.DeviceCommunication;

                Assert.Contains(tile, manager.AllDevices);
                Assert.True(tile.IsConnected);
                Assert.Equal(NucleusXTile.TypeId, tile.TileId);
                Assert.Equal(new byte[] { MessageCodes.USB_GET_IS_TILE, MessageCodes.USB_GET_TILE_ID, MessageCodes.USB_INIT_TILE },
                             connection.SentFrames.Take(3).Select(frame => frame[1]));

                var info = (LogitonixTileValueEventArgs)tile.GetValueEventArgs();
                Assert.Equal(TileType.NucleusX, info.TileType);
                Assert.Equal(tile.TileRegular, info.TileRegular);

                // The fake's switch codes give an encoder board, a display board, a left and a
                // right board, in that order: eight strips of fader and display controls, then
                // the two sections' switches.
                Assert.Equal(8, ControlsNamed(tile, "Logitonix.EncoderTile.Strip.Fader.Position").Count);
                Assert.Equal(8, ControlsNamed(tile, "Logitonix.DisplayTile.Strip.SelectSwitch").Count);
                Assert.Single(ControlsNamed(tile, "Logitonix.LeftTile.Layer1.Switch"));
                Assert.Single(ControlsNamed(tile, "Logitonix.RightTile.Encoder.Position"));
            }
        }

        [Fact]
        public void AFaderMoveArrivingOnTheFakeConnectionReachesTheFunctionOfTheFaderControl()
        {
            using (TileTestManager.Use(out var manager))
            {
                NucleusXTile tile = manager.FakeUf8();
                var connection = (RecordingFakeTileConnection)tile.Connection.DeviceCommunication;
                ControlId fader = ControlsNamed(tile, "Logitonix.EncoderTile.Strip.Fader.Position").First();
                var function = new DeviceLevelFunction("TileManagerTests.Fader.Level", AssignerRegularity.PerConsole, 7);
                Assigner.TheAssigner.AssignById(fader, function.Id);
                WaitForFaderCalibration(tile, connection);

                // Touch the first strip's fader, move it to the top, then half way.
                int top = FaderController.MaxFaderPosition;
                int half = (top + 1) / 2;
                connection.SendFromTile(FakeTileDevice.Frame(MessageCodes.USB_DO_FADER_TOUCH_EVENT, 0, 1));
                connection.SendFromTile(FakeTileDevice.Frame(MessageCodes.USB_DO_FADER_POSITION_EVENT, 0, (byte)top, (byte)(top >> 8)));
                connection.SendFromTile(FakeTileDevice.Frame(MessageCodes.USB_DO_FADER_POSITION_EVENT, 0, (byte)half, (byte)(half >> 8)));
                connection.SendFromTile(FakeTileDevice.Frame(MessageCodes.USB_DO_FADER_TOUCH_EVENT, 0, 0));

                Assert.True(SpinWait.SpinUntil(() => function.Received.OfType<RealValueEventArgs>().Count() == 2, TimeoutMs));
                double[] values = function.Received.OfType<RealValueEventArgs>().Select(value => value.RealValue).ToArray();
                Assert.Equal(100.0, values[0], 3);
                Assert.InRange(values[1], 49.9, 50.1);
            }
        }

        [Fact]
        public void AnLedStateSetOnAControlIsSentToTheFakeConnectionAsTheRgbLedMessage()
        {
            using (TileTestManager.Use(out var manager))
            {
                NucleusXTile tile = manager.FakeUf8();
                var connection = (RecordingFakeTileConnection)tile.Connection.DeviceCommunication;
                ControlId solo = ControlsNamed(tile, "Logitonix.DisplayTile.Strip.SoloSwitch").First();
                var function = new EventSwitchAssignerFunction("TileManagerTests.Solo", AssignerRegularity.PerConsole, 7, 0, (f, e) => { });
                Assigner.TheAssigner.AssignById(solo, function.Id);

                function.SendToDisplays(LedValueEventArgs.Create(LedStatus.Blink, LedColourType.Red));

                // The first strip's solo LED is LED 23 of the display board, the first board with
                // RGB LEDs: code 59, the LED as a little-endian ushort, its state, the checksum.
                byte[] expected = FakeTileDevice.Frame(MessageCodes.USB_SET_RGB_LED_EX, 23, 0, (byte)TileLed.TileLedState.TileLedFlash);
                Assert.True(connection.WaitForSentFrame(frame => frame.SequenceEqual(expected), TimeoutMs));
            }
        }

        [Fact]
        public void AnMcuMuteFromTheDawLightsTheUf8sCutLedInThePalettesRed()
        {
            using (TileTestManager.Use(out var manager))
            {
                NucleusXTile tile = manager.FakeUf8();
                var connection = (RecordingFakeTileConnection)tile.Connection.DeviceCommunication;
                // Port 7 speaks MCU (Cubase); strip 1's Mute is made as 022's ChannelsDawFunctionBlock
                // makes it, base colour and all, and the UF8's first Cut switch gets it, as a DAW
                // layer's groups give it.
                DawTestRig rig = DawTestRig.Instance;
                rig.ConfigurePortForDawType(7, DawType.McuCubase, false);
                var mute = new SwitchLedDawAssignerFunction(new FunctionId("Mute", AssignerRegularity.CurrentDawFirstChannelType,
                    RegularityUtils.GetPerDawChanRegularFromPortAndStripNumber(7, 1)), new[] { "Mute" }, DawControlMessage.ImHuiMute);
                mute.SetBaseColour(LedColourType.VsySel, true);
                Assigner.TheAssigner.AssignById(ControlsNamed(tile, "Logitonix.DisplayTile.Strip.CutSwitch").First(), mute.Id);

                rig.FromDaw(7, 0x90, 0x10, 0x7F);

                // The first strip's Cut LED is LED 22 of the display board: it is given Mute's base
                // colour, the palette's red, then lit.
                ushort red = LedColourType.Red.ToTileRgb().GetBitValue();
                byte[] redFrame = FakeTileDevice.Frame(MessageCodes.USB_SET_RGB_MAIN_COLOUR_EX, 22, 0, (byte)red, (byte)(red >> 8));
                byte[] litFrame = FakeTileDevice.Frame(MessageCodes.USB_SET_RGB_LED_EX, 22, 0, (byte)TileLed.TileLedState.TileLedOn);
                Assert.True(SpinWait.SpinUntil(() => connection.SentFrames.SkipWhile(f => !f.SequenceEqual(redFrame)).Any(f => f.SequenceEqual(litFrame)), TimeoutMs));
            }
        }

        [Fact]
        public void ASwitchControlledColourOnAnRgbSwitchIsShownInTheSwitchsColour()
        {
            using (TileTestManager.Use(out var manager))
            {
                Uf1Tile tile = manager.FakeUf1();
                var connection = (RecordingFakeTileConnection)tile.Connection.DeviceCommunication;
                ControlId stop = ((LogitonixTileValueEventArgs)tile.GetValueEventArgs()).ControlList.Single(id => id.Name == "Evratix.Uf1.Transport.StopSwitch");
                var function = new EventSwitchAssignerFunction("TileManagerTests.Uf1Stop", AssignerRegularity.PerConsole, 9, 0, (f, e) => { });
                Assigner.TheAssigner.AssignById(stop, function.Id);
                bool IsRgbLedOn(byte[] frame) => frame[1] == MessageCodes.USB_SET_RGB_LED_EX && frame[5] == (byte)TileLed.TileLedState.TileLedOn;
                int litBefore = connection.SentFrames.Count(IsRgbLedOn);

                // The value names no colour of its own, so the LED takes the switch's colour (red
                // where the switch has none either) and is sent lit.
                function.SendToDisplays(LedValueEventArgs.Create(LedStatus.On, LedColourType.SwitchControlled));

                Assert.True(SpinWait.SpinUntil(() => connection.SentFrames.Count(IsRgbLedOn) > litBefore, TimeoutMs));
            }
        }

        [Fact]
        public void AFakeTileOfAnUnsupportedTypeIdIsRefusedAndRememberedAsNotATile()
        {
            using (TileTestManager.Use(out var manager))
            {
                TileTestManager.FakeATile("TileManagerTests.Unsupported", 1234);

                Assert.DoesNotContain(manager.AllDevices, device => device.Serial == "TileManagerTests.Unsupported");
                Assert.True(manager.IsKnownNotATile("TileManagerTests.Unsupported"));
            }
        }

        [Fact]
        public void FakingASecondTileUnderASerialInUseMakesNoTile()
        {
            using (TileTestManager.Use(out var manager))
            {
                NucleusXTile tile = manager.FakeUf8();
                int devices = manager.AllDevices.Count;

                TileTestManager.FakeATile(tile.Serial, NucleusXTile.TypeId);

                Assert.Equal(devices, manager.AllDevices.Count);
                Assert.Same(tile, manager.AllDevices.Single(device => device.Serial == tile.Serial));
            }
        }

        [Fact]
        public void TypeIdsMapToTheTileTypesTheManagerBuilds_AndOthersToUnknown()
        {
            using (TileTestManager.Use(out var manager))
            {
                Assert.Equal(TileType.NucleusX, manager.TileTypeIdToTileType(64543));
                Assert.Equal(TileType.PluginController, manager.TileTypeIdToTileType(52255));
                Assert.Equal(TileType.Uf1, manager.TileTypeIdToTileType(64799));
                Assert.Equal(TileType.Unknown, manager.TileTypeIdToTileType(1234));
            }
        }

        [Fact]
        public void AFakedUf1IsTheFullTile_AndAPlaySwitchFrameReachesTheFunctionOfItsPlaySwitch()
        {
            using (TileTestManager.Use(out var manager))
            {
                Uf1Tile tile = manager.FakeUf1();
                var connection = (RecordingFakeTileConnection)tile.Connection.DeviceCommunication;
                var info = (LogitonixTileValueEventArgs)tile.GetValueEventArgs();
                Assert.Equal(TileType.Uf1, info.TileType);

                // The controls go by the names 041's UF1 groups assign.
                ControlId play = info.ControlList.Single(id => id.Name == "Evratix.Uf1.Transport.PlaySwitch");
                Assert.Equal(AssignerRegularity.PerUf1Tile, play.Regularity);
                Assert.Equal(tile.TileRegular, play.Regular);
                Assert.Contains(info.ControlList, id => id.Name == "Evratix.Uf1.Strip.Fader.Position");
                Assert.Contains(info.ControlList, id => id.Name == "Evratix.Uf1.Screen.ScreenEncoder4.Position");

                var received = new ConcurrentQueue<SwitchEventType>();
                var function = new EventSwitchAssignerFunction("TileManagerTests.Uf1Play", AssignerRegularity.PerConsole, 7, 0,
                    (f, e) => received.Enqueue(e.SwitchValue));
                Assigner.TheAssigner.AssignById(play, function.Id);

                // Play is switch 61 of the UF1's switch chain.
                Tap(connection, 61);

                Assert.True(SpinWait.SpinUntil(() => received.Contains(SwitchEventType.Release), TimeoutMs));
                Assert.Equal(new[] { SwitchEventType.Press, SwitchEventType.Release }, received.Where(e => e != SwitchEventType.PrePress));
            }
        }

        [Fact]
        public void ASwitchHeldWhenItsTileLocksIsReleasedByTheTilesReleaseFrame()
        {
            using (TileTestManager.Use(out var manager))
            {
                Uf1Tile tile = manager.FakeUf1();
                var connection = (RecordingFakeTileConnection)tile.Connection.DeviceCommunication;
                ControlId play = ((LogitonixTileValueEventArgs)tile.GetValueEventArgs()).ControlList.Single(id => id.Name == "Evratix.Uf1.Transport.PlaySwitch");
                var received = new ConcurrentQueue<SwitchEventType>();
                var function = new EventSwitchAssignerFunction("TileManagerTests.Uf1LockedPlay", AssignerRegularity.PerConsole, 8, 0,
                    (f, e) => received.Enqueue(e.SwitchValue));
                Assigner.TheAssigner.AssignById(play, function.Id);

                connection.SendFromTile(FakeTileDevice.Frame(MessageCodes.USB_DO_SWITCH_EVENT, 61, 0, 1));
                Assert.True(SpinWait.SpinUntil(() => received.Contains(SwitchEventType.Press), TimeoutMs));
                tile.EnableTileLock(true);
                try
                {
                    connection.SendFromTile(FakeTileDevice.Frame(MessageCodes.USB_DO_SWITCH_EVENT, 61, 0, 0));

                    Assert.True(SpinWait.SpinUntil(() => received.Contains(SwitchEventType.Release), TimeoutMs));
                }
                finally
                {
                    tile.EnableTileLock(false);
                }
            }
        }

        /// <summary>
        /// The UF1's Play switch on port 9's (MCU) transport master wrapper, built over the ports'
        /// transport functions as the start builds it: a press goes to port 9 while no layer is
        /// transport master, and to the master layer's port (layer 2's first, port 5, HUI) once one is.
        /// </summary>
        [Fact]
        public void AUf1PlayPressGoesToItsPortsDaw_OrToTheTransportMasterLayersPort()
        {
            using (TileTestManager.Use(out var manager))
            {
                Uf1Tile tile = manager.FakeUf1();
                var connection = (RecordingFakeTileConnection)tile.Connection.DeviceCommunication;
                DawTestRig rig = DawTestRig.Instance;
                DawThreePort.Configure(DawType.LogicPro);
                new CentreSectionDawFunctionBlock(9, false);
                var master = new TransportMasterLayerFunction("TileManagerTests.Uf1TransportMasterLayer", AssignerRegularity.PerConsole, 0, 0, FileStorageFileId.UF1FunctionsFile);
                TransportMasterWrapperFunctions.BuildFunctions(AssignerRegularity.UfLayer, "Uf1TransportMaster", master.GenericAssignerFunction.Id);
                var play = (AssignableFunction)((IAssignerInternals)Assigner.TheAssigner).FindFunctionLocally("Uf1TransportMaster.Play", AssignerRegularity.Centre, 9, 0);
                Assigner.TheAssigner.AssignById(((LogitonixTileValueEventArgs)tile.GetValueEventArgs()).ControlList.Single(id => id.Name == "Evratix.Uf1.Transport.PlaySwitch"), play.Id);
                Assert.True(SpinWait.SpinUntil(() => play.NumControls > 0, TimeoutMs));

                byte[] Press(int port)
                {
                    rig.TakeSent(5);
                    rig.TakeSent(9);
                    Tap(connection, 61);
                    return rig.TakeSent(port, 6, TimeoutMs);
                }

                Assert.Equal(new byte[] { 0x90, 0x5E, 0x7F, 0x90, 0x5E, 0x00 }, Press(9));
                master.SetValue(new RealValueEventArgs(2));
                Assert.Equal(new byte[] { 0xB0, 0x0F, 0x0E, 0xB0, 0x2F, 0x44 }, Press(5).Take(6));
                Assert.Empty(rig.TakeSent(9));
            }
        }

        /// <summary>
        /// The one PRIRORA 12 tile the tests make. The manager makes one only where
        /// Options.SupportsPrirora12Tile is set, and it is not in this build, so the tile is made as
        /// CreateTileForTileType makes it (every tile takes the next regular, and there is one).
        /// </summary>
        private static Prirora12Tile s_prirora12Tile;

        [Fact]
        public void APrirora12TilesUserKeyIsJoinedToTheUserKeyFunctionOf041sPrirora12Groups()
        {
            using (TileTestManager.Use(out var manager))
            {
                s_prirora12Tile ??= new Prirora12Tile(41234, manager);
                const AssignerRegularity unit = AssignerRegularity.PerPrirora12Unit;
                if (GroupManager.Instance.FindControlGroup(new ControlGroupId("Prirora12.Controls", unit, 1)) == null)
                {
                    new Prirora12TileGroups().BuildGroups();
                }
                // 033's centre section makes the user key functions for a PRIRORA 12 unit; this
                // stands in for the first (Cut).
                var userKey = new EventSwitchAssignerFunction("UserKey", unit, 1, 1, (f, e) => { });
                try
                {
                    _ = new Prirora12TileAssignment(s_prirora12Tile.TileId);

                    // The assigner joins them on its own thread: ask until it has.
                    string[] output = null;
                    bool joined = SpinWait.SpinUntil(() =>
                    {
                        output = AppDiagnosticsTests.CaptureConsole(() =>
                        {
                            Interp.Instance.Execute("/");
                            Interp.Instance.Execute("ASSigner LCons -n Evratix.Prirora12.Cut.Switch");
                            Interp.Instance.Execute("/");
                        }).Split('\n');
                        return Enumerable.Range(0, output.Length - 1).Any(i => output[i].Contains("ID: \"Evratix.Prirora12.Cut.Switch\" ") && output[i + 1].Contains("ID: \"UserKey\" "));
                    }, TimeoutMs);
                    Assert.True(joined, string.Join("\n", output));
                }
                finally
                {
                    Assigner.TheAssigner.DeregisterFunction(userKey);
                }
            }
        }

        /// <summary>
        /// A UF8's navigation controls given 041's navigation functions of a DAW layer option and
        /// port, as the tile assignment gives them: the FOCUS switch swaps the mouse-scroll group
        /// (its name-only MouseScrollAssignerFunction) onto the navigation encoder, whose turn then
        /// goes to the tile as its mouse message with the steps as the wheel value.
        /// </summary>
        [Fact]
        public void AFakedUf8sNavigationEncoderInFocusModeTurnsTheMouseWheelThroughTheTile()
        {
            using (TileTestManager.Use(out var manager))
            {
                NucleusXTile tile = manager.FakeUf8();
                var connection = (RecordingFakeTileConnection)tile.Connection.DeviceCommunication;
                _ = s_portOne.Value;
                NavigationGroups.BuildOnce();
                // As the start makes them with its tile manager.
                _ = new MouseEmulationManager(manager);
                var mouseScroll = new MouseScrollAssignerFunction();
                GroupManager.Instance.Assign(new ControlGroupId("NavigationControls", AssignerRegularity.PerNucleusXTile, tile.TileRegular),
                    new FunctionGroupId("NavigationFunctions" + LayerOption.Fb3.LayerOptionString(), AssignerRegularity.ControlRoomPlugin, 1));

                // FOCUS is switch 117 (21 on the right board, after the 96 of the boards before
                // it); the encoder is encoder 8. The assigner joins it on its own thread: press
                // once it has.
                var focusMode = (AssignableFunction)((IAssignerInternals)Assigner.TheAssigner).FindFunctionLocally("FocusEncoderMode" + LayerOption.Fb3.LayerOptionString(), AssignerRegularity.LayerPage, 1, 0);
                Assert.True(SpinWait.SpinUntil(() => focusMode.NumControls > 0, TimeoutMs));
                Tap(connection, 117);
                Assert.True(SpinWait.SpinUntil(() => mouseScroll.NumControls > 0, TimeoutMs));
                // A turn of 11 counts: 3 start the move, the other 8 are two steps.
                connection.SendFromTile(FakeTileDevice.Frame(MessageCodes.USB_DO_ENCODER_DELTA_EVENT, 8, 11));

                byte[] expected = FakeTileDevice.Frame(MessageCodes.USB_SEND_MOUSE_CONTROL, 0, 0, 0, 2);
                Assert.True(SpinWait.SpinUntil(() => manager.AllDevices.Select(device => device.Connection.DeviceCommunication).OfType<RecordingFakeTileConnection>()
                    .Any(sent => sent.SentFrames.Any(frame => frame.SequenceEqual(expected))), TimeoutMs));
            }
        }

        /// <summary>
        /// The view keys of layer 1's UF8 on Cubase (MCU) at port 1, as in the README's start: their
        /// soft key set made as the start makes it (036's view key defaults and the layer's port
        /// mapper) fills the placeholder of a soft key group, as 041's view key group takes it,
        /// given here to the fake tile's view key 1 switch. A press on the tile sends the port the
        /// note Cubase gives ViewMixer, on press and on release. Port 1 goes back to Logic Pro,
        /// as DawTestRig sets it for the other tests.
        /// </summary>
        [Fact]
        public void AUf8ViewKeyOnACubaseMcuLayerSendsTheLayerPortsViewMixerNote()
        {
            using (TileTestManager.Use(out var manager))
            {
                NucleusXTile tile = manager.FakeUf8();
                var connection = (RecordingFakeTileConnection)tile.Connection.DeviceCommunication;
                DawTestRig rig = s_portOne.Value;
                _ = TestMementoFileStorageProvider.Instance;
                const int port = 1;
                rig.ConfigurePortForDawType(port, DawType.McuCubase, false);
                try
                {
                    const string setName = "TileManagerTests.ViewKey";
                    new SoftKeySetConfig(setName, LayerOption.CubaseMcu, new VirtualMidiPortMapper(1, 1, AssignerRegularity.PerUf8Layer),
                        AssignerRegularity.Spare, ControlRoomConstants.FirstUf8ViewKeyNumber, ControlRoomConstants.LastUf8ViewKeyNumber,
                        FileStorageFileId.LayoutsAndTilesConfigFile, null, 0, true,
                        Uf8DefaultDawCommandSoftKeyAssignments.GetViewKeyDefaultFunctions(LayerOption.CubaseMcu));
                    var keys = new SoftKeyFunctionGroup(setName, AssignerRegularity.PerNucleusXTile, tile.TileRegular);
                    keys.AddPlaceholderFunction(SoftKeySet.GetFunctionIndex(1, true));
                    Singleton<SoftKeySetStore>.Instance.GetSoftKeySet(setName).RegisterFunctionReplacer(keys);
                    GroupManager.Instance.Assign(new ControlGroup(setName, AssignerRegularity.PerNucleusXTile, tile.TileRegular)
                        .AddControl("Logitonix.LeftTile.Quick1.Switch"), keys);

                    // The assigner joins them on its own thread: press once it has. View key 1 is
                    // switch 67 (11 on the left board, after the 56 of the boards before it).
                    var viewMixer = (AssignableFunction)((IAssignerInternals)Assigner.TheAssigner).FindFunctionLocally("ViewMixer", AssignerRegularity.Centre, port, 0);
                    Assert.True(SpinWait.SpinUntil(() => viewMixer.NumControls > 0, TimeoutMs));
                    rig.TakeSent(port);
                    Tap(connection, 67);

                    Assert.Equal(new byte[] { 0x90, 0x4E, 0x7F, 0x90, 0x4E, 0x00 }, rig.TakeSent(port, 6, TimeoutMs));
                }
                finally
                {
                    rig.ConfigurePortForDawType(port, DawType.LogicPro, false);
                }
            }
        }

        /// <summary>
        /// A UF8's navigation controls given 041's navigation functions of an MCU layer option and
        /// port 1, as the tile assignment gives them: each press of Bank Right on the tile is one
        /// bank step, the port's BankUp note on at the press and off at the release.
        /// </summary>
        [Fact]
        public void EachBankRightPressOnAFakedUf8IsOneBankStepOfThePort()
        {
            using (TileTestManager.Use(out var manager))
            {
                NucleusXTile tile = manager.FakeUf8();
                var connection = (RecordingFakeTileConnection)tile.Connection.DeviceCommunication;
                DawTestRig rig = s_portOne.Value;
                NavigationGroups.BuildOnce();
                GroupManager.Instance.Assign(new ControlGroupId("NavigationControls", AssignerRegularity.PerNucleusXTile, tile.TileRegular),
                    new FunctionGroupId("NavigationFunctions" + LayerOption.Fb3.LayerOptionString(), AssignerRegularity.ControlRoomPlugin, 1));

                // Bank Right is switch 121 (25 on the right board): press once the assigner has
                // joined it.
                var bankUp = (AssignableFunction)((IAssignerInternals)Assigner.TheAssigner).FindFunctionLocally("BankUp", AssignerRegularity.Centre, 1, 0);
                Assert.True(SpinWait.SpinUntil(() => bankUp.NumControls > 0, TimeoutMs));
                rig.TakeSent(1);
                Tap(connection, 121);
                Tap(connection, 121);

                Assert.Equal(new byte[] { 0x90, 0x2F, 0x7F, 0x90, 0x2F, 0x00, 0x90, 0x2F, 0x7F, 0x90, 0x2F, 0x00 }, rig.TakeSent(1, 12, TimeoutMs));
            }
        }

        /// <summary>
        /// 041's UF8 groups and their mode selectors, without the helper functions, which need
        /// the functions the start's earlier steps make.
        /// </summary>
        private sealed class NavigationGroups : NucleusTileGroups
        {
            private static readonly Lazy<NavigationGroups> s_built = new Lazy<NavigationGroups>(() =>
            {
                var groups = new NavigationGroups();
                groups.BuildControlGroups();
                groups.BuildFunctionGroups();
                groups.BuildSelectionFunctions();
                return groups;
            });

            /// <summary>
            /// Builds them the first time only: the groups and selectors stay in the test process.
            /// </summary>
            public static void BuildOnce() => _ = s_built.Value;
        }

        /// <summary>
        /// A UF8's V-Pot mode switches and soft keys given 041's V-Pot mode functions and soft key
        /// page of a DAW layer option and port, as the tile assignment gives them: the bank 1
        /// switch (the page's SelectSoftKeyBank1, made once at regular 0) swaps bank 1's soft key
        /// functions onto the soft keys.
        /// </summary>
        [Fact]
        public void AFakedUf8sSoftKeyBankSwitchSwapsThatBanksFunctionsOntoTheSoftKeys()
        {
            using (TileTestManager.Use(out var manager))
            {
                NucleusXTile tile = manager.FakeUf8();
                var connection = (RecordingFakeTileConnection)tile.Connection.DeviceCommunication;
                _ = DawTestRig.Instance;
                NavigationGroups.BuildOnce();
                string option = LayerOption.Fb3.LayerOptionString();
                GroupManager.Instance.Assign(new ControlGroupId("VPotModeControls", AssignerRegularity.PerNucleusXTile, tile.TileRegular),
                    new FunctionGroupId("VPotModeFunctions" + option, AssignerRegularity.ControlRoomPlugin, 1));
                GroupManager.Instance.Assign(new ControlGroupId("TileSoftKeyControls", AssignerRegularity.PerNucleusXTile, tile.TileRegular),
                    new FunctionGroupId("TileVpotSoftKeyFunctions" + option, AssignerRegularity.ControlRoomPlugin, 1));

                // SoftKey1 is switch 105 (9 on the right board): press once the assigner has
                // joined it.
                var bank1 = ((IAssignerInternals)Assigner.TheAssigner).FindFunctionLocally("SelectSoftKeyBank1", AssignerRegularity.PerConsole, 0, 0);
                Assert.True(SpinWait.SpinUntil(() => bank1.NumControls > 0, TimeoutMs));
                Tap(connection, 105);

                var softKeys = GroupManager.Instance.FindControlGroup(new ControlGroupId("TileSoftKeyControls.SubGroup", AssignerRegularity.PerNucleusXTile, tile.TileRegular));
                Assert.True(SpinWait.SpinUntil(() => softKeys.GetAssignedFunctionGroup()?.Id.Name == "TileSoftKeyFunctions.Bank1" + option, TimeoutMs));
            }
        }

        private static readonly object s_huiLayerLock = new object();
        private static bool s_huiLayerMade;

        /// <summary>
        /// A UF8 on layer 2, aimed at DAW 2 whose ports speak HUI (Pro Tools), with the layer's
        /// selection mode manager (022) made as the start makes one per layer and joined by 041's
        /// selection mode groups, and the UF8's NORM, REC and AUTO keys and automation switches
        /// given 041's selection mode and automation groups of the layer's first port (5), as the
        /// tile assignment gives them. Made once.
        /// </summary>
        private static void PutOnHuiLayerTwo(NucleusXTile tile)
        {
            lock (s_huiLayerLock)
            {
                if (s_huiLayerMade)
                    return;
                _ = DawTestRig.Instance;
                NavigationGroups.BuildOnce();
                // The option 036's layer option selector shows for a layer aimed at a HUI DAW.
                _ = new ReadonlyEnumAssignerFunction<LayerOption>("LayerOptionSelection", AssignerRegularity.PerUf8Layer, 2, 0, LayerOption.ProToolsHui);
                _ = new SelectionModeManager(2);
                new SelectionModeGroups().BuildGroups();
                GroupManager.Instance.Assign(SelectionModeGroups.ManagerControlGroupId, SelectionModeGroups.ManagerFunctionGroupId);
                string option = LayerOption.ProToolsHui.LayerOptionString();
                GroupManager.Instance.Assign(new ControlGroupId("SelectionModeControls", AssignerRegularity.PerNucleusXTile, tile.TileRegular),
                    new FunctionGroupId("SelectionModeFunctions" + option, AssignerRegularity.MosTile_PerTile, 5));
                GroupManager.Instance.Assign(new ControlGroupId("AutomationModeControls", AssignerRegularity.PerNucleusXTile, tile.TileRegular),
                    new FunctionGroupId("AutomationFunctions" + option, AssignerRegularity.PortRegularity, 5));
                s_huiLayerMade = true;
            }
        }

        /// <summary>
        /// Taps a key on the tile until what it sets shows (the assigner joins the key, and the
        /// layer's manager takes the layer's option, on their own threads).
        /// </summary>
        private static bool TapUntil(RecordingFakeTileConnection connection, byte tileSwitch, Func<bool> shown) =>
            SpinWait.SpinUntil(() =>
            {
                Tap(connection, tileSwitch);
                return SpinWait.SpinUntil(shown, 200);
            }, TimeoutMs);

        /// <summary>
        /// A tap of the faked UF8's AUTO key (switch 114) latches Auto, and on a HUI layer the
        /// HUI option's automation switch functions are swapped in: the switches carry the port's
        /// automation modes.
        /// </summary>
        [Fact]
        public void PressingAutoOnAFakedUf8OnAHuiLayerGivesItsAutomationSwitchesTheAutomationModesOfThePort()
        {
            using (TileTestManager.Use(out var manager))
            {
                NucleusXTile tile = manager.FakeUf8();
                PutOnHuiLayerTwo(tile);

                var internals = (IAssignerInternals)Assigner.TheAssigner;
                bool Carried() => new[] { "Off", "Read", "Write", "Trim" }.All(mode => internals.FindFunctionLocally("Auto" + mode, AssignerRegularity.PortRegularity, 5, 0)
                    .GetAssignedControlsString().Contains($"Logitonix.LeftTile.Automation{mode}.Switch"));
                Assert.True(TapUntil((RecordingFakeTileConnection)tile.Connection.DeviceCommunication, 114, Carried));
            }
        }

        /// <summary>
        /// A tap of the faked UF8's REC key (switch 113) latches Record mode, which lights the
        /// key's LED (RGB LED 86: 22 on the right board, after the 64 of the display and left
        /// boards) in the key's green; a tap of NORM (switch 112) returns to Normal, which puts it
        /// back as it was. REC held past half a second gives its pressed mode (All) only while it
        /// is held: the release latches nothing.
        /// </summary>
        [Fact]
        public void TappingRecOnAFakedUf8LatchesRecordMode_NormReturnsToNormal_AndAHeldRecLatchesNothing()
        {
            using (TileTestManager.Use(out var manager))
            {
                NucleusXTile tile = manager.FakeUf8();
                var connection = (RecordingFakeTileConnection)tile.Connection.DeviceCommunication;
                PutOnHuiLayerTwo(tile);
                var record = ((IAssignerInternals)Assigner.TheAssigner).FindFunctionLocally("RecordModeSwitch", AssignerRegularity.PortRegularity, 5, 0);
                Assert.True(SpinWait.SpinUntil(() => record.NumControls > 0, TimeoutMs));
                // The LED's last main colour and state frames.
                string RecLed() => string.Join(" ", new[] { MessageCodes.USB_SET_RGB_MAIN_COLOUR_EX, MessageCodes.USB_SET_RGB_LED_EX }.Select(code =>
                    BitConverter.ToString(connection.SentFrames.LastOrDefault(frame => frame[1] == code && frame[3] == 86 && frame[4] == 0) ?? new byte[0])));
                string before = RecLed();
                ushort green = LedColourType.Green.ToTileRgb().GetBitValue();
                string litGreen = BitConverter.ToString(FakeTileDevice.Frame(MessageCodes.USB_SET_RGB_MAIN_COLOUR_EX, 86, 0, (byte)green, (byte)(green >> 8))) + " " +
                    BitConverter.ToString(FakeTileDevice.Frame(MessageCodes.USB_SET_RGB_LED_EX, 86, 0, (byte)TileLed.TileLedState.TileLedOn));

                Assert.True(TapUntil(connection, 113, () => RecLed() == litGreen), RecLed());
                Assert.True(TapUntil(connection, 112, () => RecLed() == before), RecLed());

                connection.SendFromTile(FakeTileDevice.Frame(MessageCodes.USB_DO_SWITCH_EVENT, 113, 0, 1));
                Assert.True(SpinWait.SpinUntil(() => RecLed() != before, TimeoutMs));
                Thread.Sleep(600);
                connection.SendFromTile(FakeTileDevice.Frame(MessageCodes.USB_DO_SWITCH_EVENT, 113, 0, 0));
                Assert.True(SpinWait.SpinUntil(() => RecLed() == before, TimeoutMs), RecLed());
            }
        }
    }
}
