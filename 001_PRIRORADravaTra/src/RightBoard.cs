/*
 * Describes the right-hand board of a tile as a fixed set of named elements. Two static tables tie
 * each element to a switch index, and every element except the encoder to an LED index. The
 * constructor first registers the board's switch, encoder, LED and fader counts with the device,
 * then walks every element in declaration order to build assigner controls and test-mode
 * functions. Plain elements become a press-mode control that pairs a switch with its LED. The
 * single encoder instead gets a press-mode control on its built-in switch plus position and touch
 * controls. Indexes become inputs and LEDs through the base class's chain accessors, and the
 * offsets passed to the constructor go to that base class.
 */
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DravaTra
{
    /// <summary>
    /// Right-hand sub-tile of a Evratix tile. It maps each named element to fixed switch, LED and
    /// encoder indexes within the offsets given to the base class.
    /// </summary>
    public sealed class RightBoard : EvratixSubTile
    {
        /// <summary>
        /// Identifies this board among the sub-tiles of a Evratix tile.
        /// </summary>
        public const int SubTileId = 0x5;

        /// <summary>
        /// Declaration order sets the order in which controls and test functions are created. A new
        /// member needs a switch entry and, unless it takes the encoder branch, an LED entry too,
        /// or the index lookups assert.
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
        /// 32 covers switch indexes 0 to 31, of which the switch table uses 8 to 22 and 24 to 30.
        /// </summary>
        public override int NumSwitches => 32; // Includes built-in switch from encoder

        /// <summary>
        /// The LED table uses indexes 9 to 15 and 18 to 31 of these 32, and the encoder has no LED.
        /// </summary>
        public override int NumRgbLeds => 32;

        /// <summary>
        /// With a single encoder, GetEncoderIndex always returns 0.
        /// </summary>
        public override int NumEncoders => 1;

        public override int NumFaders => 0;

        public RightBoard(EvratixTile device, int nucleusXRegular, int switchOffset, int ledOffset, int encoderOffset, int faderOffset, AddSwitchesFunc addSwitches, AddEncodersFunc addEncoders)
            : base(device, switchOffset, ledOffset, encoderOffset, faderOffset)
        {
            addSwitches(NumSwitches); // for add switches function in base class.
            addEncoders(NumEncoders); // for add encoders function in base class.
            device.AddRgbLeds(NumRgbLeds);
            device.AddFaders(NumFaders);

            // Controls and test functions are built only after every count is registered with the
            // device, because the controls look up switches, LEDs and encoder inputs through the
            // base chain accessors.
            MakeControls(device, nucleusXRegular);
            MakeTestFunctions(device, nucleusXRegular);
        }

        protected override void MakeControls(EvratixTile device, int nucleusXRegular)
        {
            // Plain buttons use no press modes (0) while the encoder's switch uses PressAndHold;
            // all controls share the same zero flags and medium inhibit delay.
            const LedAssignerOutputHandler.Flags flags = 0;
            const PressModesAssignerControlCreator.DelayTime delayInhibitMs = PressModesAssignerControlCreator.DelayTime.Medium;
            const PressModesAssignerControlCreator.Modes modes = PressModesAssignerControlCreator.Modes.PressAndHold;
            const PressModesAssignerControlCreator.Modes buttonModes = 0;

            // Enum.GetValues returns members in value order, which here is declaration order.
            foreach (Element element in System.Enum.GetValues(typeof (Element)))
            {
                // Encoder needs specific handling
                if (element == Element.Encoder)
                {
                    var controlName = $"Evratix.RightTile.{element}";
                    var switchName = controlName + ".Switch";

                    // The encoder switch gets a null LED because s_ledIndex has no Encoder entry,
                    // so GetLed(Element.Encoder) would hit the unknown-element assert.
                    var switchCreator = new PressModesAssignerControlCreator(device, switchName, AssignerRegularity.EvratixRightTile, nucleusXRegular, 0, GetSwitch(Element.Encoder), null, modes, flags, delayInhibitMs);
                    device.AddPressModesAssignerControlCreator(switchCreator);
                    // The position control is kept in a local so the touch control created below
                    // can be linked to it.
                    EncoderPositionAssignerControl encoderPositionAssignerControl = new EncoderPositionAssignerControl(controlName + ".Position", AssignerRegularity.EvratixRightTile, nucleusXRegular, 0, GetEncoderDelta(Element.Encoder), null);
                    device.AddControl(encoderPositionAssignerControl);
                    device.AddControl(new EncoderTouchAssignerControl(controlName + ".Touch", AssignerRegularity.EvratixRightTile, nucleusXRegular, 0, GetEncoderTouch(Element.Encoder), encoderPositionAssignerControl));
                    continue;
                }

                // Example: Element.Up takes switch index 26 and LED index 13 under the name
                // "Evratix.RightTile.Up.Switch".
                device.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(device, $"Evratix.RightTile.{element}.Switch", AssignerRegularity.EvratixRightTile, nucleusXRegular, 0, GetSwitch(element), GetLed(element), buttonModes, flags, delayInhibitMs));
            }
        }

        protected override void MakeTestFunctions(EvratixTile device, int nucleusXRegular)
        {
            TestMode tm = Singleton<TestMode>.Instance;
            foreach (Element element in System.Enum.GetValues(typeof(Element)))
            {
                // Encoder needs specific handling
                if (element == Element.Encoder)
                {
                    // The encoder gets an encoder-and-flag test instead of a push-switch test,
                    // though its name follows the same TestPushSwitchFunction pattern.
                    tm.AddFunction(new TestEncoderAndFlagFunction($"Evratix.RightTile.TestPushSwitchFunction.{element}", AssignerRegularity.EvratixRightTile, nucleusXRegular, 0));
                    continue;
                }

                tm.AddFunction(new TestPushSwitchFunction($"Evratix.RightTile.TestPushSwitchFunction.{element}", AssignerRegularity.EvratixRightTile, nucleusXRegular, 0));
            }
        }

        /// <summary>
        /// Looks up the element's LED table index, then resolves it through the base LED chain.
        /// </summary>
        private RgbLed GetLed(Element element)
        {
            int ledIndex = GetLedIndex(element);
            return GetLedChain(ledIndex);
        }

        private TileInput GetSwitch(Element element)
        {
            int switchIndex = GetSwitchIndex(element);
            return GetSwitchChain(switchIndex);
        }

        /// <summary>
        /// Only the encoder has delta and touch inputs, so any other element trips the assert
        /// before the lookup.
        /// </summary>
        private TileInput GetEncoderDelta(Element element)
        {
            PriroraAssert.Assert(element == Element.Encoder, $"Unable to get EncoderIndex for element {element}");
            int encoderIndex = GetEncoderIndex(element);
            return GetEncoderDeltaChain(encoderIndex);
        }

        private TileInput GetEncoderTouch(Element element)
        {
            PriroraAssert.Assert(element == Element.Encoder, $"Unable to get EncoderIndex for element {element}");
            int encoderIndex = GetEncoderIndex(element);
            return GetEncoderTouchChain(encoderIndex);
        }

        /// <summary>
        /// LED values fall from 31 as the enum advances, skipping 16 and 17 between Focus and
        /// BankLeft. Encoder is absent, which is why its switch control takes a null LED.
        /// </summary>
        static readonly Dictionary<Element, int> s_ledIndex = new Dictionary<Element, int>
        {
            { Element.VPot, 31 },
            { Element.SoftKey1, 30 },
            { Element.SoftKey2, 29 },
            { Element.SoftKey3, 28 },
            { Element.SoftKey4, 27 },
            { Element.SoftKey5, 26 },
            { Element.Pan, 25 },
            { Element.Fine, 24 },
            { Element.NormClear, 23 },
            { Element.RecAll, 22 },
            { Element.AutoZero, 21 },
            { Element.Nav, 20 },
            { Element.Nudge, 19 },
            { Element.Focus, 18 },
            { Element.BankLeft, 15 },
            { Element.BankRight, 14 },
            { Element.Up, 13 },
            { Element.Left, 12 },
            { Element.Ok, 11 },
            { Element.Right, 10 },
            { Element.Down, 9 }
        };

        /// <summary>
        /// Switch values rise from 8 in declaration order, skipping 23 between Encoder (22) and
        /// BankLeft (24).
        /// </summary>
        static readonly Dictionary<Element, int> s_switchIndex = new Dictionary<Element, int>
        {
            { Element.VPot, 8 },
            { Element.SoftKey1, 9 },
            { Element.SoftKey2, 10 },
            { Element.SoftKey3, 11 },
            { Element.SoftKey4, 12 },
            { Element.SoftKey5, 13 },
            { Element.Pan, 14 },
            { Element.Fine, 15 },
            { Element.NormClear, 16 },
            { Element.RecAll, 17 },
            { Element.AutoZero, 18 },
            { Element.Nav, 19 },
            { Element.Nudge, 20 },
            { Element.Focus, 21 },
            { Element.Encoder, 22 },
            { Element.BankLeft, 24 },
            { Element.BankRight, 25 },
            { Element.Up, 26 },
            { Element.Left, 27 },
            { Element.Ok, 28 },
            { Element.Right, 29 },
            { Element.Down, 30 }
        };

        private static int GetLedIndex(Element element)
        {
            if (s_ledIndex.TryGetValue(element, out int ledIndex))
            {
                return ledIndex;
            }

            // An element missing from the table asserts and then yields index 0.
            PriroraAssert.Assert(false, "GetLedIndex - unknown element.");
            return 0;
        }

        private static int GetSwitchIndex(Element element)
        {
            if (s_switchIndex.TryGetValue(element, out int switchIndex))
            {
                return switchIndex;
            }

            // Same fallback as GetLedIndex: the assert fires, then index 0 is returned.
            PriroraAssert.Assert(false, "GetSwitchIndex - unknown element.");
            return 0;
        }

        /// <summary>
        /// Apart from the assert the element is ignored; with one encoder on the board the index is
        /// always 0.
        /// </summary>
        private int GetEncoderIndex(Element element)
        {
            PriroraAssert.Assert(element == Element.Encoder, $"Unable to get EncoderIndex for element {element}");
            return 0;
        }
    }
}
