/*
 * Builds the controls for a board of single lit switches, with one control per Element value. Two
 * static tables map each element to its switch index and its LED index. MakeControls and
 * MakeTestFunctions both walk every Element value, looking up that element's switch and LED and
 * naming the control after the element. Every control is board-wide and momentary, except those
 * listed as press-and-hold.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.Faders;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.DravaTra;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Tiles
{
    /// <summary>
    /// Helper entity to model the user interface of the left hand side of Stage 16
    /// </summary>
    [UsedImplicitly]
    public sealed class LeftBoard : EvratixSubTile
    {
        #region Enums

        /// <summary>
        /// Enum.GetValues returns these in declared order, which sets the order in which controls
        /// and test functions are created. Each name also becomes part of its control's assigner
        /// name, so renaming a member changes that name.
        /// </summary>
        private enum Element
        {
            Layer1, Layer2, Layer3,             // Jog row
            Quick1, Quick2, Quick3,             // Source row
            ControlRoom,                        // Control Room Power
            Plugin1, Plugin2, Plugin3, Plugin4, // Plugin block 1
            Plugin5, Plugin6, Plugin7, Plugin8, // Plugin block 2
            Plugin, Channel,                    // Plugin row buttons
            PageLeft, PageRight, Flip,          // Paging block
            AutomationOff, AutomationRead,      // Automation modes
            AutomationWrite, AutomationTrim,    // Automation modes
            AutomationLatch, AutomationTouch    // Automation modes
        }

        #endregion

        public const int SubTileId = 4;

        public override int NumEncoders => 0;
        /// <summary>
        /// Not every index is used. The tables below fill 26 of the 40 switches and 26 of the 32
        /// LEDs.
        /// </summary>
        public override int NumSwitches => 40;
        public override int NumRgbLeds => 32;
        public override int NumFaders => 0;

        /// <summary>
        /// ControlRoom is the only element given PressHold mode. Every element missing from this
        /// set is created as Momentary.
        /// </summary>
        private static readonly HashSet<Element> s_pressHoldSwitches = new HashSet<Element>()
        {
            Element.ControlRoom
        };

        /// <summary>
        /// LED indices count down from 31 in three groups: 31 to 25, 23 to 11, and 7 to 2. Indices
        /// 24, 10 to 8, 1 and 0 have no element.
        /// </summary>
        private static readonly Dictionary<Element, int> s_ledIndex = new Dictionary<Element, int>
        {
            [Element.Layer1] = 31,
            [Element.Layer2] = 30,
            [Element.Layer3] = 29,
            [Element.Quick1] = 28,
            [Element.Quick2] = 27,
            [Element.Quick3] = 26,
            [Element.ControlRoom] = 25,
            [Element.Plugin1] = 23,
            [Element.Plugin2] = 22,
            [Element.Plugin3] = 21,
            [Element.Plugin4] = 20,
            [Element.Plugin5] = 19,
            [Element.Plugin6] = 18,
            [Element.Plugin7] = 17,
            [Element.Plugin8] = 16,
            [Element.Plugin] = 15,
            [Element.Channel] = 14,
            [Element.PageLeft] = 13,
            [Element.PageRight] = 12,
            [Element.Flip] = 11,
            [Element.AutomationOff] = 7,
            [Element.AutomationRead] = 6,
            [Element.AutomationWrite] = 5,
            [Element.AutomationTrim] = 4,
            [Element.AutomationLatch] = 3,
            [Element.AutomationTouch] = 2
        };

        /// <summary>
        /// Switch indices fall into three groups. When NumDigits is 8, these are 8 to 14, 16 to 28,
        /// and 32 to 37, all below the 40 registered switches. NumDigits + 7 is skipped.
        /// </summary>
        private static readonly Dictionary<Element, int> s_switchIndex = new Dictionary<Element, int>
        {
            [Element.Layer1] = NumDigits,
            [Element.Layer2] = NumDigits + 1,
            [Element.Layer3] = NumDigits + 2,
            [Element.Quick1] = NumDigits + 3,
            [Element.Quick2] = NumDigits + 4,
            [Element.Quick3] = NumDigits + 5,
            [Element.ControlRoom] = NumDigits + 6,
            [Element.Plugin1] = NumDigits + 8,
            [Element.Plugin2] = NumDigits + 9,
            [Element.Plugin3] = NumDigits + 10,
            [Element.Plugin4] = NumDigits + 11,
            [Element.Plugin5] = NumDigits + 12,
            [Element.Plugin6] = NumDigits + 13,
            [Element.Plugin7] = NumDigits + 14,
            [Element.Plugin8] = NumDigits + 15,
            [Element.Plugin] = NumDigits + 16,
            [Element.Channel] = NumDigits + 17,
            [Element.PageLeft] = NumDigits + 18,
            [Element.PageRight] = NumDigits + 19,
            [Element.Flip] = NumDigits + 20,
            [Element.AutomationOff] = NumDigits * 4,
            [Element.AutomationRead] = NumDigits * 4 + 1,
            [Element.AutomationWrite] = NumDigits * 4 + 2,
            [Element.AutomationTrim] = NumDigits * 4 + 3,
            [Element.AutomationLatch] = NumDigits * 4 + 4,
            [Element.AutomationTouch] = NumDigits * 4 + 5
        };

        [UsedImplicitly]
        public LeftBoard(EvratixTile device, int nucleusXRegular, int switchOffset, int ledOffset, int encoderOffset, int faderOffset,
                         AddSwitchesFunc addSwitches,
                         AddEncodersFunc addEncoders, AddFadersFunc addFaders, AddRgbledsFunc addRgbLeds)
                : base(device, switchOffset, ledOffset, encoderOffset, faderOffset)
        {
            // The counts registered are 40 switches and 32 RGB LEDs, with no encoders or faders.
            addSwitches(NumSwitches);
            addEncoders(NumEncoders);
            addRgbLeds(NumRgbLeds);
            addFaders(NumFaders);

            MakeControls(device, nucleusXRegular);
            MakeTestFunctions(device, nucleusXRegular);
        }

        protected override void MakeControls(EvratixTile device, int nucleusXRegular)
        {
            // Individual control
            foreach (Element element in Enum.GetValues(typeof(Element)))
            {
                // Each element becomes one control keyed on the board's own regular, so there is
                // one per board. For example, ControlRoom becomes
                // Logitonix.LeftTile.ControlRoom.Switch in PressHold mode.
                device.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(
                                                               device, $"Logitonix.LeftTile.{element}.Switch", AssignerRegularity.Assigner,
                                                               nucleusXRegular, 0,
                                                               GetSwitch(element),
                                                               GetLed(element),
                                                               s_pressHoldSwitches.Contains(element) ? PressModesAssignerControlCreator.Modes.PressHold : PressModesAssignerControlCreator.Modes.Momentary,
                                                               LedAssignerOutputHandler.Flags.None));
            }
        }

        protected override void MakeTestFunctions(EvratixTile device, int nucleusXRegular)
        {
            var testMode = Singleton<TestMode>.Instance;

            foreach (Element element in Enum.GetValues(typeof(Element)))
            {
                // Adds one push-switch test per element, named after it, so there are as many
                // tests as controls.
                testMode.AddFunction(new TestPushSwitchFunction($"Logitonix.LeftTile.TestPushSwitchFunction.{element}", AssignerRegularity.Assigner, nucleusXRegular));
            }
        }

        /// <summary>
        /// Looks up the element's switch index in the table, then fetches the chain from the base
        /// class.
        /// </summary>
        private TileInput GetSwitch(Element element)
        {
            var switchIndex = GetSwitchIndex(element);
            return GetSwitchChain(switchIndex);
        }

        private RgbLed GetLed(Element element)
        {
            var ledIndex = GetLedIndex(element);
            return GetLedChain(ledIndex);
        }

        /// <summary>
        /// Every current element has an entry. One added to the enum without an entry would assert
        /// and be mapped to index 0.
        /// </summary>
        private static int GetLedIndex(Element element)
        {
            if (s_ledIndex.TryGetValue(key: element, value: out var ledIndex))
            {
                return ledIndex;
            }
            
            const string msg = "GetLedIndex - unhandled strip element.";
            PriroraAssert.Assert(condition: false, message: msg);
            return 0;
        }

        private static int GetSwitchIndex(Element element)
        {
            if (s_switchIndex.TryGetValue(key: element, value: out var switchIndex))
            {
                return switchIndex;
            }

            const string msg = "GetSwitchIndex - unhandled strip element.";
            PriroraAssert.Assert(condition: false, message: msg);
            return 0;
        }
    }
}
