/*
 * Drives tiles end to end over FakeTileDevice instances. DeviceTestSteps.OpenAndCreate runs the
 * tile manager's handshake on a fake device, lets a callback add inputs, outputs and assigner
 * controls, and returns the tile. Tests then push frames in with SendFromTile and check what
 * reaches assigner functions, or read SentFrames for what the tile writes. Input and output run on
 * communication threads, so results are awaited with SpinUntil or WaitForSentFrame. Two further
 * classes drive the device test commands through the command interpreter, and a keyboard soft key
 * through a recording keyboard.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO.Faders;
using PRIRORA.NetworkTypes;
using PRIRORA.ValdaRio;
using Xunit;

namespace ControlRoomCore.Tests
{
    /// <summary>
    /// 029's tiles over a fake tile device: the handshake the tile manager runs on a new device,
    /// tile frames reaching the controls, and outputs going out as the tile protocol frames them.
    /// </summary>
    public class DeviceTests
    {
        /// <summary>
        /// Tile id the fake device reports during the handshake; the first test reads it back as
        /// tile.TileId.
        /// </summary>
        private const ushort Uf8TypeId = 64543;
        /// <summary>
        /// Upper bound for every wait on the tile threads; SpinUntil and WaitForSentFrame return as
        /// soon as their condition holds, so passing tests don't pay it.
        /// </summary>
        private const int TimeoutMs = 5000;

        /// <summary>
        /// Matches a frame by position: the command set at index 1, the sub-command at index 3, the
        /// LED number as a little-endian ushort at 4 and 5 (high byte 0, so only LEDs below 256
        /// match), and the state at 6.
        /// </summary>
        private static bool IsMonoLedValueFrame(byte[] frame, int led, byte value) =>
            frame[1] == MessageCodes.USB_MONO_LED_EXTENDED_CMD_SET && frame[3] == MessageCodes.USB_MONO_LED_EXTENDED_CMD_SET_MONO_LED &&
            frame[4] == led && frame[5] == 0 && frame[6] == value;

        [Fact]
        public void AFakeTileIsOpenedIdentifiedAndCreatedWithItsControls()
        {
            using (DeviceTestManager.Use(out var manager))
            {
                var device = new FakeTileDevice("DeviceTests.Created", Uf8TypeId);
                // Filled inside the callback, which runs during OpenAndCreate, so it is set by the
                // time the asserts run.
                FaderPositionAssignerControl faderControl = null;
                // The callback adds the tile's inputs and outputs, and then the assigner controls
                // built over them, before OpenAndCreate returns the tile.
                DeviceTestTile tile = DeviceTestSteps.OpenAndCreate(device, manager, t =>
                {
                    t.AddSwitches(4);
                    t.AddFaders(1);
                    t.AddMonoLeds(2);
                    faderControl = new FaderPositionAssignerControl("DeviceTests.Created.Fader", AssignerRegularity.PerConsole, 1, 0, t.Fader(0));
                    t.AddControl(faderControl);
                    t.AddControl(new LedAssignerControl("DeviceTests.Created.Led", AssignerRegularity.PerConsole, 1, 0, t.MonoLed(0)));
                });
                try
                {
                    Assert.NotNull(tile);
                    Assert.Equal(Uf8TypeId, tile.TileId);
                    Assert.Equal("DeviceTests.Created", tile.Serial);
                    Assert.True(tile.IsConnected);
                    Assert.Equal("Connected", tile.GetConnectionStateDiagString());
                    // The first three frames the tile manager writes must be these requests in
                    // this order. Index 1 holds the message code, as in IsMonoLedValueFrame.
                    Assert.Equal(new byte[] { MessageCodes.USB_GET_IS_TILE, MessageCodes.USB_GET_TILE_ID, MessageCodes.USB_INIT_TILE },
                                 device.SentFrames.Take(3).Select(frame => frame[1]));

                    TileValueEventArgs info = tile.GetValueEventArgs();
                    Assert.True(info.IsPresent);
                    Assert.Equal("DeviceTests.Created", info.TileSerial);
                    // Only the two assigner controls are listed, in the order AddControl was
                    // called; the bare switches, fader and second LED have none.
                    Assert.Equal(new[] { "DeviceTests.Created.Fader", "DeviceTests.Created.Led" }, info.ControlList.Select(id => id.Name));
                    Assert.Contains(tile, manager.AllDevices);

                    // Resend on connect sends every output: here the state of both LEDs.
                    Assert.True(device.WaitForSentFrame(frame => IsMonoLedValueFrame(frame, 1, 0), TimeoutMs));
                }
                finally
                {
                    // The null check keeps a failed OpenAndCreate from throwing here and hiding
                    // the assertion that reports it.
                    tile?.Dispose();
                }
            }
        }

        [Fact]
        public void AFaderMoveArrivingAsATileFrameReachesTheAssignedFunction()
        {
            using (DeviceTestManager.Use(out var manager))
            {
                // Regular 1 matches the control's regular below, which AssignById joins by
                // function id.
                var function = new DeviceLevelFunction("DeviceTests.Move.Level", AssignerRegularity.PerConsole, 1);
                DeviceTestTile tile = DeviceTestSteps.OpenAndCreate(new FakeTileDevice("DeviceTests.Move", Uf8TypeId), manager, t =>
                {
                    t.AddFaders(2);
                    // The control sits on the second fader, so the frames below address fader 1,
                    // not 0.
                    var control = new FaderPositionAssignerControl("DeviceTests.Move.Fader", AssignerRegularity.PerConsole, 1, 0, t.Fader(1));
                    t.AddControl(control);
                    Assigner.TheAssigner.AssignById(control, function.Id);
                });
                // The tile's connection keeps the FakeTileDevice it was opened on, so frames can
                // be injected through it.
                var device = (FakeTileDevice)tile.Connection.DeviceCommunication;
                try
                {
                    // Touch fader 1, then move it to the top of its travel and to half way.
                    int top = FaderController.MaxFaderPosition;
                    // Rounds up for an odd maximum: a maximum of 1023 gives 512, which is 50.05%
                    // and inside the 49.9 to 50.1 range checked below.
                    int half = (top + 1) / 2;
                    // Frame arguments are the fader number followed by the data; a touch of 1
                    // means touched.
                    device.SendFromTile(FakeTileDevice.Frame(MessageCodes.USB_DO_FADER_TOUCH_EVENT, 1, 1));
                    // Position goes low byte first, then high byte.
                    device.SendFromTile(FakeTileDevice.Frame(MessageCodes.USB_DO_FADER_POSITION_EVENT, 1, (byte)top, (byte)(top >> 8)));
                    device.SendFromTile(FakeTileDevice.Frame(MessageCodes.USB_DO_FADER_POSITION_EVENT, 1, (byte)half, (byte)(half >> 8)));

                    // The touch does not count here, so exactly two real values are expected: one
                    // for each position frame.
                    Assert.True(SpinWait.SpinUntil(() => function.Received.OfType<RealValueEventArgs>().Count() == 2, TimeoutMs));
                    double[] values = function.Received.OfType<RealValueEventArgs>().Select(v => v.RealValue).ToArray();
                    // Top of travel maps to 100, compared to three decimal places.
                    Assert.Equal(100.0, values[0], 3);
                    Assert.InRange(values[1], 49.9, 50.1);
                    Assert.Contains(function.Received, e => e is TouchValueEventArgs);
                }
                finally
                {
                    tile.Dispose();
                }
            }
        }

        [Fact]
        public void AnLedStateSetOnAControlIsSentAsTheMonoLedMessage()
        {
            using (DeviceTestManager.Use(out var manager))
            {
                // Regular 2 matches the LED control's regular so the assignment joins them.
                var function = new EventSwitchAssignerFunction("DeviceTests.Led.Switch", AssignerRegularity.PerConsole, 2, 0, (f, e) => { });
                DeviceTestTile tile = DeviceTestSteps.OpenAndCreate(new FakeTileDevice("DeviceTests.Led", Uf8TypeId), manager, t =>
                {
                    t.AddMonoLeds(2);
                    var control = new LedAssignerControl("DeviceTests.Led.Led", AssignerRegularity.PerConsole, 2, 0, t.MonoLed(1));
                    t.AddControl(control);
                    Assigner.TheAssigner.AssignById(control, function.Id);
                });
                var device = (FakeTileDevice)tile.Connection.DeviceCommunication;
                try
                {
                    // Flash goes from the function to the control and on to mono LED 1, which
                    // queues a state frame with value 2.
                    function.SendToDisplays(LedValueEventArgs.Flash);

                    // Code 19, sub-command 1 (LED state), LED 1 as a little-endian ushort, state 2
                    // (flash), then the checksum.
                    Assert.True(device.WaitForSentFrame(frame => IsMonoLedValueFrame(frame, 1, 2), TimeoutMs));
                    // Checks the whole frame, including its leading byte and trailing checksum,
                    // which IsMonoLedValueFrame ignores.
                    Assert.Equal(new byte[] { 0xFF, 19, 4, 1, 1, 0, 2, 27 }, device.SentFrames.Last(frame => IsMonoLedValueFrame(frame, 1, 2)));
                }
                finally
                {
                    tile.Dispose();
                }
            }
        }

        [Fact]
        public void ANewerOutputMessageReplacesAnUnsentOneOfTheSameKeyWhereItStands()
        {
            using (DeviceTestManager.Use(out var manager))
            {
                var device = new FakeTileDevice("DeviceTests.Queue", Uf8TypeId);
                // Without the communication threads the tile is connected but nothing drains its
                // output queue, so both brightness changes queue up first.
                DeviceTestTile tile = DeviceTestSteps.OpenAndCreate(device, manager, t => t.AddMonoLeds(1), startThreads: false);
                try
                {
                    // Connected but not yet sending: the first change queues main level, alt level
                    // and state; the second only replaces the main level waiting at the front.
                    tile.MonoLed(0).MainBrightnessPercentage = 10;
                    tile.MonoLed(0).MainBrightnessPercentage = 50;
                    // Excludes the frames sent during the handshake so that only the queued output
                    // is counted.
                    int sentBefore = device.SentFrames.Count;
                    tile.StartCommunicationThreads();

                    // Three frames, not four: the second main level replaced the first in place
                    // rather than joining the end.
                    Assert.True(SpinWait.SpinUntil(() => device.SentFrames.Count == sentBefore + 3, TimeoutMs));
                    // Gives any extra frame time to arrive, so the exact count below would catch a
                    // fourth.
                    Thread.Sleep(100);
                    byte[][] sent = device.SentFrames.Skip(sentBefore).ToArray();
                    Assert.Equal(3, sent.Length);
                    // The main level still comes first, where the first change queued it, even
                    // though its value comes from the second change.
                    Assert.Equal(new byte[] { MessageCodes.USB_MONO_LED_EXTENDED_CMD_SET_MONO_LED_MAIN_LEVEL, MessageCodes.USB_MONO_LED_EXTENDED_CMD_SET_MONO_LED_ALT_LEVEL, MessageCodes.USB_MONO_LED_EXTENDED_CMD_SET_MONO_LED },
                                 sent.Select(frame => frame[3]));
                    // 50% of 255, truncated.
                    Assert.Equal(127, sent[0][6]);
                }
                finally
                {
                    tile.Dispose();
                }
            }
        }

        [Fact]
        public void AnExtendedPositionFrameOfAnAbsoluteEncoderGoesToTheEncoderNotTheFader()
        {
            using (DeviceTestManager.Use(out var manager))
            {
                // Records each position value passed to the encoder's handler.
                var encoder = new RecordingTileInputHandler();
                DeviceTestTile tile = DeviceTestSteps.OpenAndCreate(new FakeTileDevice("DeviceTests.AbsEncoder", Uf8TypeId), manager, t =>
                {
                    t.AddFaders(1);
                    // Fader 0 and encoder 0 share index 0, so only the packet's extra type byte
                    // tells them apart.
                    t.AddAbsoluteEncoders(1);
                    t.AbsoluteEncoder(0).SetTileInputHandler(encoder);
                });
                var device = (FakeTileDevice)tile.Connection.DeviceCommunication;
                try
                {
                    // Extended (4 byte) packets carry the control type; a 3 byte packet is a fader's.
                    device.SendFromTile(FakeTileDevice.Frame(MessageCodes.USB_DO_FADER_POSITION_EVENT, 0, 0x34, 0x02, (byte)MessageCodes.AbsEncoderTypeId));
                    // A 3-byte packet goes to fader 0, so the encoder's record skips it.
                    device.SendFromTile(FakeTileDevice.Frame(MessageCodes.USB_DO_FADER_POSITION_EVENT, 0, 0x99, 0x01));
                    // Holds 0x00, 0x01 and reaches the encoder as 0x100, little-endian like the
                    // first.
                    device.SendFromTile(FakeTileDevice.Frame(MessageCodes.USB_DO_FADER_POSITION_EVENT, 0, 0x00, 0x01, (byte)MessageCodes.AbsEncoderTypeId));

                    Assert.True(SpinWait.SpinUntil(() => encoder.Events.Count == 2, TimeoutMs));
                    Assert.Equal(new[] { 0x234, 0x100 }, encoder.Events.ToArray());
                }
                finally
                {
                    tile.Dispose();
                }
            }
        }

        [Fact]
        public void ALostTileLetsGoOfItsHeldFaderAndIsListedUnderItsLastSerial()
        {
            using (DeviceTestManager.Use(out var manager))
            {
                // Regular 3 keeps this function apart from the regular 1 and 2 functions of the
                // other tests.
                var function = new DeviceLevelFunction("DeviceTests.Lost.Level", AssignerRegularity.PerConsole, 3);
                DeviceTestTile tile = DeviceTestSteps.OpenAndCreate(new FakeTileDevice("DeviceTests.Lost", Uf8TypeId), manager, t =>
                {
                    t.AddFaders(1);
                    var control = new FaderPositionAssignerControl("DeviceTests.Lost.Fader", AssignerRegularity.PerConsole, 3, 0, t.Fader(0));
                    t.AddControl(control);
                    Assigner.TheAssigner.AssignById(control, function.Id);
                });
                var device = (FakeTileDevice)tile.Connection.DeviceCommunication;
                try
                {
                    // Touches fader 0, giving the function its first touch event.
                    device.SendFromTile(FakeTileDevice.Frame(MessageCodes.USB_DO_FADER_TOUCH_EVENT, 0, 1));
                    Assert.True(SpinWait.SpinUntil(() => function.Received.OfType<TouchValueEventArgs>().Any(), TimeoutMs));

                    // Drops the connection as a lost device would.
                    tile.TestDisconnect();

                    Assert.True(SpinWait.SpinUntil(() => !tile.IsConnected, TimeoutMs));
                    // The second touch event comes from the disconnect and not from the device, so
                    // the held fader is not left touched.
                    Assert.True(SpinWait.SpinUntil(() => function.Received.OfType<TouchValueEventArgs>().Count() == 2, TimeoutMs));
                    Assert.Equal(TouchValueEventArgs.TouchOff.ToDisplayString(), function.Received.OfType<TouchValueEventArgs>().Last().ToDisplayString());
                    // Serial is cleared on disconnect, while PreviousSerial and the diagnostic
                    // info keep the last serial for listing.
                    Assert.Null(tile.Serial);
                    Assert.Equal("DeviceTests.Lost", tile.PreviousSerial);
                    Assert.Equal("Disconnected", tile.GetConnectionStateDiagString());
                    TileValueEventArgs info = tile.GetValueEventArgs();
                    Assert.False(info.IsPresent);
                    Assert.Equal("DeviceTests.Lost", info.TileSerial);
                }
                finally
                {
                    tile.Dispose();
                }
            }
        }

        [Fact]
        public void TheTilesDisconnectCommandDropsTheTileWithThatId()
        {
            using (DeviceTestManager.Use(out var manager))
            {
                // The tile id given to the fake device is the one the command names below, in the
                // same hex.
                DeviceTestTile tile = DeviceTestSteps.OpenAndCreate(new FakeTileDevice("DeviceTests.Command", 0x4A21), manager, t => { });
                try
                {
                    // "/" is run before each command line and again in finally, as every
                    // interpreter test here does.
                    PRIRORA.CmdInterp.Interp.Instance.Execute("/");
                    PRIRORA.CmdInterp.Interp.Instance.Execute("TILES Disconnect 0x4A21");

                    Assert.True(SpinWait.SpinUntil(() => !tile.IsConnected, TimeoutMs));
                    Assert.Equal("DeviceTests.Command", tile.PreviousSerial);
                }
                finally
                {
                    PRIRORA.CmdInterp.Interp.Instance.Execute("/");
                    tile.Dispose();
                }
            }
        }

        [Fact]
        public void TheRequiredVersionIsReadFromTheFirmwareFileAndTheTileIsUpToDateOnlyAtIt()
        {
            // A unique file name keeps runs from sharing the firmware file.
            string firmware = Path.Combine(Path.GetTempPath(), $"DeviceTests.{Guid.NewGuid():N}.bin");
            // Leading bytes, then a null-terminated version marker; the required version is read
            // out of the marker in the file's contents.
            File.WriteAllBytes(firmware, new byte[] { 1, 2, 3, 0xFF }.Concat(System.Text.Encoding.ASCII.GetBytes("SVN_Version: 26001\0")).ToArray());
            try
            {
                using (DeviceTestManager.Use(out var manager))
                {
                    // One version below the file's and one equal to it; only the equal one is up
                    // to date.
                    foreach (uint running in new uint[] { 25997, 26001 })
                    {
                        DeviceTestTile tile = DeviceTestSteps.OpenAndCreate(new FakeTileDevice($"DeviceTests.Firmware{running}", Uf8TypeId), manager, t =>
                        {
                            // Set in the callback, before creation, with threads off since no
                            // frames are exchanged.
                            t.FirmwareFile = firmware;
                            t.RunningVersion = running;
                        }, startThreads: false);

                        Assert.True(tile.IsFirmwarePresentOnDisk());
                        Assert.Equal("26001", tile.RequiredSwVersion);
                        Assert.Equal(running.ToString(), tile.CurrentSwVersion);
                        Assert.Equal(running == 26001, tile.IsUpToDate());
                        // Each tile is disposed before the next is opened on the same manager.
                        tile.Dispose();
                    }
                }
            }
            finally
            {
                // Runs even if an assert fails, so the temp file never outlives the test.
                File.Delete(firmware);
            }
        }
    }
}

namespace ControlRoomCore.Tests
{
    using global::ControlRoomCore.DeviceTest;
    using PRIRORA.CmdInterp;
    using PRIRORA.ControlRoomCore.DeviceTest;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// 010's device test commands as the program registers them for the PRIRORA 12.
    /// </summary>
    public class DeviceTestCommandsTests
    {
        [Fact]
        public void EnablingTheDeviceTestJoinsItsControlsToTheUnitsFunctions_AndSetSendsAValueOnlyWhileEnabled()
        {
            // Makes sure the test assigner exists before the function below registers with it.
            _ = TestAssigner.Instance;
            int? received = null;
            // Values are accepted only from 0 to 10; the callback records the last one delivered.
            var talkback = new EventIntAssignerFunction("Talkback", AssignerRegularity.PerPrirora12TalkbackChan, 2, 0, value => received = value,
                                                        minValue: 0, maxValue: 10);
            // Controls are named "function.regularity.regular", the regularity as it prints.
            string control = $"Talkback.{AssignerRegularity.PerPrirora12TalkbackChan}.2";
            try
            {
                // Registers the unit's device test commands so the interpreter knows the PRIRORA12
                // words used below.
                Singleton<DeviceTestCommandsManager>.Instance.AddDeviceTestCommands(new Prirora12DeviceTestCommands());
                Interp.Instance.Execute("/");
                // Enabling joins the device test controls to the functions so that Set reaches
                // them.
                Interp.Instance.Execute("DeviceTest Enable PRIRORA12");
                Interp.Instance.Execute("/");
                // Sets the control named above to 7, which reaches the function's callback.
                Interp.Instance.Execute($"DeviceTest PRIRORA12 Set {control} 7");
                Assert.Equal(7, received);

                // A value past the function's range is refused, not held to it.
                Interp.Instance.Execute("/");
                // 12 is above maxValue 10, so received stays 7 rather than becoming 10.
                Interp.Instance.Execute($"DeviceTest PRIRORA12 Set {control} 12");
                Assert.Equal(7, received);

                Interp.Instance.Execute("/");
                // After Disable the Set command no longer reaches the function, so 3 is never
                // delivered.
                Interp.Instance.Execute("DeviceTest Disable");
                Interp.Instance.Execute("/");
                Interp.Instance.Execute($"DeviceTest PRIRORA12 Set {control} 3");
                Assert.Equal(7, received);
            }
            finally
            {
                Interp.Instance.Execute("/");
                // Removes the function from the process-wide assigner so it does not stay
                // registered beyond this test.
                Assigner.TheAssigner.DeregisterFunction(talkback);
            }
        }
    }
}

namespace ControlRoomCore.Tests
{
    using System.Collections.Concurrent;
    using PRIRORA.PriroraDeviceControlsEx;

    /// <summary>
    /// 070's keyboard emulation: a soft key types its key sequence through whichever tile the
    /// tile manager picks.
    /// </summary>
    public class DeviceKeyboardEmulationTests
    {
        /// <summary>
        /// Collects every key state the emulation sends, together with the tile id it targets.
        /// </summary>
        private sealed class RecordingKeyboard : IManagesKeyboardEmulation
        {
            /// <summary>
            /// A BlockingCollection lets the test wait, with a timeout, for states sent from
            /// another thread.
            /// </summary>
            public readonly BlockingCollection<(PriroraDeviceKeyboardState State, int? TileId)> Typed =
                new BlockingCollection<(PriroraDeviceKeyboardState State, int? TileId)>();

            public void SendKeyStateToDevice(PriroraDeviceKeyboardState keyState, int? tileId) => Typed.Add((keyState, tileId));
        }

        [Fact]
        public void PressingAKeyboardSoftKeyHoldsAndReleasesEachKeyOfItsSequence_AndLightsItsLedWhileHeld()
        {
            _ = TestAssigner.Instance;
            var keyboard = new RecordingKeyboard();
            _ = new KeyboardEmulationManager(keyboard);
            // The sequence is a single command, left Ctrl with S, and the soft key's LED colour is
            // red.
            var softKey = new KeyboardSoftKeyAssignerFunction("DeviceKeyboardEmulationTests.Key", AssignerRegularity.PerConsole, 5, 0, new[] { "Save" },
                new HidKeyCommand(HidKeyboardModifierKeys.LCtrl, HidKeyboardKeyCode.S), LedColourType.Red);
            var button = new EventAssignerControl("DeviceKeyboardEmulationTests.Button", AssignerRegularity.PerConsole, 5, 0);
            var leds = new ConcurrentQueue<LedStatus>();
            // Records each LED status the function sends back, so leds.Last() is the latest.
            button.DisplayChanged += (sender, e) => leds.Enqueue(((LedValueEventArgs)e).LedStatus);
            Assigner.TheAssigner.AssignById(button, softKey.Id);

            // A press types the whole sequence: each key is held and then released.
            button.Send(SwitchValueEventArgs.Press);

            // Null tile id leaves the choice of tile to the tile manager.
            Assert.True(keyboard.Typed.TryTake(out var held, 5000));
            Assert.Equal((HidKeyboardModifierKeys.LCtrl, HidKeyboardKeyCode.S), (held.State.HidKeyboardModifierKeys, held.State.HidKeyboardKeyCode));
            Assert.Null(held.TileId);
            Assert.True(keyboard.Typed.TryTake(out var released, 5000));
            // The release is the shared AllReleased instance, not a new state.
            Assert.Same(PriroraDeviceKeyboardState.AllReleased, released.State);
            Assert.Equal(LedStatus.On, leds.Last());

            // Release turns the LED off but types nothing more.
            button.Send(SwitchValueEventArgs.Release);
            Assert.Equal(LedStatus.Off, leds.Last());
            // A short wait is enough to show that no further key states follow the release.
            Assert.False(keyboard.Typed.TryTake(out _, 200));
        }
    }
}
