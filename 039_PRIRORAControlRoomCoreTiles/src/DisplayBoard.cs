/*
 * Builds the controls for a board of eight strips, where each strip has a display and four lit
 * switches: a top-row switch, Solo, Cut and Select. The constructor registers the board's switch,
 * LED and display counts through the callbacks it is given, and then runs MakeControls and
 * MakeTestFunctions. MakeControls creates one display manager for the whole board and one strip
 * display per strip. It also registers four assigner control creators per strip, and
 * GetSwitchIndex and GetLedIndex turn an element and a strip into hardware indices. Resend pushes
 * the latest values back out, and Dispose releases the display manager.
 */
using JetBrains.Annotations;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.LogitonixDisplay;
using PRIRORA.LogitonixDisplay.DisplayControls;
using PRIRORA.EvratixDisplay;
using PRIRORA.EvratixDisplay.DisplayControls;
using PRIRORA.DravaTra;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;

namespace PRIRORA.ControlRoomCore.Tiles
{
    /// <summary>
    /// Object representing the user interface of a tile's display/knob subtile
    /// </summary>
    public sealed class DisplayBoard : EvratixSubTile, IDisposable
    {
        #region Enums

        /// <summary>
        /// These are the four controls on each strip. GetSwitchIndex and GetLedIndex use the
        /// element together with a strip number to find a hardware index.
        /// </summary>
        private enum Element
        {
            TopRow,
            Solo,
            Cut,
            Select
        }

        #endregion // Enums

        public const int SubTileId = 2;

        public override int NumEncoders => 0;
        public override int NumSwitches => 40; // 8 unused + 8 top row switches + 3 switches per strip * 8 displays
        public override int NumRgbLeds => 32; // 4 leds per strip * 8 displays
        public override int NumFaders => 0;

        /// <summary>
        /// Sets the upper bound for both per-strip loops. Each pass through a loop makes one strip
        /// display, one display lookup, four control creators and four test functions.
        /// </summary>
        private const byte NumDisplays = 8;

        /// <summary>
        /// Set in MakeControls before the strip loop, because each top switch's creator needs one
        /// of this manager's state displayers. Resend refreshes it first, and Dispose releases it.
        /// </summary>
        private NucleusXDisplayManager m_displayManager;
        /// <summary>
        /// Filled in strip order by MakeControls. In this class it is read only by Resend.
        /// </summary>
        private readonly List<NucleusXStripDisplay> m_stripDisplays = new List<NucleusXStripDisplay>();
        /// <summary>
        /// Guards Dispose so that the display manager is disposed at most once, however many times
        /// Dispose is called.
        /// </summary>
        private bool m_disposed;

        [UsedImplicitly]
        public DisplayBoard(EvratixTile device, int nucleusXRegular, int switchOffset, int ledOffset, int encoderOffset, int faderOffset, AddSwitchesFunc addSwitches,
                            AddEncodersFunc addEncoders, AddFadersFunc addFaders, AddRgbledsFunc addRgbLeds, AddQuanoViasFunc addQuanoVias)
                : base(device, switchOffset, ledOffset, encoderOffset, faderOffset)
        {
            // The assert comes before any use of the device, because MakeControls builds
            // everything on this device.
            PriroraAssert.Assert(device != null, "Invalid device provided to DisplayBoard");

            // The counts come from the fixed overrides above: 40 switches, 32 RGB LEDs, and no
            // encoders or faders.
            addSwitches(NumSwitches);
            addEncoders(NumEncoders);
            addRgbLeds(NumRgbLeds);
            addFaders(NumFaders);
            // Registers one display per strip, eight in all. The other two arguments are passed on
            // unchanged.
            addQuanoVias(NumDisplays, 128, 160);

            // Both calls loop over the same eight strips and work out the same strip regular for
            // each one, so every control lines up with its test function.
            MakeControls(device, nucleusXRegular);
            MakeTestFunctions(device, nucleusXRegular);
        }

        protected override void MakeControls(EvratixTile device, int nucleusXRegular)
        {
            // Must exist before the loop below, because every top-switch creator calls
            // GetTopSwitchStateDisplayer on it.
            m_displayManager = new NucleusXDisplayManager(device, nucleusXRegular);

            for (byte strip = 0; strip < NumDisplays; strip++)
            {
                // Every control of this strip and its strip display share this strip regular,
                // which comes from the base class.
                var stripRegular = GetStripRegular(strip, nucleusXRegular);

                // GetDisplayIndex returns the strip unchanged, so strip n uses display n.
                var quanoVia = GetDisplay(device, strip);
                var stripDisplay = new NucleusXStripDisplay(device, strip, stripRegular, quanoVia);
                m_stripDisplays.Add(stripDisplay);

                // Of the four controls, only the top switch also gets a half-length delay time and
                // a state displayer from the display manager.
                device.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(
                                                               device, "Logitonix.DisplayTile.Strip.TopSwitch", AssignerRegularity.PerTileStripRegularity,
                                                               stripRegular, 0,
                                                               GetSwitch(Element.TopRow, strip),
                                                               GetLed(Element.TopRow, strip),
                                                               PressModesAssignerControlCreator.Modes.Momentary,
                                                               LedAssignerOutputHandler.Flags.None,
                                                               PressModesAssignerControlCreator.DelayTime.Half,
                                                               m_displayManager.GetTopSwitchStateDisplayer(strip)));

                // Solo, Cut and Select use the shorter overload. They share the top switch's
                // regularity, strip regular and momentary mode, and differ only in name, switch
                // and LED.
                device.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(
                                                               device, "Logitonix.DisplayTile.Strip.SoloSwitch", AssignerRegularity.PerTileStripRegularity,
                                                               stripRegular, 0,
                                                               GetSwitch(Element.Solo, strip),
                                                               GetLed(Element.Solo, strip),
                                                               PressModesAssignerControlCreator.Modes.Momentary,
                                                               LedAssignerOutputHandler.Flags.None));
                device.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(
                                                               device, "Logitonix.DisplayTile.Strip.CutSwitch", AssignerRegularity.PerTileStripRegularity,
                                                               stripRegular, 0,
                                                               GetSwitch(Element.Cut, strip),
                                                               GetLed(Element.Cut, strip),
                                                               PressModesAssignerControlCreator.Modes.Momentary,
                                                               LedAssignerOutputHandler.Flags.None));
                device.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(
                                                               device, "Logitonix.DisplayTile.Strip.SelectSwitch", AssignerRegularity.PerTileStripRegularity,
                                                               stripRegular, 0,
                                                               GetSwitch(Element.Select, strip),
                                                               GetLed(Element.Select, strip),
                                                               PressModesAssignerControlCreator.Modes.Momentary,
                                                               LedAssignerOutputHandler.Flags.None));
            }
        }

        protected override void MakeTestFunctions(EvratixTile device, int nucleusXRegular)
        {
            // Adds four push-switch tests per strip. Each name is a constant string, so the
            // stripRegular argument is the only thing that tells the strips apart.
            var testMode = Singleton<TestMode>.Instance;

            for (var strip = 0; strip < NumDisplays; strip++)
            {
                var stripRegular = GetStripRegular(strip, nucleusXRegular);

                testMode.AddFunction(new TestPushSwitchFunction($"Logitonix.DisplayTile.TestPushSwitchFunction.TopSwitch", AssignerRegularity.PerTileStripRegularity,
                                         stripRegular, 0));
                testMode.AddFunction(new TestPushSwitchFunction($"Logitonix.DisplayTile.TestPushSwitchFunction.SoloSwitch", AssignerRegularity.PerTileStripRegularity,
                                         stripRegular, 0));
                testMode.AddFunction(new TestPushSwitchFunction($"Logitonix.DisplayTile.TestPushSwitchFunction.CutSwitch", AssignerRegularity.PerTileStripRegularity,
                                         stripRegular, 0));
                testMode.AddFunction(new TestPushSwitchFunction($"Logitonix.DisplayTile.TestPushSwitchFunction.SelectSwitch", AssignerRegularity.PerTileStripRegularity,
                                         stripRegular, 0));
            }
        }

        #region Resend

        /// <summary>
        /// Refreshes the board-wide display manager first, then each strip display in strip order.
        /// </summary>
        public override void Resend()
        {
            m_displayManager.ResendLatestValues();
            m_stripDisplays.ForEach(stripDisplay => stripDisplay.ResendLatestValues());
        }

        #endregion

        #region Element Getters

        /// <summary>
        /// The display index equals the strip, so this returns the display registered for that
        /// strip.
        /// </summary>
        private QuanoVia GetDisplay(EvratixTile device, int strip)
        {
            var displayIndex = GetDisplayIndex(strip);
            return device.QuanoViaAtIndex(displayIndex);
        }

        /// <summary>
        /// Get an led chain
        /// </summary>
        /// <param name="element">Which element from the strip the led should be</param>
        /// <param name="strip">Strip index (0 to 7)</param>
        /// <returns>Led chain or null if not valid</returns>
        private RgbLed GetLed(Element element, int strip)
        {
            // First maps the element and strip to a position in the 32-LED range, then fetches
            // that LED's chain from the base class.
            var ledIndex = GetLedIndex(element, strip);
            return GetLedChain(ledIndex);
        }

        /// <summary>
        /// MakeControls passes the strip number, 0 to 7, as the second argument here, not the
        /// regular from GetStripRegular.
        /// </summary>
        private TileInput GetSwitch(Element element, int stripRegular = 0)
        {
            var switchIndex = GetSwitchIndex(element, stripRegular);
            return GetSwitchChain(switchIndex);
        }

        private static int GetDisplayIndex(int strip)
        {
            return strip;
        }

        /// <summary>
        /// LEDs run in the opposite strip order to switches: strip 0 owns the highest indices. When
        /// NumDigits is 8, as the layout comment implies, strip 0 gives Select 21, Cut 22, Solo 23
        /// and TopRow 31, and strip 7 gives Select 0, Cut 1, Solo 2 and TopRow 24.
        /// </summary>
        private static int GetLedIndex(Element element, int strip)
        {
            // 0 to 23 = Select, Cut, Solo per strip (last strip first)
            // 24 to 31 = Top Row (last strip first)

            const int numLedsPerStrip = 3;
            // Reverses the strip order. When NumDigits is 8, strip 0 becomes 7 and strip 7 becomes
            // 0. The top row does not use this value, because it counts down from the fixed 31.
            var reverseIndex = EvratixSubTile.NumDigits - 1 - strip;

            switch (element)
            {
                case Element.TopRow:
                    return 31 - strip;

                case Element.Solo:
                    return reverseIndex * numLedsPerStrip + 2;

                case Element.Cut:
                    return reverseIndex * numLedsPerStrip + 1;

                case Element.Select:
                    return reverseIndex * numLedsPerStrip;

                // Only reached for a value outside the four defined members. The assert fires, and
                // index 0 is returned.
                default:
                    var msg = $"{nameof(GetLedIndex)} - unhandled strip element.";
                    PriroraAssert.Assert(false, msg);
                    return 0;
            }
        }

        /// <summary>
        /// Switches run in strip order, and each strip's block goes Solo, Cut, Select. When
        /// NumDigits is 8, strip 2's top switch is 8 + 2 = 10, and its Solo, Cut and Select are 16
        /// + 6 = 22, 23 and 24. Strip 7's Select is 16 + 2 + 21 = 39, the last of the 40 switches.
        /// </summary>
        private static int GetSwitchIndex(Element element, int strip)
        {
            // 00 to 07 = Unused
            // 08 to 15 = Top Row
            // 16 to 39 = Strips  Solo, Cut, Select

            const int numSwitchesPerStrip = 3;
            var stripOffset = strip * numSwitchesPerStrip;

            switch (element)
            {
                case Element.TopRow:
                    return NumDigits + strip;

                case Element.Solo:
                    return NumDigits * 2 + stripOffset;

                case Element.Cut:
                    return NumDigits * 2 + 1 + stripOffset;

                case Element.Select:
                    return NumDigits * 2 + 2 + stripOffset;

                // An element not listed above asserts and falls back to index 0.
                default:
                    var msg = $"{nameof(GetSwitchIndex)} - unhandled strip element.";
                    PriroraAssert.Assert(false, msg);
                    return 0;
            }
        }

        #endregion // Element Getters

        #region Disposable

        /// <summary>
        /// After the first call, later calls do nothing except suppress finalization again.
        /// </summary>
        public void Dispose()
        {
            if (!m_disposed)
            {
                m_displayManager?.Dispose();
                m_disposed = true;
            }

            GC.SuppressFinalize(this);
        }

        #endregion // Disposable
    }
}
