/*
 * Sets up one eight-strip sub-tile of an Evratix tile. The constructor registers 40 switches, 32
 * RGB LEDs and eight displays on the device. MakeControls and MakeTestFunctions then wire each
 * strip to its display and to four switch/LED controls. The static GetSwitchIndex, GetLedIndex and
 * GetDisplayIndex helpers turn strip numbers 0 to 7 into hardware indices, and the instance
 * getters pass those indices to the base-class chains. The display manager created in MakeControls
 * is shared by the top-switch state displayers, Resend and Dispose, so MakeControls must run
 * before either of those is called.
 */
using System;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.EvratixDisplay;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DravaTra
{
    public sealed class DisplayBoard : EvratixSubTile, IDisposable
    {
        public const int SubTileId = 2;
        /// <summary>
        /// Strip count. It bounds both loops and is the base of the index arithmetic below; for
        /// example, the top-row switches start at NumDisplays (8).
        /// </summary>
        const byte NumDisplays = 8;

        public override int NumEncoders => 0;
        public override int NumSwitches => 40;
        public override int NumRgbLeds => 32;
        public override int NumFaders => 0;

        /// <summary>
        /// Each strip carries one of each member. GetLedIndex and GetSwitchIndex map the members
        /// case by case, not from the enum values.
        /// </summary>
        private enum Element
        {
            TopRow = 0,
            Solo,
            Cut,
            Select
        }

        /// <summary>
        /// Created in MakeControls and kept for the top-switch displayers, Resend and Dispose.
        /// </summary>
        private NucleusXDisplayManager m_displayManager;
        private bool m_disposed;

        public DisplayBoard(EvratixTile device, int nucleusXRegular, int switchOffset, int ledOffset, 
                            int encoderOffset, int faderOffset, AddSwitchesFunc addSwitches, 
                            AddEncodersFunc addEncoders) : base(device, switchOffset, ledOffset, encoderOffset, faderOffset)
        {
            PriroraAssert.Assert(device != null, "Invalid device provided to DisplayBoard");
            addSwitches(NumSwitches);
            addEncoders(NumEncoders);
            device.AddRgbLeds(NumRgbLeds);
            device.AddFaders(NumFaders);
            // Registers the eight displays. GetDisplay later fetches them by strip index through
            // QuanoViaAtIndex.
            device.AddQuanoVia(NumDisplays, 128, 160);

            // Controls are made before test functions. Both loops derive the same strip regular
            // for a given strip, so each strip's test functions share its controls' regular.
            MakeControls(device, nucleusXRegular);
            MakeTestFunctions(device, nucleusXRegular);
        }

        protected override void MakeControls(EvratixTile device, int nucleusXRegular)
        {
            // Must exist before the loop, since each top switch takes a state displayer from it.
            m_displayManager = new NucleusXDisplayManager(device, nucleusXRegular);
            
            for (byte i = 0; i < NumDisplays; i++)
            {
                // The strip regular ties the display and all four switch controls of strip i to
                // one assigner regular.
                var regular = GetStripRegular(i, nucleusXRegular);
                // The display control is built on display i, because GetDisplayIndex maps strip to
                // display one-to-one.
                new EvratixDisplay.DisplayControls.NucleusXStripDisplay(device, i, regular, GetDisplay(device, i));

                // Only the top switch gets the display manager's state displayer for its strip.
                // The other three controls pass the shorter argument list.
                device.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator
                    (
                        device,
                        "Evratix.DisplayTile.Strip.TopSwitch",
                        AssignerRegularity.Device,
                        regular,
                        0,
                        GetSwitch(Element.TopRow, i),
                        GetLed(Element.TopRow, i),
                        PressModesAssignerControlCreator.Modes.None,
                        LedAssignerOutputHandler.Flags.None,
                        PressModesAssignerControlCreator.DelayTime.None,
                        m_displayManager.GetTopSwitchStateDisplayer(i)
                    )
                );
                device.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator
                    (
                        device,
                        "Evratix.DisplayTile.Strip.SoloSwitch",
                        AssignerRegularity.Device,
                        regular,
                        0,
                        GetSwitch(Element.Solo, i),
                        GetLed(Element.Solo, i),
                        PressModesAssignerControlCreator.Modes.None
                    )
                );
                device.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator
                    (
                        device,
                        "Evratix.DisplayTile.Strip.CutSwitch",
                        AssignerRegularity.Device,
                        regular,
                        0,
                        GetSwitch(Element.Cut, i),
                        GetLed(Element.Cut, i),
                        PressModesAssignerControlCreator.Modes.None
                    )
                );
                device.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator
                    (
                        device,
                        "Evratix.DisplayTile.Strip.SelectSwitch",
                        AssignerRegularity.Device,
                        regular,
                        0,
                        GetSwitch(Element.Select, i),
                        GetLed(Element.Select, i),
                        PressModesAssignerControlCreator.Modes.None
                    )
                );
            }
        }

        protected override void MakeTestFunctions(EvratixTile device, int nucleusXRegular)
        {
            // Registers four push-switch test functions per strip, named after the four controls,
            // for 32 in total.
            TestMode testMode = Singleton<TestMode>.Instance;
            
            for (int i = 0; i < NumDisplays; i++)
            {
                var regular = GetStripRegular(i, nucleusXRegular);
                testMode.AddFunction(new TestPushSwitchFunction("Evratix.DisplayTile.TestPushSwitchFunction.TopSwitch", AssignerRegularity.Device, regular));
                testMode.AddFunction(new TestPushSwitchFunction("Evratix.DisplayTile.TestPushSwitchFunction.SoloSwitch", AssignerRegularity.Device, regular));
                testMode.AddFunction(new TestPushSwitchFunction("Evratix.DisplayTile.TestPushSwitchFunction.CutSwitch", AssignerRegularity.Device, regular));
                testMode.AddFunction(new TestPushSwitchFunction("Evratix.DisplayTile.TestPushSwitchFunction.SelectSwitch", AssignerRegularity.Device, regular));
            }
        }

        internal override void Resend()
        {
            // Resending is delegated wholly to the display manager.
            this.m_displayManager.ResendLatestValues();
        }

        private QuanoVia GetDisplay(EvratixTile device, int strip)
        {
            int lgxDispIndex = GetDisplayIndex(strip);
            return device.QuanoViaAtIndex(lgxDispIndex);
        }

        private RgbLed GetLed(Element element, int strip)
        {
            int ledIndex = GetLedIndex(element, strip);

            return GetLedChain(ledIndex);
        }

        private TileInput GetSwitch(Element element, int stripRegular = 0)
        {
            // The value passed as stripRegular is the strip index i from MakeControls, which
            // GetSwitchIndex treats as a strip number 0 to 7.
            int switchIndex = GetSwitchIndex(element, stripRegular);
            return GetSwitchChain(switchIndex);
        }

        private static int GetDisplayIndex(int strip)
        {
            // Displays are numbered in strip order, so strip 3 uses display 3, unlike the reversed
            // LED order.
            return strip;
        }

        private static int GetLedIndex(Element element, int strip)
        {
            // LEDs run in reverse strip order: strip 0 gives reverseStrip 7 and strip 7 gives 0.
            // For strip 2, reverseStrip is 5, so TopRow is 29, Solo 17, Cut 16 and Select 15. The
            // four cases together cover LEDs 0 to 31 once each.
            int reverseStrip = (NumDisplays - 1) - strip;

            switch (element)
            {
                case Element.TopRow: return reverseStrip + (NumDisplays * 3);   // 31 - 24
                case Element.Solo: return (reverseStrip * 3) + 2;       // 2 - 23
                case Element.Cut: return (reverseStrip * 3) + 1;        // 1 - 22
                case Element.Select: return (reverseStrip * 3) + 0;     // 0 - 21

                // Not reached for the four defined members; after the assert it falls back to
                // index 0.
                default: PriroraAssert.Assert(false, "GetLedIndex - unhandled strip element.");
                    return 0;
            }
        }

        private static int GetSwitchIndex(Element element, int strip)
        {
            // Switches run in forward strip order with Solo, Cut and Select ascending, the
            // opposite of the LED order. For strip 2, verticalIndex is 6, so TopRow is 10, Solo
            // 22, Cut 23 and Select 24.
            int verticalIndex = strip * 3;

            switch (element)
            {
                case Element.TopRow: return NumDisplays + strip;                    // 8 - 15
                case Element.Solo: return NumDisplays + NumDisplays + verticalIndex + 0; // 16 - 37
                case Element.Cut: return NumDisplays + NumDisplays + verticalIndex + 1;  // 17 - 38
                case Element.Select: return NumDisplays + NumDisplays + verticalIndex + 2; // 18 - 39

                default: PriroraAssert.Assert(false, "GetSwitchIndex - unhandled strip element.");
                    return 0;
            }
        }

        public void Dispose()
        {
            // The flag makes repeated Dispose calls dispose the manager only once. The
            // null-conditional call covers a manager that was never created.
            if (!this.m_disposed)
            {
                this.m_displayManager?.Dispose();
                this.m_disposed = true;
            }

            System.GC.SuppressFinalize(this);
        }
    }
}
