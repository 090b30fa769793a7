/*
 * Models one hardware tile with 17 push switches, three absolute encoders and 36 mono LEDs, and
 * wires them into assigner controls and test-mode functions. The constructor takes the next
 * per-class regular from a static counter and calls the Add methods for switches, encoders and
 * LEDs. It then builds controls and test functions, which index into those collections, so the Add
 * calls must come first. Switches and their LEDs are found through static element-to-index tables.
 * LEDs 0 to 14 sit beside switches, while 15 to 35 form three segmented meters. Firmware lookup
 * names a single module, index 0, and resolves its file under the executable's directory.
 */
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.DravaTra;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace PRIRORA.ControlRoomCore.Tiles
{
    public partial class Prirora12Tile : EvratixTile
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("Prirora12Tile", SourceLevels.Warning);

        /// <summary>
        /// Next regular to hand out. It starts at the lowest regular for this class, and each
        /// constructor takes the current value and increments it, so the first tile gets Min, the
        /// second Min + 1, and so on; nothing here decrements it. Reading the const declared below
        /// is fine because consts are compile-time values.
        /// </summary>
        private static int s_tileRegular = AssignerRegularityHelper.Min(Prirora12Tile.ClassAsgRegularity);

        /// <summary>
        /// The regularity of this tile's controls and functions.
        /// </summary>
        public const AssignerRegularity ClassAsgRegularity = AssignerRegularity.Prirora12Tile;

        public const ushort TypeId = 0xa112;

        /// <summary>
        /// One encoder each for Monitor, HeadphoneA and HeadphoneB, at positions 0, 1 and 2 of
        /// m_absoluteEncoders.
        /// </summary>
        private const int NumAbsEncoders = 3;
        /// <summary>
        /// Must cover every index in s_switchIndices (0 to 16), since GetSwitch reads
        /// m_pushSwitches by those indices; it equals the count of SwitchLedElement values.
        /// </summary>
        private const int NumSwitches = 17;
        /// <summary>
        /// Indices 0 to 14 serve the switch LEDs in s_ledIndices and 15 to 35 the three meters in
        /// MakeMeterControls: 15 + 10 + 5 + 6 = 36.
        /// </summary>
        private const int NumMonoLeds = 36;
        /// <summary>
        /// Passed to each encoder control as the top of its input range; 32767 is the largest
        /// signed 16-bit value.
        /// </summary>
        private const int Prirora12TileAbsEncoderMaxInputVal = 32767;

        private enum MeterLed
        {
            ZeroDb,
            Minus10Db,
            Minus20Db,
            Minus30Db,
            Minus40Db
        }

        /// <summary>
        /// Elements that have a switch but no LED; GetSwitchTileLed returns null for them before
        /// consulting s_ledIndices, which has no entry for them.
        /// </summary>
        private static readonly HashSet<SwitchLedElement> s_switchOnlyElements = new HashSet<SwitchLedElement>
                                                                                     {
                                                                                         SwitchLedElement.InstrJack1,
                                                                                         SwitchLedElement.InstrJack2,
                                                                                     };

        /// <summary>
        /// Maps every SwitchLedElement to its index in m_pushSwitches, with values running 0 to 16
        /// in enum order, so InstrJack2 reads the last of the 17 switches. A new enum value needs
        /// an entry here or GetSwitch asserts.
        /// </summary>
        private static readonly Dictionary<SwitchLedElement, int> s_switchIndices = new Dictionary<SwitchLedElement, int>
                                                                                        {
                                                                                            {
                                                                                                SwitchLedElement.Plus48v1,
                                                                                                0
                                                                                            },
                                                                                            {
                                                                                                SwitchLedElement.Line1, 1
                                                                                            },
                                                                                            { SwitchLedElement.Hpf1, 2 },
                                                                                            {
                                                                                                SwitchLedElement.Plus48v2,
                                                                                                3
                                                                                            },
                                                                                            {
                                                                                                SwitchLedElement.Line2, 4
                                                                                            },
                                                                                            { SwitchLedElement.Hpf2, 5 },
                                                                                            {
                                                                                                SwitchLedElement.Plus48v3,
                                                                                                6
                                                                                            },
                                                                                            {
                                                                                                SwitchLedElement.Line3, 7
                                                                                            },
                                                                                            { SwitchLedElement.Hpf3, 8 },
                                                                                            {
                                                                                                SwitchLedElement.Plus48v4,
                                                                                                9
                                                                                            },
                                                                                            {
                                                                                                SwitchLedElement.Line4, 0xa
                                                                                            },
                                                                                            {
                                                                                                SwitchLedElement.Hpf4, 0xb
                                                                                            },
                                                                                            {
                                                                                                SwitchLedElement.Cut, 0xc
                                                                                            },
                                                                                            {
                                                                                                SwitchLedElement.Alt, 0xd
                                                                                            },
                                                                                            {
                                                                                                SwitchLedElement.Talk, 0xe
                                                                                            },
                                                                                            {
                                                                                                SwitchLedElement.InstrJack1,
                                                                                                15
                                                                                            },
                                                                                            {
                                                                                                SwitchLedElement.InstrJack2,
                                                                                                16
                                                                                            },
                                                                                        };

        /// <summary>
        /// Maps the 15 lit elements to m_monoLeds. Each index equals that element's switch index,
        /// so switch n and LED n belong together for n from 0 to 14, and indices above 14 are left
        /// to the meters.
        /// </summary>
        private static readonly Dictionary<SwitchLedElement, int> s_ledIndices = new Dictionary<SwitchLedElement, int>
                                                                                     {
                                                                                         {
                                                                                             SwitchLedElement.Plus48v1,
                                                                                             0
                                                                                         },
                                                                                         {
                                                                                             SwitchLedElement.Line1, 1
                                                                                         },
                                                                                         { SwitchLedElement.Hpf1, 2 },
                                                                                         {
                                                                                             SwitchLedElement.Plus48v2,
                                                                                             3
                                                                                         },
                                                                                         {
                                                                                             SwitchLedElement.Line2, 4
                                                                                         },
                                                                                         { SwitchLedElement.Hpf2, 5 },
                                                                                         {
                                                                                             SwitchLedElement.Plus48v3,
                                                                                             6
                                                                                         },
                                                                                         {
                                                                                             SwitchLedElement.Line3, 7
                                                                                         },
                                                                                         { SwitchLedElement.Hpf3, 8 },
                                                                                         {
                                                                                             SwitchLedElement.Plus48v4,
                                                                                             9
                                                                                         },
                                                                                         {
                                                                                             SwitchLedElement.Line4, 0xa
                                                                                         },
                                                                                         {
                                                                                             SwitchLedElement.Hpf4, 0xb
                                                                                         },
                                                                                         { SwitchLedElement.Cut, 0xc },
                                                                                         { SwitchLedElement.Alt, 0xd },
                                                                                         { SwitchLedElement.Talk, 0xe },
                                                                                     };

        /// <summary>
        /// Meter thresholds in ascending order. This array has 10 values, matching the 10 LEDs in
        /// meter1Indices; the next two have 5 and 6, matching meter2Indices and meter3Indices.
        /// </summary>
        private static readonly double[] s_analogueMeter1and2Segments = { -110, -100, -80, -60, -50, -40, -30, -20, -10, 0 };
        private static readonly double[] s_analogueMeter3Segments = { -40, -30, -20, -10, 0 };
        /// <summary>
        /// Only this meter reaches above 0, with a top step at 6.
        /// </summary>
        private static readonly double[] s_analogueMeter4Segments = { -40, -30, -20, -10, 0, 6 };

        /// <summary>
        /// Each MeterInfo is shared by its meter driver, its signal meter control and the test-mode
        /// functions, so one segment array per meter feeds all three.
        /// </summary>
        protected static readonly MeterInfo s_analogue1and2Meter = new MeterInfo
        {
            Name = "Analogue1and2",
            Segments = s_analogueMeter1and2Segments
        };

        protected static readonly MeterInfo s_analogue3Meter = new MeterInfo
        {
            Name = "Analogue3",
            Segments = s_analogueMeter3Segments
        };

        protected static readonly MeterInfo s_analogue4Meter = new MeterInfo
        {
            Name = "Analogue4",
            Segments = s_analogueMeter4Segments
        };

        /// <summary>
        /// Built once and shared by the Monitor test function; the HeadphoneA and HeadphoneB test
        /// functions build their collections inline from s_analogue3Meter and s_analogue4Meter.
        /// </summary>
        protected static readonly TestModeMeterCollection s_analogue1and2MeterSectionInfo = new TestModeMeterCollection(
            new TestModeMeterCollection.MeterControlInfo(
                "Analogue1And2",
                s_analogue1and2Meter));

        /// <summary>
        /// Creates the tile's inputs, LEDs, controls and test functions. Each call uses up one
        /// regular from s_tileRegular, because the increment happens before anything else can fail.
        /// </summary>
        public Prirora12Tile(
            int tileId,
            PriroraDeviceManager tileManager,
            double defaultRedScalingFactor = 1.0,
            double defaultGreenScalingFactor = 1.0,
            double defaultBlueScalingFactor = 1.0)
            : base(
                   tileId, TileType.Prirora12, tileManager, defaultRedScalingFactor, defaultGreenScalingFactor, defaultBlueScalingFactor,
                   false)
        {
            // Post-increment: this tile takes the current counter value and the next tile gets one
            // more. The assert then checks the value against the regulars valid for this class.
            TileRegular = s_tileRegular++;
            PriroraAssert.Assert(AssignerRegularityHelper.IsRegularValid(Prirora12Tile.ClassAsgRegularity, TileRegular));

            s_trace.TraceEvent(
                TraceEventType.Verbose,
                0,
                $"Creating PRIRORA12 tile with id {tileId} regular {TileRegular}");

            // These calls come before MakeControls, which reads m_pushSwitches, m_absoluteEncoders
            // and m_monoLeds at indices up to 16, 2 and 35.
            AddSwitches(NumSwitches);
            AddAbsoluteEncoders(NumAbsEncoders);
            AddMonoLeds(NumMonoLeds);

            MakeControls();

            // Test functions use the same regularity and TileRegular as the controls, at index 0.
            MakeTestFunctions();
        }

        /// <summary>
        /// Builds encoder, meter and switch controls in that order. None of the three reads what
        /// another builds; all read the collections filled in the constructor.
        /// </summary>
        private void MakeControls()
        {
            MakeAbsEncoderControls();
            MakeMeterControls();
            MakeSwitchControls();
        }

        /// <summary>
        /// Registers one push-switch test function per SwitchLedElement, 17 in all, and one
        /// fader-and-meter test function for each of Monitor, HeadphoneA and HeadphoneB, the names
        /// used by the encoder controls.
        /// </summary>
        private void MakeTestFunctions()
        {
            foreach (SwitchLedElement element in Enum.GetValues(typeof(SwitchLedElement)))
            {
                // The function name embeds the enum name; for example, InstrJack1 gives
                // Evratix.Prirora12.TestPushSwitchFunction.InstrJack1. The switch-only jacks get
                // test functions too.
                Singleton<TestMode>.Instance.AddFunction(
                    new TestPushSwitchFunction(
                        $"Evratix.Prirora12.TestPushSwitchFunction.{element}",
                        Prirora12Tile.ClassAsgRegularity,
                        TileRegular,
                        0));
            }

            // Monitor pairs with the 10-segment Analogue1and2 collection, HeadphoneA with
            // Analogue3 and HeadphoneB with Analogue4.
            Singleton<TestMode>.Instance.AddFunction(
                new TestFaderAndMetersFunction(
                    "Evratix.Prirora12.TestAbsEncoderFunction.Monitor",
                    Prirora12Tile.ClassAsgRegularity,
                    TileRegular,
                    0,
                    s_analogue1and2MeterSectionInfo));

            Singleton<TestMode>.Instance.AddFunction(
                new TestFaderAndMetersFunction(
                    "Evratix.Prirora12.TestAbsEncoderFunction.HeadphoneA",
                    Prirora12Tile.ClassAsgRegularity,
                    TileRegular,
                    0,
                    new TestModeMeterCollection(s_analogue3Meter)));

            Singleton<TestMode>.Instance.AddFunction(
                new TestFaderAndMetersFunction(
                    "Evratix.Prirora12.TestAbsEncoderFunction.HeadphoneB",
                    Prirora12Tile.ClassAsgRegularity,
                    TileRegular,
                    0,
                    new TestModeMeterCollection(s_analogue4Meter)));
        }

        /// <summary>
        /// Every switch on the tile, in switch-index order. MakeSwitchControls and
        /// MakeTestFunctions iterate all values, so a new value adds a control and a test function.
        /// It also needs an entry in s_switchIndices and, unless switch-only, in s_ledIndices.
        /// </summary>
        private enum SwitchLedElement
        {
            Plus48v1,
            Line1,
            Hpf1,
            Plus48v2,
            Line2,
            Hpf2,
            Plus48v3,
            Line3,
            Hpf3,
            Plus48v4,
            Line4,
            Hpf4,
            Cut,
            Alt,
            Talk,
            InstrJack1,
            InstrJack2,
        }

        /// <summary>
        /// Binds encoders 0, 1 and 2 to the Monitor, HeadphoneA and HeadphoneB position controls,
        /// each taking raw input up to 32767.
        /// </summary>
        private void MakeAbsEncoderControls()
        {
            new AbsEncoderPositionAssignerControl(
                "Evratix.Prirora12.Monitor.Encoder",
                Prirora12Tile.ClassAsgRegularity,
                TileRegular,
                0,
                m_absoluteEncoders[0],
                Prirora12TileAbsEncoderMaxInputVal);

            new AbsEncoderPositionAssignerControl(
                "Evratix.Prirora12.HeadphoneA.Encoder",
                Prirora12Tile.ClassAsgRegularity,
                TileRegular,
                0,
                m_absoluteEncoders[1],
                Prirora12TileAbsEncoderMaxInputVal);

            new AbsEncoderPositionAssignerControl(
                "Evratix.Prirora12.HeadphoneB.Encoder",
                Prirora12Tile.ClassAsgRegularity,
                TileRegular,
                0,
                m_absoluteEncoders[2],
                Prirora12TileAbsEncoderMaxInputVal);
        }

        /// <summary>
        /// Builds three segmented LED meters from the LEDs at 15 to 35 and exposes each through a
        /// signal meter control. Each index array has exactly as many entries as its MeterInfo has
        /// segments, and the n-th index stands beside the n-th threshold.
        /// </summary>
        private void MakeMeterControls()
        {
            // Example: threshold -110 sits beside LED 19, -50 beside LED 15, -40 beside LED 24 and
            // 0 beside LED 20, so the order runs down from 19 to 15 and then down from 24 to 20.
            int[] meter1Indices =
                {
                    19,
                    18,
                    17,
                    16,
                    15,
                    24,
                    23,
                    22,
                    21,
                    20
                };

            // Five LEDs for the five thresholds of s_analogue3Meter: -40 beside LED 29 down to 0
            // beside LED 25.
            int[] meter2Indices =
                {
                    29,
                    28,
                    27,
                    26,
                    25
                };

            // Six LEDs for the six thresholds of s_analogue4Meter; LED 35, listed last, stands
            // beside the 6 threshold.
            int[] meter3Indices =
                {
                    34,
                    33,
                    32,
                    31,
                    30,
                    35
                };

            // The LED groups go to Analogue1and2, Analogue3 and Analogue4 in turn, so meter2Driver
            // feeds Analogue3 and meter3Driver feeds Analogue4.
            SegmentedMeterMonoLed meter1Driver = new SegmentedMeterMonoLed(
                s_analogue1and2Meter.Segments,
                GetMeterTileLeds(meter1Indices));

            SegmentedMeterMonoLed meter2Driver = new SegmentedMeterMonoLed(
                s_analogue3Meter.Segments,
                GetMeterTileLeds(meter2Indices));

            SegmentedMeterMonoLed meter3Driver = new SegmentedMeterMonoLed(
                s_analogue4Meter.Segments,
                GetMeterTileLeds(meter3Indices));

            AddControl(
                new SignalMeterAssignerControl(
                    "Evratix.Prirora12.Meter.Analogue1and2.Signal",
                    Prirora12Tile.ClassAsgRegularity,
                    TileRegular,
                    0,
                    s_analogue1and2Meter,
                    meter1Driver));

            AddControl(
                new SignalMeterAssignerControl(
                    "Evratix.Prirora12.Meter.Analogue3.Signal",
                    Prirora12Tile.ClassAsgRegularity,
                    TileRegular,
                    0,
                    s_analogue3Meter,
                    meter2Driver));

            AddControl(
                new SignalMeterAssignerControl(
                    "Evratix.Prirora12.Meter.Analogue4.Signal",
                    Prirora12Tile.ClassAsgRegularity,
                    TileRegular,
                    0,
                    s_analogue4Meter,
                    meter3Driver));
        }

        /// <summary>
        /// Creates one press-mode control creator per SwitchLedElement, 17 in all. Each switch is
        /// paired with its LED, or with null for the two instrument jacks.
        /// </summary>
        private void MakeSwitchControls()
        {
            foreach (SwitchLedElement element in Enum.GetValues(typeof(SwitchLedElement)))
            {
                AddPressModesAssignerControlCreator(
                    new PressModesAssignerControlCreator(
                        this,
                        $"Evratix.Prirora12.{element}.Switch",
                        Prirora12Tile.ClassAsgRegularity,
                        TileRegular,
                        0,
                        GetSwitch(element),
                        GetSwitchTileLed(element)));
            }
        }

        /// <summary>
        /// Looks the element up in s_switchIndices. An unmapped element asserts and yields null,
        /// which the caller then passes on to the control creator.
        /// </summary>
        private TileInput GetSwitch(SwitchLedElement element)
        {
            if (s_switchIndices.TryGetValue(element, out int index))
            {
                return m_pushSwitches[index];
            }

            PriroraAssert.Assert(false, "Bad tile element!");
            return null;
        }

        /// <summary>
        /// Returns null for switch-only elements without asserting, and for any other unmapped
        /// element after an assert, so a caller cannot tell the two cases apart from the result.
        /// </summary>
        private TileLed GetSwitchTileLed(SwitchLedElement element)
        {
            // switch only elements
            if (s_switchOnlyElements.Contains(element))
            {
                return null;
            }

            if (s_ledIndices.TryGetValue(element, out int index))
            {
                return m_monoLeds[index];
            }

            PriroraAssert.Assert(false, "Bad tile led element!");
            return null;
        }

        /// <summary>
        /// Builds the LED list in the order of the given indices, which fixes the order the meter
        /// driver receives. An index outside 0 to 35 fails in the m_monoLeds indexer.
        /// </summary>
        private List<MonoLed> GetMeterTileLeds(IEnumerable<int> meterLedIndices)
        {
            List<MonoLed> tileLeds = new List<MonoLed>();
            foreach (int index in meterLedIndices)
            {
                tileLeds.Add(m_monoLeds[index]);
            }

            return tileLeds;
        }

        /// <summary>
        /// Intensity requests have no effect on this tile, and because the override is sealed, no
        /// subclass can change that.
        /// </summary>
        public sealed override void SetSurfaceIntensityPercentages(double surfaceIntensityPercentage)
        {
        }

        /// <summary>
        /// Returns a new single-entry list on each read: the tile has one firmware module, index 0,
        /// the only index TryGetTileFirmwareFilename accepts.
        /// </summary>
        protected sealed override List<byte> FirmwareModuleIndexes => new List<byte>
                                                                         {
                                                                             0
                                                                         };

        /// <summary>
        /// Maps module 0 to a fixed firmware binary name. Any other index fails an assert and
        /// returns false with a null name.
        /// </summary>
        protected override bool TryGetTileFirmwareFilename(byte moduleIndex, out string firmwareFilename)
        {
            if (moduleIndex == 0)
            {
                firmwareFilename = "PRIRORA12A065_XMOS.bin";
            }
            else
            {
                PriroraAssert.Fail($"Trying to get firmware filename for unknown module index {moduleIndex}");
                firmwareFilename = null;
                return false;
            }

            // The bare name set above is replaced by a full path built from the executable
            // directory, the TileFirmware folder and that name.
            firmwareFilename = Path.Combine(ProcessUtil.ExecutableDirectory, "TileFirmware", firmwareFilename);

            return true;
        }
    }
}
