/*
 * Builds the software model of one Uf1 surface tile. The constructor registers two displays, 63
 * switch inputs, seven encoders, 39 RGB LEDs and one fader with the base tile, then binds named
 * assigner controls and test-mode functions to them. Static tables map each Uf1Element to its slot
 * in the switch, LED, encoder-delta and encoder-touch chains, and the Get helpers turn an element
 * into the matching input or LED object. Construction order matters, because footswitch wrappers,
 * display wrappers and controls all look up inputs that must already exist. After construction the
 * tile sets surface brightness, resets on connection, resends display state, names its firmware
 * file and forwards keyboard, media-key, mouse and hibernation calls to inherited methods.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.LogitonixDisplay.DisplayControls;
using PRIRORA.DravaTra;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Hibernation;
using PRIRORA.PriroraDeviceControlsEx;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Ranges;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.ValdaRio;

namespace PRIRORA.ControlRoomCore.Tiles
{
    /// <summary>
    /// Emulation of the Uf1 hardware to the PC
    ///
    /// The tile has the following primary elements/controls:
    /// - switches and their LEDs
    /// - rotary encoders and flags
    /// - faders
    ///
    /// </summary>
    public class Uf1Tile : EvratixTile, IHibernates, IEmulatesHidKeyboard, IEmulatesMediaKeys, IEmulatesHidMouse
    {
        /// <summary>
        /// From the TileDefn.xml file for this tile
        /// </summary>
        public const ushort TypeId = 64799;

        /// <summary>
        /// One fader. MakeControls reads only index 0 of m_faderTouches and m_faderControllers, so
        /// any further fader would also need its own touch and position controls there.
        /// </summary>
        private const int NumFaders = 1;
        /// <summary>
        /// Seven encoders, matching delta chain indices 0 to 6 in s_encoderDeltaChainIndex. The jog
        /// wheel takes the last slot, 6.
        /// </summary>
        private const int NumEncoders = 7;
        /// <summary>
        /// Switch chain indices in s_switchChainIndex reach 62, the last of 63 slots. Indices 2 to
        /// 7, 14 to 23, 45 to 47 and 55 have no element, so 43 of the 63 inputs are bound to
        /// controls.
        /// </summary>
        private const int NumSwitches = 63;
        /// <summary>
        /// LED chain indices in s_rgbLedChainIndex span 0 to 38, the full 39 slots. Indices 21, 22,
        /// 23 and 31 have no element.
        /// </summary>
        private const int NumRgbLeds = 39;

        /// <summary>
        /// To avoid early errors (which interrupts the init process), leave the Severity level as Warning or higher
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("Uf1Tile",
            SourceLevels.Warning);

        /// <summary>
        /// Shared by every Uf1Tile in the process. It starts at the value
        /// AssignerRegularityHelper.Min returns for Regular103, and each constructor takes the
        /// current value and increments it. The first tile gets Min, the second Min + 1, and so on.
        /// Nothing here decrements it, so disposing a tile does not hand its value back.
        /// </summary>
        private static int s_tileRegular = AssignerRegularityHelper.Min(AssignerRegularity.Regular103);

        /// <summary>
        /// Wraps switch chain input 0. It is built by MakeFootswitchWrappers before MakeControls
        /// passes it to the FootSwitchA creator. PerformTileSpecificInit initialises it again when
        /// that override runs.
        /// </summary>
        private FootswitchInput m_footswitchAInput;
        /// <summary>
        /// Same as the A wrapper, but built around switch chain input 1.
        /// </summary>
        private FootswitchInput m_footswitchBInput;
        /// <summary>
        /// Built over display index 0 by MakeDisplayControlsAndFunctions. It supplies the four
        /// screen-key state displayers, and Resend pushes its latest values again. Dispose(true)
        /// disposes it and sets the field to null.
        /// </summary>
        private Uf1LargeDisplay m_uf1LargeDisplay;
        /// <summary>
        /// Built over display index 1. Its TopSwitchStateDisplayer is attached to the strip top
        /// switch. Like the large display, it is resent by Resend and cleared by Dispose(true).
        /// </summary>
        private Uf1SmallDisplay m_uf1SmallDisplay;

        /// <summary>
        /// Create a Uf1 Emulation tile. Have to specify a device id (this is the primary key from the tiles table in the db) and a PRIRORADeviceManager
        /// </summary>
        public Uf1Tile(int tileId, PriroraDeviceManager tileManager, double defaultRedScalingFactor = 1.0,
            double defaultGreenScalingFactor = 1.0, double defaultBlueScalingFactor = 1.0)
            : base(tileId, TileType.UF1, tileManager, defaultRedScalingFactor, defaultGreenScalingFactor,
                defaultBlueScalingFactor, true)
        {
            // Post-increment: this tile keeps the current counter value and the next tile
            // constructed gets one higher. The assert checks the value is still inside the
            // Regular103 range, so constructing more tiles than that range holds trips it.
            TileRegular = s_tileRegular++;
            PriroraAssert.Assert(AssignerRegularityHelper.IsRegularValid(AssignerRegularity.Regular103, TileRegular));
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Creating Uf1 tile with id {tileId}");

            // create some displays.
            AddQuanoVias(1, 480, 272);

            // next to "Screen"
            AddQuanoVias(1, 128, 160);

            // Inputs and LEDs must exist before MakeFootswitchWrappers and MakeControls run, since
            // those fetch them by chain index through GetSwitch, GetRgbLed, GetEncoderDelta and
            // GetEncoderTouch. These counts set how many slots each lookup can reach. For example,
            // GetSwitch(Record) needs index 62 and so needs at least 63 switches.
            AddSwitches(NumSwitches);
            AddEncoders(NumEncoders);
            AddRgbLeds(NumRgbLeds);
            AddFaders(NumFaders);

            // Must run before MakeControls, which passes m_footswitchAInput and m_footswitchBInput
            // to the two footswitch creators. Reversed, those creators would receive null inputs.
            MakeFootswitchWrappers();

            // Builds the two display wrappers before any switch control, since the strip top
            // switch and the screen keys take displayers from them.
            MakeControls();

            // Runs last. It only registers test functions by name and regularity value and reads
            // none of the tile's inputs, LEDs or displays.
            MakeTestFunctions();
        }

        #region Display Stuff

        /// <summary>
        /// Names the two panels added in the constructor. The display wrappers themselves are
        /// picked by the literal indices 0 and 1 in MakeDisplayControlsAndFunctions, not through
        /// these values.
        /// </summary>
        enum Uf1Display
        {
            Small,
            Large
        }

        #endregion


        #region Switch, Encoder and Display Setup help

        /// <summary>
        /// Logical names for the surface's controls. The numeric values are only identities. Each
        /// element's chain position comes from the dictionaries below, so Solo is 4 here but switch
        /// 29 and LED 5.
        /// </summary>
        private enum Uf1Element
        {
            FootSwitchA = 0,
            FootSwitchB = 1,
            StripTop = 2,
            StripEncoder = 3,
            Solo = 4,
            Cut = 5,
            Select = 6,
            Flip = 7,
            MasterLock = 8,
            ScreenKey1 = 9,
            ScreenKey2 = 10,
            ScreenKey3 = 11,
            ScreenKey4 = 12,
            ScreenEncoder1 = 13,
            ScreenEncoder2 = 14,
            ScreenEncoder3 = 15,
            ScreenEncoder4 = 16,
            ChannelEncoder = 17,
            VPotMode = 18,
            FiveToEight = 19,
            PrevPage = 20,
            NextPage = 21,
            PrevBank = 22,
            NextBank = 23,
            ControlRoom = 24,
            ScrubShuttle = 25,
            Up = 26,
            Left = 27,
            Ok = 28,
            Right = 29,
            Down = 30,
            JogWheel = 31,
            PrevOff = 32,
            NextRead = 33,
            LoopWrt = 34,
            MetronomeTrim = 35,
            OneLtch = 36,
            TwoTch = 37,
            Shift = 38,
            Rewind = 39,
            Forward = 40,
            Stop = 41,
            Play = 42,
            Record = 43
        }

        /// <summary>
        /// Maps each element that has a push switch to its position in m_pushSwitches. Every
        /// element except JogWheel has an entry, including the six encoder pushes at chain
        /// positions 8 to 13. Footswitches A and B sit at 0 and 1, the slots MakeFootswitchWrappers
        /// wraps.
        /// </summary>
        static readonly Dictionary<Uf1Element, int> s_switchChainIndex = new Dictionary<Uf1Element, int>()
        {
            { Uf1Element.FootSwitchA, 0 },
            { Uf1Element.FootSwitchB, 1 },
            { Uf1Element.StripTop, 24 },
            { Uf1Element.StripEncoder, 8 },
            { Uf1Element.Solo, 29 },
            { Uf1Element.Cut, 30 },
            { Uf1Element.Select, 31 },
            { Uf1Element.Flip, 56 },
            { Uf1Element.MasterLock, 57 },
            { Uf1Element.ScreenKey1, 25 },
            { Uf1Element.ScreenKey2, 26 },
            { Uf1Element.ScreenKey3, 27 },
            { Uf1Element.ScreenKey4, 28 },
            { Uf1Element.ScreenEncoder1, 9 },
            { Uf1Element.ScreenEncoder2, 10 },
            { Uf1Element.ScreenEncoder3, 11 },
            { Uf1Element.ScreenEncoder4, 12 },
            { Uf1Element.ChannelEncoder, 13 },
            { Uf1Element.VPotMode, 32 },
            { Uf1Element.FiveToEight, 34 },
            { Uf1Element.PrevPage, 36 },
            { Uf1Element.NextPage, 38 },
            { Uf1Element.PrevBank, 33 },
            { Uf1Element.NextBank, 35 },
            { Uf1Element.ControlRoom, 37 },
            { Uf1Element.ScrubShuttle, 39 },
            { Uf1Element.Up, 40 },
            { Uf1Element.Left, 41 },
            { Uf1Element.Ok, 42 },
            { Uf1Element.Right, 43 },
            { Uf1Element.Down, 44 },
            { Uf1Element.PrevOff, 48 },
            { Uf1Element.NextRead, 49 },
            { Uf1Element.LoopWrt, 50 },
            { Uf1Element.MetronomeTrim, 51 },
            { Uf1Element.OneLtch, 52 },
            { Uf1Element.TwoTch, 53 },
            { Uf1Element.Shift, 54 },
            { Uf1Element.Rewind, 58 },
            { Uf1Element.Forward, 59 },
            { Uf1Element.Stop, 60 },
            { Uf1Element.Play, 61 },
            { Uf1Element.Record, 62 }
        };

        /// <summary>
        /// Maps each lit switch to its position in m_rgbLeds. For every entry the LED index is the
        /// switch index minus 24: StripTop is switch 24 and LED 0, Play is switch 61 and LED 37.
        /// Footswitches and encoders have no entry, and their creators are passed null for the LED
        /// instead.
        /// </summary>
        static readonly Dictionary<Uf1Element, int> s_rgbLedChainIndex = new Dictionary<Uf1Element, int>()
        {
            { Uf1Element.StripTop, 0 },
            { Uf1Element.Solo, 5 },
            { Uf1Element.Cut, 6 },
            { Uf1Element.Select, 7 },
            { Uf1Element.Flip, 32 },
            { Uf1Element.MasterLock, 33 },
            { Uf1Element.ScreenKey1, 1 },
            { Uf1Element.ScreenKey2, 2 },
            { Uf1Element.ScreenKey3, 3 },
            { Uf1Element.ScreenKey4, 4 },
            { Uf1Element.VPotMode, 8 },
            { Uf1Element.FiveToEight, 10 },
            { Uf1Element.PrevPage, 12 },
            { Uf1Element.NextPage, 14 },
            { Uf1Element.PrevBank, 9 },
            { Uf1Element.NextBank, 11 },
            { Uf1Element.ControlRoom, 13 },
            { Uf1Element.ScrubShuttle, 15 },
            { Uf1Element.Up, 16 },
            { Uf1Element.Left, 17 },
            { Uf1Element.Ok, 18 },
            { Uf1Element.Right, 19 },
            { Uf1Element.Down, 20 },
            { Uf1Element.PrevOff, 24 },
            { Uf1Element.NextRead, 25 },
            { Uf1Element.LoopWrt, 26 },
            { Uf1Element.MetronomeTrim, 27 },
            { Uf1Element.OneLtch, 28 },
            { Uf1Element.TwoTch, 29 },
            { Uf1Element.Shift, 30 },
            { Uf1Element.Rewind, 34 },
            { Uf1Element.Forward, 35 },
            { Uf1Element.Stop, 36 },
            { Uf1Element.Play, 37 },
            { Uf1Element.Record, 38 }
        };

        /// <summary>
        /// Rotation inputs in m_encoderDeltas. For the six push encoders the delta index is the
        /// switch index minus 8; ScreenEncoder3, for example, is switch 11 and delta 3. JogWheel at
        /// delta 6 has no switch entry.
        /// </summary>
        static readonly Dictionary<Uf1Element, int> s_encoderDeltaChainIndex = new Dictionary<Uf1Element, int>()
        {
            { Uf1Element.StripEncoder, 0 },
            { Uf1Element.ScreenEncoder1, 1 },
            { Uf1Element.ScreenEncoder2, 2 },
            { Uf1Element.ScreenEncoder3, 3 },
            { Uf1Element.ScreenEncoder4, 4 },
            { Uf1Element.ChannelEncoder, 5 },
            { Uf1Element.JogWheel, 6 }
        };

        /// <summary>
        /// Touch inputs in m_encoderTouches use the same index as the delta table for the six push
        /// encoders. JogWheel has no entry, so asking for its touch would reach the Fail path in
        /// GetEncoderTouchIndex; MakeControls never asks.
        /// </summary>
        static readonly Dictionary<Uf1Element, int> s_encoderTouchChainIndex = new Dictionary<Uf1Element, int>()
        {
            { Uf1Element.StripEncoder, 0 },
            { Uf1Element.ScreenEncoder1, 1 },
            { Uf1Element.ScreenEncoder2, 2 },
            { Uf1Element.ScreenEncoder3, 3 },
            { Uf1Element.ScreenEncoder4, 4 },
            { Uf1Element.ChannelEncoder, 5 }
        };


        /// <summary>
        /// Resolves an element to its LED in two steps. GetLedIndex maps the element to a chain
        /// index, then that index is checked against both ends of m_rgbLeds. An in-range index
        /// returns the LED; otherwise the method asserts and returns null.
        /// </summary>
        private RgbLed GetRgbLed(Uf1Element element)
        {
            // An element missing from s_rgbLedChainIndex makes GetLedIndex call Fail and return 0.
            // Index 0 passes the range check, so if execution continues past the assert, the LED
            // at chain index 0 is returned.
            var index = GetLedIndex(element);
            if ((index >= 0) && (index < m_rgbLeds.Count))
            {
                return m_rgbLeds[index];
            }

            PriroraAssert.Assert(false, $"Invalid RgbLed index for {index} LED");

            return null;
        }

        /// <summary>
        /// Same two-step lookup as GetRgbLed, but over m_pushSwitches. Both the footswitch wrappers
        /// and every switch control use it. It returns null only when the resolved index falls
        /// outside the list.
        /// </summary>
        private TileInput GetSwitch(Uf1Element element)
        {
            var index = GetSwitchIndex(element);
            if ((index >= 0) && (index < m_pushSwitches.Count))
            {
                return m_pushSwitches[index];
            }

            PriroraAssert.Assert(false, $"Invalid Switch index for {index} LED");

            return null;
        }

        /// <summary>
        /// Maps an encoder element to its rotation input. It asserts that the index is below
        /// m_encoderDeltas.Count and then indexes directly, with no null fallback.
        /// </summary>
        private TileInput GetEncoderDelta(Uf1Element uf1Encoder)
        {
            var index = GetEncoderDeltaIndex(uf1Encoder);

            PriroraAssert.Assert(index < m_encoderDeltas.Count,
                $"Invalid encoder delta index for {uf1Encoder} encoder");

            return m_encoderDeltas[index];
        }

        /// <summary>
        /// Same pattern as GetEncoderDelta, over m_encoderTouches with indices from
        /// s_encoderTouchChainIndex.
        /// </summary>
        private TileInput GetEncoderTouch(Uf1Element uf1Encoder)
        {
            var index = GetEncoderTouchIndex(uf1Encoder);

            PriroraAssert.Assert(index < m_encoderTouches.Count,
                $"Invalid encoder delta index for {uf1Encoder} encoder");

            return m_encoderTouches[index];
        }

        /// <summary>
        /// Looks the element up in s_switchChainIndex. An element without an entry calls
        /// PriroraAssert.Fail and falls back to 0, which is footswitch A's slot.
        /// </summary>
        private int GetSwitchIndex(Uf1Element Uf1Element)
        {
            if (s_switchChainIndex.TryGetValue(Uf1Element, out var chainIndex))
            {
                return chainIndex;
            }

            PriroraAssert.Fail("Invalid element for UC1 GetSwitchIndex");

            return 0;
        }

        /// <summary>
        /// Looks the element up in s_rgbLedChainIndex. A missing element calls Fail and falls back
        /// to 0, the slot the table gives StripTop.
        /// </summary>
        private int GetLedIndex(Uf1Element uc1Led)
        {
            if (s_rgbLedChainIndex.TryGetValue(uc1Led, out var chainIndex))
            {
                return chainIndex;
            }

            PriroraAssert.Fail("Invalid element for UC1 GetLedIndex");

            return 0;
        }

        /// <summary>
        /// A missing element calls Fail and falls back to 0, the StripEncoder rotation input.
        /// </summary>
        private int GetEncoderDeltaIndex(Uf1Element uf1Encoder)
        {
            if (s_encoderDeltaChainIndex.TryGetValue(uf1Encoder, out var chainIndex))
            {
                return chainIndex;
            }

            PriroraAssert.Fail("Invalid element for UF1 GetEncoderDeltaIndex");

            return 0;
        }

        /// <summary>
        /// A missing element calls Fail and falls back to 0, the StripEncoder touch input. JogWheel
        /// is the one encoder element that would take this path.
        /// </summary>
        private int GetEncoderTouchIndex(Uf1Element uf1Encoder)
        {
            if (s_encoderTouchChainIndex.TryGetValue(uf1Encoder, out var chainIndex))
            {
                return chainIndex;
            }

            PriroraAssert.Fail("Invalid element for UF1 GetEncoderTouchIndex");

            return 0;
        }

        #endregion

        /// <summary>
        /// The input is clamped to 0 to 100, scaled to the tile's 0 to 127 (as the UF8 scales the
        /// same message) and rounded to a ushort. For example, 150 is treated as 100 and -5 as 0
        /// before scaling. The message carries a leading 0 followed by the same value three times.
        /// </summary>
        public sealed override void SetSurfaceIntensityPercentages(double surfaceIntensityPercentage)
        {
            // Worked values: 100 gives 127, and 10 gives 12.7, which rounds to 13. Clamping
            // happens before the multiply, so the product stays within 0 to 127 and the cast to
            // ushort cannot wrap.
            var percentage =
                (ushort) Math.Round(surfaceIntensityPercentage.RangeLimit(0, 100) * 1.27);

            // Each AddUShort appends one 16-bit field, four in total, and End closes the message
            // before it is queued.
            var msg = TxMessage.Allocate(MessageCodes.USB_SET_RGB_OEN);
            msg.AddUShort(0);
            msg.AddUShort(percentage);
            msg.AddUShort(percentage);
            msg.AddUShort(percentage);
            msg.End();

            // The label text always reads TileOen 0, whatever percentage the message carries.
            QueueForSend($"TileOen {((ushort) 0)}", msg, false);
        }

        protected override void PerformTileSpecificInit()
        {
            // Asks for the current state of the tile's controls using the Explicit request kind,
            // before the footswitch wrappers are initialised.
            GetControlStates(PriroraDevice.RequestControlStates.Explicit);

            // Both wrappers are created in the constructor, so they are non-null whenever this
            // override runs. They are initialised again each time it runs, not only the first
            // time.
            m_footswitchAInput.InitOnTileConnection();
            m_footswitchBInput.InitOnTileConnection();
        }

        #region BodyDetectTile overrides

        /// <summary>
        /// Extends the base resend with the two displays. The base part runs first, then the large
        /// display, then the small one.
        /// </summary>
        public override void Resend()
        {
            base.Resend();
            // Dispose(true) sets both display fields to null, so this override relies on not being
            // called after disposal.
            m_uf1LargeDisplay.ResendLatestValues();
            m_uf1SmallDisplay.ResendLatestValues();
        }

        /// <summary>
        /// The display wrappers are released only when managed resources may be disposed. The
        /// null-conditional calls plus nulling the fields make a second Dispose call skip them. The
        /// base class is disposed last in both paths.
        /// </summary>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
            {
                m_uf1LargeDisplay?.Dispose();
                m_uf1LargeDisplay = null;

                m_uf1SmallDisplay?.Dispose();
                m_uf1SmallDisplay = null;
            }

            base.Dispose(canDisposeManagedResources);
        }

        /// <summary>
        /// A new one-element list is built on every read, so a caller that changes it does not
        /// affect later reads. Module 0 is the only module listed, which matches the one index
        /// TryGetTileFirmwareFilename accepts.
        /// </summary>
        protected sealed override List<byte> FirmwareModuleIndexes => new List<byte>()
        {
            0
        };

        /// <summary>
        /// Only module index 0 is known. For it, the bare file name becomes a full path built from
        /// the executable's directory, a TileFirmware folder and the name, and the method returns
        /// true. Any other index asserts and returns false with a null name.
        /// </summary>
        protected override bool TryGetTileFirmwareFilename(byte moduleIndex, out string firmwareFilename)
        {
            if (moduleIndex == 0)
            {
                firmwareFilename = "UF1D070_XMOS.bin";
            }
            else
            {
                PriroraAssert.Fail($"Trying to get firmware filename for unknown module index {moduleIndex}");
                firmwareFilename = null;
                return false;
            }

            // Reached only for module 0. Here firmwareFilename still holds the bare name and is
            // overwritten with the combined path.
            firmwareFilename = Path.Combine(ProcessUtil.ExecutableDirectory, @"TileFirmware", firmwareFilename);
            return true;
        }

        #endregion

        #region Assigner Controls

        /// <summary>
        /// Make all the control wrappers used by this tile
        /// </summary>
        private void MakeControls()
        {
            // Runs first because the strip top switch and the four screen keys take displayers
            // from m_uf1SmallDisplay and m_uf1LargeDisplay. Those fields are still null until this
            // call.
            MakeDisplayControlsAndFunctions();

            // Footswitch A has no LED, so the LED argument is null. The input is the
            // FootswitchInput wrapper rather than the raw chain switch 0.
            AddPressModesAssignerControlCreator(
                new PressModesAssignerControlCreator(
                    this,
                    "Evratix.Uf1.FootSwitchA",
                    AssignerRegularity.Regular103,
                    TileRegular,
                    0,
                    m_footswitchAInput,
                    null));

            // Same as footswitch A, using the wrapper around chain switch 1.
            AddPressModesAssignerControlCreator(
                new PressModesAssignerControlCreator(
                    this,
                    "Evratix.Uf1.FootSwitchB",
                    AssignerRegularity.Regular103,
                    TileRegular,
                    0,
                    m_footswitchBInput,
                    null));

            #region Switches and Flags to the Left of Teh Strip

            #region StripLeftSwitch

            // Strip top switch: chain switch 24 with LED 0. Its state is also shown on the small
            // display through the named externalDisplayControl argument.
            AddPressModesAssignerControlCreator(
                new PressModesAssignerControlCreator(
                    this,
                    "Evratix.Uf1.Strip.TopSwitch",
                    AssignerRegularity.Regular103,
                    TileRegular,
                    0,
                    GetSwitch(Uf1Element.StripTop),
                    GetRgbLed(Uf1Element.StripTop),
                    externalDisplayControl: m_uf1SmallDisplay.TopSwitchStateDisplayer));
            #endregion

            #region LeftEncoder

            // We have a touch and a encoder position to display the encoder positions
            {
                // Push switch of the strip encoder, chain switch 8, with no LED. It is kept in a
                // local so it can receive the fine-adjust handler once the position control
                // exists.
                var encoderControl = new PressModesAssignerControlCreator(
                    this,
                    "Evratix.Uf1.Strip.Encoder.Switch",
                    AssignerRegularity.Regular103,
                    TileRegular,
                    0,
                    GetSwitch(Uf1Element.StripEncoder),
                    null);
                AddPressModesAssignerControlCreator(encoderControl);

                // Rotation from delta input 0, with no displayer. The last flag is true here and
                // for the four screen encoders, and false for the channel encoder and jog wheel.
                var positionControl = new EncoderPositionAssignerControl(
                    "Evratix.Uf1.Strip.Encoder.Position",
                    AssignerRegularity.Regular103,
                    TileRegular,
                    0,
                    GetEncoderDelta(Uf1Element.StripEncoder),
                    null,
                    null,
                    (IDisplayer)null,
                    false,
                    false,
                    false,
                    true);

                // Added as a control and also stored with StoreForTileFineAdjust. It is one of
                // five encoders stored this way: the strip encoder and the four screen encoders.
                AddControl(positionControl);
                StoreForTileFineAdjust(positionControl);
                // Input from the encoder's push switch also goes to a FineAdjustSwitchHandler
                // bound to this position control, alongside the switch's normal assigned handling.
                encoderControl.SetExtraParallelInputHandler(new FineAdjustSwitchHandler(positionControl));

                // Touch input 0, bound to positionControl. That binding is why the position
                // control is built before the touch control.
                AddControl(new EncoderTouchAssignerControl(
                    "Evratix.Uf1.Strip.Encoder.Touch",
                    AssignerRegularity.Regular103,
                    TileRegular,
                    0,
                    GetEncoderTouch(Uf1Element.StripEncoder),
                    positionControl));
            }
            #endregion


            #endregion

            #region Strip SoloSwitch, CutSwitch, SelectSwitch

            // Solo: switch 29 and LED 5. This creator and the next two use the default mode
            // arguments.
            AddPressModesAssignerControlCreator(
                new PressModesAssignerControlCreator(
                    this,
                    "Evratix.Uf1.Strip.SoloSwitch",
                    AssignerRegularity.Regular103,
                    TileRegular,
                    0,
                    GetSwitch(Uf1Element.Solo),
                    GetRgbLed(Uf1Element.Solo)));

            // Cut: switch 30 and LED 6.
            AddPressModesAssignerControlCreator(
                new PressModesAssignerControlCreator(
                    this,
                    "Evratix.Uf1.Strip.CutSwitch",
                    AssignerRegularity.Regular103,
                    TileRegular,
                    0,
                    GetSwitch(Uf1Element.Cut),
                    GetRgbLed(Uf1Element.Cut)));

            // Select: switch 31 and LED 7. These three take consecutive slots in both chains.
            AddPressModesAssignerControlCreator(
                new PressModesAssignerControlCreator(
                    this,
                    "Evratix.Uf1.Strip.SelectSwitch",
                    AssignerRegularity.Regular103,
                    TileRegular,
                    0,
                    GetSwitch(Uf1Element.Select),
                    GetRgbLed(Uf1Element.Select)));
            #endregion

            #region Strip Fader

            // Fader
            {
                // The only fader. The touch and position controls both use index 0, which matches
                // NumFaders.
                AddControl(new FaderTouchAssignerControl(
                    "Evratix.Uf1.Strip.Fader.Touch",
                    AssignerRegularity.Regular103,
                    TileRegular,
                    0,
                    m_faderTouches[0]));

                // The position control reads m_faderControllers[0], a separate list from the touch
                // list above.
                AddControl(new FaderPositionAssignerControl(
                    "Evratix.Uf1.Strip.Fader.Position",
                    AssignerRegularity.Regular103,
                    TileRegular,
                    0,
                    m_faderControllers[0]));
            }
            #endregion

            #region Strip FlipSwitch, MasterLockSwitch

            // Flip: switch 56 and LED 32. It and MasterLock come right after the unused switch
            // slot 55.
            AddPressModesAssignerControlCreator(
                new PressModesAssignerControlCreator(
                    this,
                    "Evratix.Uf1.Strip.FlipSwitch",
                    AssignerRegularity.Regular103,
                    TileRegular,
                    0,
                    GetSwitch(Uf1Element.Flip),
                    GetRgbLed(Uf1Element.Flip)));

            // MasterLock: switch 57 and LED 33.
            AddPressModesAssignerControlCreator(
                new PressModesAssignerControlCreator(
                    this,
                    "Evratix.Uf1.Strip.MasterLockSwitch",
                    AssignerRegularity.Regular103,
                    TileRegular,
                    0,
                    GetSwitch(Uf1Element.MasterLock),
                    GetRgbLed(Uf1Element.MasterLock)));
            #endregion

            #region Above Screen

            #region Screen Keys

            // Screen key 1: switch 25 and LED 1. The displayer argument counts from 1, so keys 1
            // to 4 use GetTopSwitchStateDisplayer(1) through (4).
            AddPressModesAssignerControlCreator(
                new PressModesAssignerControlCreator(
                    this,
                    "Evratix.Uf1.Screen.ScreenKey1Switch",
                    AssignerRegularity.Regular103,
                    TileRegular,
                    0,
                    GetSwitch(Uf1Element.ScreenKey1),
                    GetRgbLed(Uf1Element.ScreenKey1),
                    externalDisplayControl: m_uf1LargeDisplay.GetTopSwitchStateDisplayer(1)));

            // Screen key 2: switch 26, LED 2, displayer 2.
            AddPressModesAssignerControlCreator(
                new PressModesAssignerControlCreator(
                    this,
                    "Evratix.Uf1.Screen.ScreenKey2Switch",
                    AssignerRegularity.Regular103,
                    TileRegular,
                    0,
                    GetSwitch(Uf1Element.ScreenKey2),
                    GetRgbLed(Uf1Element.ScreenKey2),
                    externalDisplayControl: m_uf1LargeDisplay.GetTopSwitchStateDisplayer(2)));

            // Screen key 3: switch 27, LED 3, displayer 3.
            AddPressModesAssignerControlCreator(
                new PressModesAssignerControlCreator(
                    this,
                    "Evratix.Uf1.Screen.ScreenKey3Switch",
                    AssignerRegularity.Regular103,
                    TileRegular,
                    0,
                    GetSwitch(Uf1Element.ScreenKey3),
                    GetRgbLed(Uf1Element.ScreenKey3),
                    externalDisplayControl: m_uf1LargeDisplay.GetTopSwitchStateDisplayer(3)));

            // Screen key 4: switch 28, LED 4, displayer 4.
            AddPressModesAssignerControlCreator(
                new PressModesAssignerControlCreator(
                    this,
                    "Evratix.Uf1.Screen.ScreenKey4Switch",
                    AssignerRegularity.Regular103,
                    TileRegular,
                    0,
                    GetSwitch(Uf1Element.ScreenKey4),
                    GetRgbLed(Uf1Element.ScreenKey4),
                    externalDisplayControl: m_uf1LargeDisplay.GetTopSwitchStateDisplayer(4)));
            #endregion

            #region Screen Encoders

            // We have a touch and a encoder position to display the encoder positions
            foreach (var ctrlName in new[]
                         { Uf1Element.ScreenEncoder1, Uf1Element.ScreenEncoder2, Uf1Element.ScreenEncoder3, Uf1Element.ScreenEncoder4 })
            {
                // The enum member name is placed in the id, so ScreenEncoder1 gives
                // Evratix.Uf1.Screen.ScreenEncoder1.Switch. Renaming an enum member changes these
                // ids. The pushes are chain switches 9 to 12.
                var encoderControl = new PressModesAssignerControlCreator(
                    this,
                    $"Evratix.Uf1.Screen.{ctrlName}.Switch",
                    AssignerRegularity.Regular103,
                    TileRegular,
                    0,
                    GetSwitch(ctrlName),
                    null);
                AddPressModesAssignerControlCreator(encoderControl);

                // Delta inputs 1 to 4, with the same arguments as the strip encoder, including the
                // trailing true.
                var positionControl = new EncoderPositionAssignerControl(
                    $"Evratix.Uf1.Screen.{ctrlName}.Position",
                    AssignerRegularity.Regular103,
                    TileRegular,
                    0,
                    GetEncoderDelta(ctrlName),
                    null,
                    null,
                    (IDisplayer)null,
                    false,
                    false,
                    false,
                    true);

                AddControl(positionControl);
                // Together with the strip encoder this makes the five encoders stored for tile
                // fine adjust.
                StoreForTileFineAdjust(positionControl);
                encoderControl.SetExtraParallelInputHandler(new FineAdjustSwitchHandler(positionControl));

                // Touch inputs 1 to 4, each bound to the position control built in the same loop
                // pass.
                AddControl(new EncoderTouchAssignerControl(
                    $"Evratix.Uf1.Screen.{ctrlName}.Touch",
                    AssignerRegularity.Regular103,
                    TileRegular,
                    0,
                    GetEncoderTouch(ctrlName),
                    positionControl));
            }
            #endregion

            #endregion

            // Channel encoder and stuff after
            {
                // Channel encoder push: chain switch 13, no LED. It is kept in a local so the
                // handler can be attached once channelPosition exists.
                var channelPush = new PressModesAssignerControlCreator(
                    this,
                    "Evratix.Uf1.Channel.Encoder.Switch",
                    AssignerRegularity.Regular103,
                    TileRegular,
                    0,
                    GetSwitch(Uf1Element.ChannelEncoder),
                    null);
                AddPressModesAssignerControlCreator(channelPush);

                {
                    // Unlike the other encoders, the channel encoder clears the last flag (the
                    // written control has no LSB option). It is not passed to
                    // StoreForTileFineAdjust, although its push still gets a FineAdjustSwitchHandler.
                    var channelPosition = new EncoderPositionAssignerControl(
                        "Evratix.Uf1.Channel.Encoder.Position",
                        AssignerRegularity.Regular103,
                        TileRegular,
                        0,
                        GetEncoderDelta(Uf1Element.ChannelEncoder),
                        null,
                        null,
                        (IDisplayer)null,
                        false,
                        false,
                        false);
                    AddControl(channelPosition);
                    channelPush.SetExtraParallelInputHandler(new FineAdjustSwitchHandler(channelPosition));

                    // Touch input 5, bound to channelPosition, which was built just before it.
                    AddControl(new EncoderTouchAssignerControl(
                        "Evratix.Uf1.Channel.Encoder.Touch",
                        AssignerRegularity.Regular103,
                        TileRegular,
                        0,
                        GetEncoderTouch(Uf1Element.ChannelEncoder),
                        channelPosition));

                    #region General Switches VPotModeSwitch, FiveToEightSwitch, Prev/Next PageSwitch, Prev/NextBankSwitch, ControlRoomSwitch, ScrubShuttleSwitch

                    // VPotMode uses the Flip (plain press) mode with default LED flags and delay.
                    // ControlRoom is set up the same way, and the other general switches use the
                    // creator defaults.
                    AddPressModesAssignerControlCreator(
                        new PressModesAssignerControlCreator(
                            this,
                            "Evratix.Uf1.General.VpotModeSwitch",
                            AssignerRegularity.Regular103,
                            TileRegular,
                            0,
                            GetSwitch(Uf1Element.VPotMode),
                            GetRgbLed(Uf1Element.VPotMode),
                            PressModesAssignerControlCreator.Modes.Flip,
                            default(LedAssignerOutputHandler.Flags),
                            default(PressModesAssignerControlCreator.DelayTime)));

                    // FiveToEight: switch 34 and LED 10, with the creator's default mode.
                    AddPressModesAssignerControlCreator(
                        new PressModesAssignerControlCreator(
                            this,
                            "Evratix.Uf1.General.FiveToEightSwitch",
                            AssignerRegularity.Regular103,
                            TileRegular,
                            0,
                            GetSwitch(Uf1Element.FiveToEight),
                            GetRgbLed(Uf1Element.FiveToEight)));

                    // PrevPage: switch 36 and LED 12.
                    AddPressModesAssignerControlCreator(
                        new PressModesAssignerControlCreator(
                            this,
                            "Evratix.Uf1.General.PrevPageSwitch",
                            AssignerRegularity.Regular103,
                            TileRegular,
                            0,
                            GetSwitch(Uf1Element.PrevPage),
                            GetRgbLed(Uf1Element.PrevPage)));

                    // NextPage: switch 38 and LED 14.
                    AddPressModesAssignerControlCreator(
                        new PressModesAssignerControlCreator(
                            this,
                            "Evratix.Uf1.General.NextPageSwitch",
                            AssignerRegularity.Regular103,
                            TileRegular,
                            0,
                            GetSwitch(Uf1Element.NextPage),
                            GetRgbLed(Uf1Element.NextPage)));

                    // PrevBank: switch 33 and LED 9. The bank and page switches alternate in the
                    // chain, so the order of these calls does not follow the index order.
                    AddPressModesAssignerControlCreator(
                        new PressModesAssignerControlCreator(
                            this,
                            "Evratix.Uf1.General.PrevBankSwitch",
                            AssignerRegularity.Regular103,
                            TileRegular,
                            0,
                            GetSwitch(Uf1Element.PrevBank),
                            GetRgbLed(Uf1Element.PrevBank)));

                    // NextBank: switch 35 and LED 11.
                    AddPressModesAssignerControlCreator(
                        new PressModesAssignerControlCreator(
                            this,
                            "Evratix.Uf1.General.NextBankSwitch",
                            AssignerRegularity.Regular103,
                            TileRegular,
                            0,
                            GetSwitch(Uf1Element.NextBank),
                            GetRgbLed(Uf1Element.NextBank)));

                    // ControlRoom: switch 37 and LED 13.
                    AddPressModesAssignerControlCreator(
                        new PressModesAssignerControlCreator(
                            this,
                            "Evratix.Uf1.General.ControlRoomSwitch",
                            AssignerRegularity.Regular103,
                            TileRegular,
                            0,
                            GetSwitch(Uf1Element.ControlRoom),
                            GetRgbLed(Uf1Element.ControlRoom),
                            PressModesAssignerControlCreator.Modes.Flip,
                            default(LedAssignerOutputHandler.Flags),
                            default(PressModesAssignerControlCreator.DelayTime)));

                    // ScrubShuttle: switch 39 and LED 15, the last of the general group.
                    AddPressModesAssignerControlCreator(
                        new PressModesAssignerControlCreator(
                            this,
                            "Evratix.Uf1.General.ScrubShuttleSwitch",
                            AssignerRegularity.Regular103,
                            TileRegular,
                            0,
                            GetSwitch(Uf1Element.ScrubShuttle),
                            GetRgbLed(Uf1Element.ScrubShuttle)));
                    #endregion

                    #region Cursor Pad

                    // The cursor pad takes switches 40 to 44 and LEDs 16 to 20, in the order Up,
                    // Left, Ok, Right, Down.
                    AddPressModesAssignerControlCreator(
                        new PressModesAssignerControlCreator(
                            this,
                            "Evratix.Uf1.Cursor.UpSwitch",
                            AssignerRegularity.Regular103,
                            TileRegular,
                            0,
                            GetSwitch(Uf1Element.Up),
                            GetRgbLed(Uf1Element.Up)));

                    // Left: switch 41 and LED 17.
                    AddPressModesAssignerControlCreator(
                        new PressModesAssignerControlCreator(
                            this,
                            "Evratix.Uf1.Cursor.LeftSwitch",
                            AssignerRegularity.Regular103,
                            TileRegular,
                            0,
                            GetSwitch(Uf1Element.Left),
                            GetRgbLed(Uf1Element.Left)));

                    // Ok: switch 42 and LED 18.
                    AddPressModesAssignerControlCreator(
                        new PressModesAssignerControlCreator(
                            this,
                            "Evratix.Uf1.Cursor.OkSwitch",
                            AssignerRegularity.Regular103,
                            TileRegular,
                            0,
                            GetSwitch(Uf1Element.Ok),
                            GetRgbLed(Uf1Element.Ok)));

                    // Right: switch 43 and LED 19.
                    AddPressModesAssignerControlCreator(
                        new PressModesAssignerControlCreator(
                            this,
                            "Evratix.Uf1.Cursor.RightSwitch",
                            AssignerRegularity.Regular103,
                            TileRegular,
                            0,
                            GetSwitch(Uf1Element.Right),
                            GetRgbLed(Uf1Element.Right)));

                    // Down: switch 44 and LED 20. Switch slots 45 to 47 and LEDs 21 to 23 that
                    // follow are left unbound.
                    AddPressModesAssignerControlCreator(
                        new PressModesAssignerControlCreator(
                            this,
                            "Evratix.Uf1.Cursor.DownSwitch",
                            AssignerRegularity.Regular103,
                            TileRegular,
                            0,
                            GetSwitch(Uf1Element.Down),
                            GetRgbLed(Uf1Element.Down)));
                    #endregion

                    #region Jog wheel outside the cursor pad. It has a left, right, clockwise, anticlockwise
                    // when turned just like the encoders, but it doesn't have a touch nor a switch.
                    AddControl(new EncoderPositionAssignerControl(
                        "Evratix.Uf1.JogWheel.Encoder.Position",
                        AssignerRegularity.Regular103,
                        TileRegular,
                        0,
                        GetEncoderDelta(Uf1Element.JogWheel),
                        null,
                        null,
                        (IDisplayer)null,
                        false,
                        false,
                        false,
                        false));
                    #endregion

                    #region Prev/Next Switch, Rewind/Forward/Stop/Play/Record Switches
                    // PrevOff: switch 48 and LED 24. The transport group runs in order up to Shift
                    // at switch 54 and LED 30, then Rewind to Record at switches 58 to 62 and LEDs
                    // 34 to 38.
                    AddPressModesAssignerControlCreator(
                        new PressModesAssignerControlCreator(
                            this,
                            "Evratix.Uf1.Transport.PrevOffSwitch",
                            AssignerRegularity.Regular103,
                            TileRegular,
                            0,
                            GetSwitch(Uf1Element.PrevOff),
                            GetRgbLed(Uf1Element.PrevOff)));

                    // NextRead: switch 49 and LED 25.
                    AddPressModesAssignerControlCreator(
                        new PressModesAssignerControlCreator(
                            this,
                            "Evratix.Uf1.Transport.NextReadSwitch",
                            AssignerRegularity.Regular103,
                            TileRegular,
                            0,
                            GetSwitch(Uf1Element.NextRead),
                            GetRgbLed(Uf1Element.NextRead)));

                    // LoopWrt element: switch 50 and LED 26.
                    AddPressModesAssignerControlCreator(
                        new PressModesAssignerControlCreator(
                            this,
                            "Evratix.Uf1.Transport.LoopSwitch",
                            AssignerRegularity.Regular103,
                            TileRegular,
                            0,
                            GetSwitch(Uf1Element.LoopWrt),
                            GetRgbLed(Uf1Element.LoopWrt)));

                    // MetronomeTrim: switch 51 and LED 27.
                    AddPressModesAssignerControlCreator(
                        new PressModesAssignerControlCreator(
                            this,
                            "Evratix.Uf1.Transport.MetronomeTrimSwitch",
                            AssignerRegularity.Regular103,
                            TileRegular,
                            0,
                            GetSwitch(Uf1Element.MetronomeTrim),
                            GetRgbLed(Uf1Element.MetronomeTrim)));

                    // OneLtch: switch 52 and LED 28.
                    AddPressModesAssignerControlCreator(
                        new PressModesAssignerControlCreator(
                            this,
                            "Evratix.Uf1.Transport.OneLtchSwitch",
                            AssignerRegularity.Regular103,
                            TileRegular,
                            0,
                            GetSwitch(Uf1Element.OneLtch),
                            GetRgbLed(Uf1Element.OneLtch)));

                    // TwoTch: switch 53 and LED 29.
                    AddPressModesAssignerControlCreator(
                        new PressModesAssignerControlCreator(
                            this,
                            "Evratix.Uf1.Transport.TwoTchSwitch",
                            AssignerRegularity.Regular103,
                            TileRegular,
                            0,
                            GetSwitch(Uf1Element.TwoTch),
                            GetRgbLed(Uf1Element.TwoTch)));

                    // Shift: switch 54 and LED 30, the last switch before the unused slot 55.
                    AddPressModesAssignerControlCreator(
                        new PressModesAssignerControlCreator(
                            this,
                            "Evratix.Uf1.Transport.ShiftSwitch",
                            AssignerRegularity.Regular103,
                            TileRegular,
                            0,
                            GetSwitch(Uf1Element.Shift),
                            GetRgbLed(Uf1Element.Shift)));

                    // Rewind: switch 58 and LED 34.
                    AddPressModesAssignerControlCreator(
                        new PressModesAssignerControlCreator(
                            this,
                            "Evratix.Uf1.Transport.RewindSwitch",
                            AssignerRegularity.Regular103,
                            TileRegular,
                            0,
                            GetSwitch(Uf1Element.Rewind),
                            GetRgbLed(Uf1Element.Rewind)));

                    // Forward: switch 59 and LED 35.
                    AddPressModesAssignerControlCreator(
                        new PressModesAssignerControlCreator(
                            this,
                            "Evratix.Uf1.Transport.ForwardSwitch",
                            AssignerRegularity.Regular103,
                            TileRegular,
                            0,
                            GetSwitch(Uf1Element.Forward),
                            GetRgbLed(Uf1Element.Forward)));

                    // Stop: switch 60 and LED 36.
                    AddPressModesAssignerControlCreator(
                        new PressModesAssignerControlCreator(
                            this,
                            "Evratix.Uf1.Transport.StopSwitch",
                            AssignerRegularity.Regular103,
                            TileRegular,
                            0,
                            GetSwitch(Uf1Element.Stop),
                            GetRgbLed(Uf1Element.Stop)));

                    // Play: switch 61 and LED 37.
                    AddPressModesAssignerControlCreator(
                        new PressModesAssignerControlCreator(
                            this,
                            "Evratix.Uf1.Transport.PlaySwitch",
                            AssignerRegularity.Regular103,
                            TileRegular,
                            0,
                            GetSwitch(Uf1Element.Play),
                            GetRgbLed(Uf1Element.Play)));

                    // Record: switch 62 and LED 38, the last slot of both chains.
                    AddPressModesAssignerControlCreator(
                        new PressModesAssignerControlCreator(
                            this,
                            "Evratix.Uf1.Transport.RecordSwitch",
                            AssignerRegularity.Regular103,
                            TileRegular,
                            0,
                            GetSwitch(Uf1Element.Record),
                            GetRgbLed(Uf1Element.Record)));
                    #endregion

                    // Created after the five StoreForTileFineAdjust calls above. It carries the
                    // same Regular103 range and TileRegular as the other controls.
                    MakeTileFineAdjustTriggerControl(
                        "Evratix.Uf1.FineAdjustTrigger",
                        AssignerRegularity.Regular103,
                        TileRegular);
                }
            }
        }

        #endregion

        #region Displays

        private void MakeDisplayControlsAndFunctions()
        {
            // Display index 0 is the 480x272 panel and index 1 is the 128x160 panel. This follows
            // the order of the AddQuanoVias calls in the constructor, so swapping those calls
            // would swap the displays.
            m_uf1LargeDisplay = new Uf1LargeDisplay(this, QuanoViaAtIndex(0), AssignerRegularity.Regular103, TileRegular);
            // Both wrappers receive this tile's regularity value, as every assigner control in
            // MakeControls does.
            m_uf1SmallDisplay = new Uf1SmallDisplay(this, QuanoViaAtIndex(1), AssignerRegularity.Regular103, TileRegular);
        }
        #endregion

        #region Footswitch
        /// <summary>
        /// Called from the constructor after AddSwitches, because GetSwitch indexes m_pushSwitches.
        /// Chain switches 0 and 1 become the A and B wrappers, each with a fixed name.
        /// </summary>
        private void MakeFootswitchWrappers()
        {
            m_footswitchAInput = new FootswitchInput(GetSwitch(Uf1Element.FootSwitchA), "FootswitchA");
            m_footswitchBInput = new FootswitchInput(GetSwitch(Uf1Element.FootSwitchB), "FootswitchB");
        }
        #endregion

        #region TestMode Functions

        private void MakeTestFunctions()
        {
            // One process-wide TestMode instance. Each Uf1Tile adds its own full set of functions
            // to it, and the sets differ only in the TileRegular value.
            var testMode = Singleton<TestMode>.Instance;

            // Test ids mirror the control ids, with TestPushSwitchFunction inserted. Each call
            // passes the Regular103 range, this tile's value and 0.
            testMode.AddFunction(new TestPushSwitchFunction(
                "Evratix.Uf1.TestPushSwitchFunction.FootSwitchA",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            testMode.AddFunction(new TestPushSwitchFunction(
                "Evratix.Uf1.TestPushSwitchFunction.FootSwitchB",
                AssignerRegularity.Regular103,
                TileRegular,
                0));

            testMode.AddFunction(new TestPushSwitchFunction(
                "Evratix.Uf1.Strip.TestPushSwitchFunction.TopSwitch",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            // Each encoder test function also makes its .Switch and .Touch functions (the written
            // function takes no flags for them), the jog wheel's too, though it has neither.
            testMode.AddFunction(new TestEncoderAndFlagFunction(
                "Evratix.Uf1.Strip.TestEncoderFunction",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            testMode.AddFunction(new TestPushSwitchFunction(
                "Evratix.Uf1.Strip.TestPushSwitchFunction.SoloSwitch",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            testMode.AddFunction(new TestPushSwitchFunction(
                "Evratix.Uf1.Strip.TestPushSwitchFunction.CutSwitch",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            testMode.AddFunction(new TestPushSwitchFunction(
                "Evratix.Uf1.Strip.TestPushSwitchFunction.SelectSwitch",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            // The fader test passes null and true as two extra arguments that the switch tests do
            // not take.
            testMode.AddFunction(new TestFaderAndMetersFunction(
                "Evratix.Uf1.Strip.TestFaderFunction",
                AssignerRegularity.Regular103,
                TileRegular,
                0,
                null,
                true));
            testMode.AddFunction(new TestPushSwitchFunction(
                "Evratix.Uf1.Strip.TestPushSwitchFunction.FlipSwitch",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            testMode.AddFunction(new TestPushSwitchFunction(
                "Evratix.Uf1.Strip.TestPushSwitchFunction.MasterLockSwitch",
                AssignerRegularity.Regular103,
                TileRegular,
                0));

            testMode.AddFunction(new TestPushSwitchFunction(
                "Evratix.Uf1.Screen.TestPushSwitchFunction.ScreenKey1Switch",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            // Screen keys and screen encoders are registered interleaved, key n then encoder n,
            // for n from 1 to 4.
            testMode.AddFunction(new TestEncoderAndFlagFunction(
                "Evratix.Uf1.Screen.TestEncoderFunction.Encoder1",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            testMode.AddFunction(new TestPushSwitchFunction(
                "Evratix.Uf1.Screen.TestPushSwitchFunction.ScreenKey2Switch",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            testMode.AddFunction(new TestEncoderAndFlagFunction(
                "Evratix.Uf1.Screen.TestEncoderFunction.Encoder2",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            testMode.AddFunction(new TestPushSwitchFunction(
                "Evratix.Uf1.Screen.TestPushSwitchFunction.ScreenKey3Switch",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            testMode.AddFunction(new TestEncoderAndFlagFunction(
                "Evratix.Uf1.Screen.TestEncoderFunction.Encoder3",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            testMode.AddFunction(new TestPushSwitchFunction(
                "Evratix.Uf1.Screen.TestPushSwitchFunction.ScreenKey4Switch",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            testMode.AddFunction(new TestEncoderAndFlagFunction(
                "Evratix.Uf1.Screen.TestEncoderFunction.Encoder4",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            // Channel encoder test, registered after the four screen encoders and before the
            // general switches.
            testMode.AddFunction(new TestEncoderAndFlagFunction(
                "Evratix.Uf1.Channel.TestEncoderFunction.Encoder",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            testMode.AddFunction(new TestEncoderAndFlagFunction(
                "Evratix.Uf1.JogWheel.TestEncoderFunction.Encoder",
                AssignerRegularity.Regular103,
                TileRegular,
                0));

            // The general, cursor and transport switch tests follow in the same order as their
            // controls in MakeControls.
            testMode.AddFunction(new TestPushSwitchFunction(
                "Evratix.Uf1.General.TestPushSwitchFunction.VpotModeSwitch",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            testMode.AddFunction(new TestPushSwitchFunction(
                "Evratix.Uf1.General.TestPushSwitchFunction.FiveToEightSwitch",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            testMode.AddFunction(new TestPushSwitchFunction(
                "Evratix.Uf1.General.TestPushSwitchFunction.PrevPageSwitch",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            testMode.AddFunction(new TestPushSwitchFunction(
                "Evratix.Uf1.General.TestPushSwitchFunction.NextPageSwitch",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            testMode.AddFunction(new TestPushSwitchFunction(
                "Evratix.Uf1.General.TestPushSwitchFunction.PrevBankSwitch",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            testMode.AddFunction(new TestPushSwitchFunction(
                "Evratix.Uf1.General.TestPushSwitchFunction.NextBankSwitch",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            testMode.AddFunction(new TestPushSwitchFunction(
                "Evratix.Uf1.General.TestPushSwitchFunction.ControlRoomSwitch",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            testMode.AddFunction(new TestPushSwitchFunction(
                "Evratix.Uf1.General.TestPushSwitchFunction.ScrubShuttleSwitch",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            testMode.AddFunction(new TestPushSwitchFunction(
                "Evratix.Uf1.Cursor.TestPushSwitchFunction.UpSwitch",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            testMode.AddFunction(new TestPushSwitchFunction(
                "Evratix.Uf1.Cursor.TestPushSwitchFunction.LeftSwitch",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            testMode.AddFunction(new TestPushSwitchFunction(
                "Evratix.Uf1.Cursor.TestPushSwitchFunction.OkSwitch",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            testMode.AddFunction(new TestPushSwitchFunction(
                "Evratix.Uf1.Cursor.TestPushSwitchFunction.RightSwitch",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            testMode.AddFunction(new TestPushSwitchFunction(
                "Evratix.Uf1.Cursor.TestPushSwitchFunction.DownSwitch",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            testMode.AddFunction(new TestPushSwitchFunction(
                "Evratix.Uf1.Transport.TestPushSwitchFunction.PrevOffSwitch",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            testMode.AddFunction(new TestPushSwitchFunction(
                "Evratix.Uf1.Transport.TestPushSwitchFunction.NextReadSwitch",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            testMode.AddFunction(new TestPushSwitchFunction(
                "Evratix.Uf1.Transport.TestPushSwitchFunction.LoopSwitch",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            testMode.AddFunction(new TestPushSwitchFunction(
                "Evratix.Uf1.Transport.TestPushSwitchFunction.MetronomeTrimSwitch",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            testMode.AddFunction(new TestPushSwitchFunction(
                "Evratix.Uf1.Transport.TestPushSwitchFunction.OneLtchSwitch",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            testMode.AddFunction(new TestPushSwitchFunction(
                "Evratix.Uf1.Transport.TestPushSwitchFunction.TwoTchSwitch",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            testMode.AddFunction(new TestPushSwitchFunction(
                "Evratix.Uf1.Transport.TestPushSwitchFunction.ShiftSwitch",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            testMode.AddFunction(new TestPushSwitchFunction(
                "Evratix.Uf1.Transport.TestPushSwitchFunction.RewindSwitch",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            testMode.AddFunction(new TestPushSwitchFunction(
                "Evratix.Uf1.Transport.TestPushSwitchFunction.ForwardSwitch",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            testMode.AddFunction(new TestPushSwitchFunction(
                "Evratix.Uf1.Transport.TestPushSwitchFunction.StopSwitch",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            testMode.AddFunction(new TestPushSwitchFunction(
                "Evratix.Uf1.Transport.TestPushSwitchFunction.PlaySwitch",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            testMode.AddFunction(new TestPushSwitchFunction(
                "Evratix.Uf1.Transport.TestPushSwitchFunction.RecordSwitch",
                AssignerRegularity.Regular103,
                TileRegular,
                0));
            // The last registration, and the only one with an extra trailing argument, 1.
            testMode.AddFunction(new TestPushSwitchFunctionWithExtraLeds(
                "Evratix.Uf1.Screen.TestPushSwitchFunction.BorderTest",
                AssignerRegularity.Regular103,
                TileRegular,
                0,
                1));
        }

        #endregion

        #region IHibernates

        /// <summary>
        /// Explicit implementation: inside it, the simple name SetHibernation binds to a class
        /// member rather than back to this interface method, so the call does not recurse.
        /// </summary>
        void IHibernates.SetHibernation(HibernationState hibernationState)
        {
            SetHibernation(hibernationState);
        }

        #endregion

        #region IEmulatesHidKeyboard

        /// <summary>
        /// Forwards the keyboard state to the inherited sender. Because it is an explicit
        /// implementation, it is reachable only through an IEmulatesHidKeyboard reference.
        /// </summary>
        void IEmulatesHidKeyboard.SendKeyStateToDevice(PriroraDeviceKeyboardState keyCombo)
        {
            SendKeyStateToDevice(keyCombo);
        }

        #endregion

        #region IEmulatesMediaKeys

        /// <summary>
        /// Passes the volume and transport values through unchanged to the inherited media-key
        /// sender.
        /// </summary>
        void IEmulatesMediaKeys.SendMediaKeyToDevice(MediaKeysVolume mkVolume, MediaKeysTransport mkTransport)
        {
            SendMediaKeyToDevice(mkVolume, mkTransport);
        }

        #endregion

        #region IEmulatesHidMouse

        /// <summary>
        /// Forwards the mouse state to the inherited sender, in the same way as the keyboard path.
        /// </summary>
        void IEmulatesHidMouse.SendMouseStateToDevice(PriroraDeviceMouseState mouseState)
        {
            SendMouseStateToDevice(mouseState);
        }

        #endregion
    }
}
