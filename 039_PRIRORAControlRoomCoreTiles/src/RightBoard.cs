/*
 * Describes one sub-tile with 32 switches, 32 RGB LEDs, one encoder and no faders, and builds its
 * assigner controls and test-mode functions. Each control is an Element value, mapped to a switch
 * position through s_switchIndex and to an LED position through s_ledIndex. The constructor first
 * reports the input and output counts through the supplied callbacks, then builds controls and
 * test functions in Element declaration order. The encoder is the one element handled differently:
 * it gets a momentary press control with no LED, a position control and a touch control linked to
 * that position control.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.DravaTra;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Tiles
{
    public sealed class RightBoard : EvratixSubTile
    {
        /// <summary>
        /// Hides the base SubTileId, so reading it through a EvratixSubTile reference gives the
        /// base value, not 5.
        /// </summary>
        public new const int SubTileId = 5;

        /// <summary>
        /// Enum.GetValues returns these in declared order, which sets the order controls and test
        /// functions are added; Encoder is the only member without an LED.
        /// </summary>
        private enum Element
        {
            VPot,
            SoftKey1,
            SoftKey2,
            SoftKey3,
            SoftKey4,
            SoftKey5,
            Pan,
            Fine,
            NormClear,
            RecAll,
            AutoZero,
            Encoder,
            Nav,
            Nudge,
            Focus,
            BankLeft,
            BankRight,
            Up,
            Left,
            Ok,
            Right,
            Down
        }

        /// <summary>
        /// LED positions run downward from 31 (VPot) to 18 (Focus), then from 15 (BankLeft) to 9
        /// (Down); positions 16, 17 and 0 to 8 are not used by any element.
        /// </summary>
        private static readonly Dictionary<Element, int> s_ledIndex = new Dictionary<Element, int>
        {
            {Element.VPot, 31},
            {Element.SoftKey1, 30},
            {Element.SoftKey2, 29},
            {Element.SoftKey3, 28},
            {Element.SoftKey4, 27},
            {Element.SoftKey5, 26},
            {Element.Pan, 25},
            {Element.Fine, 24},
            {Element.NormClear, 23},
            {Element.RecAll, 22},
            {Element.AutoZero, 21},
            {Element.Nav, 20},
            {Element.Nudge, 19},
            {Element.Focus, 18},
            {Element.BankLeft, 15},
            {Element.BankRight, 14},
            {Element.Up, 13},
            {Element.Left, 12},
            {Element.Ok, 11},
            {Element.Right, 10},
            {Element.Down, 9}
        };

        /// <summary>
        /// Switch positions run upward from 8 (VPot) to 22 (Encoder), then from 24 (BankLeft) to 30
        /// (Down); 23, 31 and 0 to 7 are not used, though NumSwitches reserves 32.
        /// </summary>
        private static readonly Dictionary<Element, int> s_switchIndex = new Dictionary<Element, int>
        {
            {Element.VPot, 8},
            {Element.SoftKey1, 9},
            {Element.SoftKey2, 10},
            {Element.SoftKey3, 11},
            {Element.SoftKey4, 12},
            {Element.SoftKey5, 13},
            {Element.Pan, 14},
            {Element.Fine, 15},
            {Element.NormClear, 16},
            {Element.RecAll, 17},
            {Element.AutoZero, 18},
            {Element.Nav, 19},
            {Element.Nudge, 20},
            {Element.Focus, 21},
            {Element.Encoder, 22},
            {Element.BankLeft, 24},
            {Element.BankRight, 25},
            {Element.Up, 26},
            {Element.Left, 27},
            {Element.Ok, 28},
            {Element.Right, 29},
            {Element.Down, 30}
        };

        public override int NumSwitches => 32;

        public override int NumRgbLeds => 32;

        public override int NumEncoders => 1;

        public override int NumFaders => 0;

        public RightBoard(
            EvratixTile device,
            int nucleusXRegular,
            int switchOffset,
            int ledOffset,
            int encoderOffset,
            int faderOffset,
            AddSwitchesFunc addSwitches,
            AddEncodersFunc addEncoders,
            AddFadersFunc addFaders,
            AddRgbledsFunc addRgbLeds)
            : base(device, switchOffset, ledOffset, encoderOffset, faderOffset)
        {
            // The counts are reported before MakeControls looks up any switch, LED or encoder
            // input.
            addSwitches(NumSwitches);
            addEncoders(NumEncoders);
            addRgbLeds(NumRgbLeds);
            addFaders(NumFaders);

            MakeControls(device, nucleusXRegular);

            MakeTestFunctions(device, nucleusXRegular);
        }

        protected override void MakeControls(EvratixTile device, int nucleusXRegular)
        {
            foreach (Element element in Enum.GetValues(typeof(Element)))
            {
                // The encoder gets three controls sharing the name prefix, for example
                // Logitonix.RightTile.Encoder.Switch, .Position and .Touch.
                if (element == Element.Encoder)
                {
                    string name = $"Logitonix.RightTile.{element}";
                    PressModesAssignerControlCreator pmac = new PressModesAssignerControlCreator(device,
                        name + ".Switch", AssignerRegularity.Regular,
                        nucleusXRegular, 0, GetSwitch(Element.Encoder), null, PressModesAssignerControlCreator.Modes.Momentary,
                        LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.Ms500);
                    // The press control passes null for its LED, so GetLed is never called for
                    // Encoder, which has no entry in s_ledIndex.
                    device.AddPressModesAssignerControlCreator(pmac);

                    var pac = new EncoderPositionAssignerControl(name + ".Position",
                        AssignerRegularity.Regular,
                        nucleusXRegular, 0, GetEncoderDelta(Element.Encoder), null);
                    device.AddControl(pac);
                    // The touch control is given the position control pac, linking the two.
                    device.AddControl(new EncoderTouchAssignerControl(name + ".Touch",
                        AssignerRegularity.Regular, nucleusXRegular, 0,
                        GetEncoderTouch(Element.Encoder), pac));
                }
                else
                {
                    // All other buttons are plain presses (Flip) and light their LED from s_ledIndex.
                    device.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(device,
                        $"Logitonix.RightTile.{element}.Switch", AssignerRegularity.Regular,
                        nucleusXRegular, 0, GetSwitch(element), GetLed(element), PressModesAssignerControlCreator.Modes.Flip,
                        LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.Ms500));
                }
            }
        }

        protected override void MakeTestFunctions(EvratixTile device, int nucleusXRegular)
        {
            var tm = Singleton<TestMode>.Instance;

            // Adds one test function per element, 22 in all; all names use the
            // TestPushSwitchFunction prefix, but only Encoder gets a TestEncoderAndFlagFunction.
            foreach (Element element in Enum.GetValues(typeof(Element)))
            {
                if (element == Element.Encoder)
                {
                    tm.AddFunction(new TestEncoderAndFlagFunction(
                        $"Logitonix.RightTile.TestPushSwitchFunction.{element}",
                        AssignerRegularity.Regular, nucleusXRegular, 0));
                }
                else
                {
                    tm.AddFunction(new TestPushSwitchFunction(
                        $"Logitonix.RightTile.TestPushSwitchFunction.{element}",
                        AssignerRegularity.Regular, nucleusXRegular, 0));
                }
            }
        }

        private RgbLed GetLed(Element element)
        {
            // Example: Element.Pan maps to LED index 25, so GetLedChain(25) is returned.
            int ledIndex = GetLedIndex(element);
            return GetLedChain(ledIndex);
        }

        private TileInput GetSwitch(Element element)
        {
            // Example: Element.Down maps to switch index 30, and Element.Encoder to 22.
            int switchIndex = GetSwitchIndex(element);
            return GetSwitchChain(switchIndex);
        }

        private TileInput GetEncoderDelta(Element element)
        {
            // Only the encoder has an encoder input; any other element fails the assertion.
            PriroraAssert.Assert(element == Element.Encoder, $"Unable to get EncoderIndex for element {element}");

            var encoderIndex = GetEncoderIndex(element);
            return GetEncoderDeltaChain(encoderIndex);
        }

        private TileInput GetEncoderTouch(Element element)
        {
            PriroraAssert.Assert(element == Element.Encoder, $"Unable to get EncoderIndex for element {element}");

            var encoderIndex = GetEncoderIndex(element);
            return GetEncoderTouchChain(encoderIndex);
        }

        private static int GetLedIndex(Element element)
        {
            // An element missing from the table (only Encoder, for LEDs) trips the assertion and
            // falls back to index 0.
            if (s_ledIndex.TryGetValue(element, out var index))
                return index;

            PriroraAssert.Assert(false, "GetLedIndex - unknown element.");
            return 0;
        }

        private static int GetSwitchIndex(Element element)
        {
            if (s_switchIndex.TryGetValue(element, out var index))
                return index;

            PriroraAssert.Assert(false, "GetSwitchIndex - unknown element.");
            return 0;
        }

        private int GetEncoderIndex(Element element)
        {
            PriroraAssert.Assert(element == Element.Encoder, $"Unable to get EncoderIndex for element {element}");
            // With a single encoder, its index is always 0.
            return 0;
        }
    }
}
