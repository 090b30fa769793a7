/*
 * Builds the left-hand board of an Evratix tile: 40 switches and 32 RGB LEDs, with no encoders or
 * faders. Each named button in Element gets a press-mode control wired to its switch and its LED.
 * Two static tables map each button to local indices, which the base class then shifts by the
 * board's offsets. ControlRoom is the one button that supports press-and-release; every other
 * button is press only. Each button also gets its own test push-switch function.
 */
using System.Collections.Generic;
using System;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using SCReg = PRIRORA.NetworkTypes.AssignerRegularity;

namespace PRIRORA.DravaTra
{
    public sealed class LeftBoard : EvratixSubTile
    {
        /// <summary>
        /// Fixed identifier for this board type; EncoderBoard uses 0x01.
        /// </summary>
        public const int SubTileId = 0x04;

        /// <summary>
        /// This board needs no input wrappers and no per-connection setup, so controls are built
        /// right after the counts are reserved.
        /// </summary>
        public LeftBoard(EvratixTile device,
                        int nucleusXRegular,
                        int switchOffset,
                        int ledOffset,
                        int encoderOffset,
                        int faderOffset,
						AddSwitchesFunc addSwitches,
						AddEncodersFunc addEncoders)
            : base(device, switchOffset, ledOffset, encoderOffset, faderOffset)
        {
	        // add members to mosaic
			addSwitches(NumSwitches);
			addEncoders(NumEncoders);
			device.AddRgbLeds(NumRgbLeds);
	        device.AddFaders(NumFaders);

            // create controls
            MakeControls(device, nucleusXRegular);
            MakeTestFunctions(device, nucleusXRegular);
        }
		
		public override int NumEncoders => 0;
		/// <summary>
		/// There are forty switch slots and 32 LEDs for 26 buttons, so the tables below leave some
		/// indices unassigned.
		/// </summary>
		public override int NumSwitches => 40;
		public override int NumRgbLeds => 32;
        public override int NumFaders => 0;

        /// <summary>
        /// Enum.GetValues walks these in declared order, so a new member gets a control and a test
        /// function automatically. It also needs an entry in both tables below.
        /// </summary>
        enum Element
        {
            Layer1,
            Layer2,
            Layer3,
            Quick1,
            Quick2,
            Quick3,
            ControlRoom,
            Plugin1,
            Plugin2,
            Plugin3,
            Plugin4,
            Plugin5,
            Plugin6,
            Plugin7,
            Plugin8,
            Plugin,
            Channel,
            PageLeft,
            PageRight,
            Flip,
            AutomationOff,
            AutomationRead,
            AutomationWrite,
            AutomationTrim,
            AutomationLatch,
            AutomationTouch,
        }

        #region Appropriate delegation values

        /// <summary>
        /// Buttons whose control offers PressRelease instead of Press alone.
        /// </summary>
        static readonly HashSet<Element> s_pressHoldSwitches = new HashSet<Element>
        {
            Element.ControlRoom,
        };

        /// <summary>
        /// LED indices count down from 31 while switch indices count up from 8, e.g. Plugin3 uses
        /// switch 18 and LED 21. Both tables cover all 26 members.
        /// </summary>
        static readonly Dictionary<Element, int> s_ledIndex = new Dictionary<Element, int>
        {
            {Element.Layer1, 31},
            {Element.Layer2, 30},
            {Element.Layer3, 29},
            {Element.Quick1, 28},
            {Element.Quick2, 27},
            {Element.Quick3, 26},
            {Element.ControlRoom, 25},
            {Element.Plugin1, 23},
            {Element.Plugin2, 22},
            {Element.Plugin3, 21},
            {Element.Plugin4, 20},
            {Element.Plugin5, 19},
            {Element.Plugin6, 18},
            {Element.Plugin7, 17},
            {Element.Plugin8, 16},
            {Element.Plugin, 15},
            {Element.Channel, 14},
            {Element.PageLeft, 13},
            {Element.PageRight, 12},
            {Element.Flip, 11},
            {Element.AutomationOff, 7},
            {Element.AutomationRead, 6},
            {Element.AutomationWrite, 5},
            {Element.AutomationTrim, 4},
            {Element.AutomationLatch, 3},
            {Element.AutomationTouch, 2},
        };

        static readonly Dictionary<Element, int> s_switchIndex = new Dictionary<Element, int>
        {
            {Element.Layer1, 8},
            {Element.Layer2, 9},
            {Element.Layer3, 10},
            {Element.Quick1, 11},
            {Element.Quick2, 12},
            {Element.Quick3, 13},
            {Element.ControlRoom, 14},
            {Element.Plugin1, 16},
            {Element.Plugin2, 17},
            {Element.Plugin3, 18},
            {Element.Plugin4, 19},
            {Element.Plugin5, 20},
            {Element.Plugin6, 21},
            {Element.Plugin7, 22},
            {Element.Plugin8, 23},
            {Element.Plugin, 24},
            {Element.Channel, 25},
            {Element.PageLeft, 26},
            {Element.PageRight, 27},
            {Element.Flip, 28},
            {Element.AutomationOff, 32},
            {Element.AutomationRead, 33},
            {Element.AutomationWrite, 34},
            {Element.AutomationTrim, 35},
            {Element.AutomationLatch, 36},
            {Element.AutomationTouch, 37},
        };
        #endregion
        
        protected override void MakeControls(EvratixTile device, int nucleusXRegular)
        {
            // For each switch, allocate a PressMode control
            foreach (Element el in Enum.GetValues(typeof(Element)))
            {
                // The control name embeds the element name, e.g. Evratix.LeftTile.Flip.Switch, so
                // renaming an enum member changes the control name.
                device.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(
												deviceMgr: device,
                                                controlName: $"Evratix.LeftTile.{el}.Switch",
                                                regularity: SCReg.BE_GENERIC,
                                                nucleusXRegular: nucleusXRegular,
                                                nucleusYRegular: 0,
                                                input: GetSwitch(el),
                                                led: GetLed(el),
                                                supportedActions: s_pressHoldSwitches.Contains(el) ? PressModesAssignerControlCreator.Modes.PressRelease : PressModesAssignerControlCreator.Modes.Press));
            }
        }

        protected override void MakeTestFunctions(EvratixTile device, int nucleusXRegular)
        {
            // Test Mode
            TestMode testMode = Singleton<TestMode>.Instance;

            foreach (Element el in Enum.GetValues(typeof(Element)))
            {
                // The test name embeds the element name as well, so each button's test is
                // distinct.
                testMode.AddFunction(new TestPushSwitchFunction(
                            controlName: $"Evratix.LeftTile.TestPushSwitchFunction.{el}",
                            regularity: SCReg.BE_GENERIC,
                            nucleusXRegular: nucleusXRegular,
                            nucleusYRegular: 0));
            }
        }

        /// <summary>
        /// Example: Layer1 maps to local LED 31; with an LED offset of 32, that is chain entry 63.
        /// </summary>
        RgbLed GetLed(Element element)
        {
            int ledIndex = GetLedIndex(element);
            return GetLedChain(ledIndex);
        }

        TileInput GetSwitch(Element element)
        {
            int switchIndex = GetSwitchIndex(element);
            return GetSwitchChain(switchIndex);
        }

        /// <summary>
        /// If an element has no table entry, this asserts; if execution continues past the assert,
        /// index 0 is used, so the button would share local entry 0.
        /// </summary>
        static int GetLedIndex(Element element)
        {
            if (s_ledIndex.TryGetValue(element, out int index))
            {
                return index;
            }

            PriroraAssert.Assert(false, "GetLedIndex - unhandled strip element.");
            return 0;
        }

        /// <summary>
        /// Same fallback as GetLedIndex: a missing element asserts and then gives local switch
        /// index 0.
        /// </summary>
        static int GetSwitchIndex(Element element)
        {
            if (s_switchIndex.TryGetValue(element, out int index))
            {
                return index;
            }

            PriroraAssert.Assert(false, "GetSwitchIndex - unhandled strip element.");
            return 0;
        }
    }
}
