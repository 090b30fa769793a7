/*
 * Models a mix-control tile with three absolute encoders, 17 push switches and 36 mono LEDs, and
 * wires them to assigner controls and test functions when it is constructed. The constructor takes
 * the next tile regular from a static counter and registers the hardware counts. It then builds
 * the encoder, meter and switch controls and the test functions, all under that regular. Static
 * dictionaries map each SwitchLedElement to its switch and LED index. LEDs 0 to 14 belong to
 * switches, and LEDs 15 to 35 form three segmented meters whose segment values are shared by the
 * meter controls and test mode. The tile also names the single firmware file for module 0.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DravaTra
{
    [SuppressMessage("StyleCop.CSharp.OrderingRules", 
                     "SA1201:ElementsMustAppearInTheCorrectOrder",
                     Justification = "Parallel element definition and initialisation for convenience")]
    public class Prirora12Tile : EvratixTile
    {
        public const UInt16 TypeId = 41234;

        private const int NumAbsEncoders = 3;
        private const int NumSwitches = 17;
        /// <summary>
        /// The 15 switch LEDs plus the 10, 5 and 6 meter LEDs add up to this count, and m_monoLeds
        /// is indexed up to 35.
        /// </summary>
        private const int NumMonoLeds = 36;

        /// <summary>
        /// Passed as the maximum input to all three encoder controls.
        /// </summary>
        private const int Prirora12TileAbsEncoderMaxInputVal = 0x7fff;

        private static readonly SeverityTraceSource s_trace = 
            new SeverityTraceSource("Prirora12Tile", System.Diagnostics.SourceLevels.Warning);

        /// <summary>
        /// Shared counter: each new tile takes the current value and then increments it. The first
        /// tile therefore gets the minimum MixConnectControl regular and the second gets that value
        /// plus one. Nothing here resets it.
        /// </summary>
        private static int s_tileRegular = AssignerRegularityHelper.Min(AssignerRegularity.MixConnectControl);

        /// <summary>
        /// Elements with a switch but no LED. GetSwitchTileLed returns null for these before
        /// looking in s_ledIndices.
        /// </summary>
        private static readonly HashSet<SwitchLedElement> s_switchOnlyElements = new HashSet<SwitchLedElement>()
        {
            SwitchLedElement.InstrJack1,
            SwitchLedElement.InstrJack2
        };

        /// <summary>
        /// Has one entry per SwitchLedElement, each equal to its enum value, so every element
        /// resolves to a switch in 0 to 16.
        /// </summary>
        private static readonly Dictionary<SwitchLedElement, int> s_switchIndices =
            new Dictionary<SwitchLedElement, int>()
            {
                { SwitchLedElement.Plus48v1,   0 },
                { SwitchLedElement.Line1    ,  1 },
                { SwitchLedElement.Hpf1,       2 },

                { SwitchLedElement.Plus48v2,   3 },
                { SwitchLedElement.Line2,      4 },
                { SwitchLedElement.Hpf2,       5 },

                { SwitchLedElement.Plus48v3,   6 },
                { SwitchLedElement.Line3,      7 },
                { SwitchLedElement.Hpf3,       8 },

                { SwitchLedElement.Plus48v4,   9 },
                { SwitchLedElement.Line4,     10 },
                { SwitchLedElement.Hpf4,      11 },

                { SwitchLedElement.Cut,       12 },
                { SwitchLedElement.Alt,       13 },
                { SwitchLedElement.Talk,      14 },

                { SwitchLedElement.InstrJack1, 15 },
                { SwitchLedElement.InstrJack2, 16 }
            };

        /// <summary>
        /// Has fifteen entries: the two instrument jacks are left out, and LEDs 15 to 35 go to the
        /// meters instead.
        /// </summary>
        private static readonly Dictionary<SwitchLedElement, int> s_ledIndices =
            new Dictionary<SwitchLedElement, int>()
            {
                { SwitchLedElement.Plus48v1,   0 },
                { SwitchLedElement.Line1    ,  1 },
                { SwitchLedElement.Hpf1,       2 },

                { SwitchLedElement.Plus48v2,   3 },
                { SwitchLedElement.Line2,      4 },
                { SwitchLedElement.Hpf2,       5 },

                { SwitchLedElement.Plus48v3,   6 },
                { SwitchLedElement.Line3,      7 },
                { SwitchLedElement.Hpf3,       8 },

                { SwitchLedElement.Plus48v4,   9 },
                { SwitchLedElement.Line4,     10 },
                { SwitchLedElement.Hpf4,      11 },

                { SwitchLedElement.Cut,       12 },
                { SwitchLedElement.Alt,       13 },
                { SwitchLedElement.Talk,      14 }
            };

        private enum MeterLed
        {
            ZeroDb = 0,
            Minus10Db = 1,
            Minus20Db = 2,
            Minus30Db = 3,
            Minus40Db = 4
        }

        private enum SwitchLedElement
        {
            Plus48v1        = 0,
            Line1           = 1,
            Hpf1            = 2,

            Plus48v2        = 3,
            Line2           = 4,
            Hpf2            = 5,

            Plus48v3        = 6,
            Line3           = 7,
            Hpf3            = 8,

            Plus48v4        = 9,
            Line4           = 10,
            Hpf4            = 11,

            Cut             = 12,
            Alt             = 13,
            Talk            = 14,

            InstrJack1      = 15,
            InstrJack2      = 16
        }

        /// <summary>
        /// Segment values for each meter. Each array has the same length as the LED index list
        /// passed with it in MakeMeterControls: 10, 5 and 6.
        /// </summary>
        private static readonly double[] s_analogueMeter1and2Segments = {-110, -100, -80, -60, -50, -40, -30, -20, -10, 0};
        private static readonly double[] s_analogueMeter3Segments = {-40, -30, -20, -10, 0};
        private static readonly double[] s_analogueMeter4Segments = {-40, -30, -20, -10, 0, +6};

        /// <summary>
        /// Shared by the meter control and test mode, so both use the same name and segment values.
        /// </summary>
        protected static readonly MeterInfo s_analogue1and2Meter 
            = new MeterInfo
             {
                 Name = "Analogue1and2",
                 Segments = s_analogueMeter1and2Segments
             };

        protected static readonly MeterInfo s_analogue3Meter 
            = new MeterInfo
              {
                  Name = "Analogue3",
                  Segments = s_analogueMeter3Segments
              };

        protected static readonly MeterInfo s_analogue4Meter 
            = new MeterInfo
              {
                  Name = "Analogue4",
                  Segments = s_analogueMeter4Segments
              };

        /// <summary>
        /// Built once for the Monitor test function. The two headphone collections are instead
        /// built inside MakeTestFunctions.
        /// </summary>
        protected static readonly TestModeMeterCollection s_analogue1and2MeterSectionInfo
            = new TestModeMeterCollection(new TestModeMeterCollection.MeterControlInfo("Analogue1And2", 
                                                                                       new[]{s_analogue1and2Meter}));

        /// <summary>
        /// Constructor for PRIRORA12 tile
        /// </summary>
        /// <param name="tileId"></param>
        /// <param name="tileManager"></param>
        /// <param name="defaultRedScalingFactor"></param>
        /// <param name="defaultGreenScalingFactor"></param>
        /// <param name="defaultBlueScalingFactor"></param>
        public Prirora12Tile(int tileId, 
                         PriroraDeviceManager tileManager, 
                         double defaultRedScalingFactor = 1.0,
                         double defaultGreenScalingFactor = 1.0,
                         double defaultBlueScalingFactor = 1.0)
                         : base(tileId, TileType.MixConnectControl, tileManager, 
                                defaultRedScalingFactor, defaultGreenScalingFactor, defaultBlueScalingFactor)
        {
            // Post-increment: this tile takes the current counter value, and the next tile gets
            // one more. The assert checks the result is still a valid MixConnectControl regular,
            // so creating more tiles than that range allows trips it.
            TileRegular = s_tileRegular++;
            PriroraAssert.Assert(AssignerRegularityHelper.IsRegularValid(AssignerRegularity.MixConnectControl, TileRegular));
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, 
                               string.Format("Creating PRIRORA12 tile with id {0} regular {1}", tileId, TileRegular));
            // The counts are registered before MakeControls, which reads m_absoluteEncoders[0] to
            // [2], m_pushSwitches up to index 16 and m_monoLeds up to index 35.
            AddSwitches(NumSwitches);
            AddAbsoluteEncoders(NumAbsEncoders);
            AddMonoLeds(NumMonoLeds);

            MakeControls();
            MakeTestFunctions();
        }

        private void MakeControls()
        {
            // Each helper uses TileRegular, so the constructor must set it before calling
            // MakeControls.
            MakeAbsEncoderControls();
            MakeMeterControls();
            MakeSwitchControls();
        }

        private void MakeTestFunctions()
        {
            TestMode testMode = Singleton<TestMode>.Instance;
            
            // Adds one push-switch test per enum value, 17 in all and named after the element,
            // including the two jacks.
            foreach (SwitchLedElement element in Enum.GetValues(typeof(SwitchLedElement)))
            {
                testMode.AddFunction(new TestPushSwitchFunction(
                                         $"Evratix.Prirora12.TestPushSwitchFunction.{element}",
                                         AssignerRegularity.MixConnectControl, TileRegular));
            }

            // Each encoder test is paired with a meter: Monitor with the 1and2 meter, HeadphoneA
            // with meter 3 and HeadphoneB with meter 4.
            testMode.AddFunction(new TestFaderAndMetersFunction("Evratix.Prirora12.TestAbsEncoderFunction.Monitor",
                                                                AssignerRegularity.MixConnectControl, TileRegular,
                                                                0,
                                                                s_analogue1and2MeterSectionInfo,
                                                                false));

            testMode.AddFunction(new TestFaderAndMetersFunction("Evratix.Prirora12.TestAbsEncoderFunction.HeadphoneA",
                                                                AssignerRegularity.MixConnectControl, TileRegular,
                                                                0,
                                                                new TestModeMeterCollection(s_analogue3Meter),
                                                                false));

            testMode.AddFunction(new TestFaderAndMetersFunction("Evratix.Prirora12.TestAbsEncoderFunction.HeadphoneB",
                                                                AssignerRegularity.MixConnectControl, TileRegular,
                                                                0,
                                                                new TestModeMeterCollection(s_analogue4Meter),
                                                                false));
        }

        /// <summary>
        /// Binds encoders 0, 1 and 2, in that order, to the Monitor, HeadphoneA and HeadphoneB
        /// controls, each with the same maximum input.
        /// </summary>
        private void MakeAbsEncoderControls()
        {
            // Monitor and Headphone A/B encoders are all 15bit in range 0 to 32767
            new AbsEncoderPositionAssignerControl("Evratix.Prirora12.Monitor.Encoder", 
                                                  AssignerRegularity.MixConnectControl, TileRegular, 0, 
                                                  m_absoluteEncoders[0],
                                                  Prirora12TileAbsEncoderMaxInputVal);

            new AbsEncoderPositionAssignerControl("Evratix.Prirora12.HeadphoneA.Encoder", 
                                                  AssignerRegularity.MixConnectControl, TileRegular, 0, 
                                                  m_absoluteEncoders[1],
                                                  Prirora12TileAbsEncoderMaxInputVal);

            new AbsEncoderPositionAssignerControl("Evratix.Prirora12.HeadphoneB.Encoder", 
                                                  AssignerRegularity.MixConnectControl, TileRegular, 0, 
                                                  m_absoluteEncoders[2],
                                                  Prirora12TileAbsEncoderMaxInputVal);
        }

        private void MakeMeterControls()
        {
            // The 1and2 meter uses LEDs 15 to 24 as two descending runs of five. Meter 3 uses 29
            // down to 25, and meter 4 uses 34 down to 30 followed by 35. Each list is as long as
            // its meter's segment array.
            int[] ledIndices1And2 = {19, 18, 17, 16, 15, 24, 23, 22, 21, 20};
            int[] ledIndices3     = {29, 28, 27, 26, 25};
            int[] ledIndices4     = {34, 33, 32, 31, 30, 35};

            // Each driver receives one meter's segment values together with its LED list.
            TileMeterDriver meterVolts1And2 =
                new SegmentedMeterMonoLed(s_analogue1and2Meter.Segments, GetMeterTileLeds(ledIndices1And2));

            TileMeterDriver meterVolts3 =
                new SegmentedMeterMonoLed(s_analogue3Meter.Segments, GetMeterTileLeds(ledIndices3));

            TileMeterDriver meterVolts4 =
                new SegmentedMeterMonoLed(s_analogue4Meter.Segments, GetMeterTileLeds(ledIndices4));

            AddControl(new SignalMeterAssignerControl("Evratix.Prirora12.Meter.Analogue1and2.Signal", 
                                                      AssignerRegularity.MixConnectControl, TileRegular, 0, 
                                                      s_analogue1and2Meter, meterVolts1And2));

            AddControl(new SignalMeterAssignerControl("Evratix.Prirora12.Meter.Analogue3.Signal", 
                                                      AssignerRegularity.MixConnectControl, TileRegular, 0, 
                                                      s_analogue3Meter, meterVolts3));

            AddControl(new SignalMeterAssignerControl("Evratix.Prirora12.Meter.Analogue4.Signal", 
                                                      AssignerRegularity.MixConnectControl, TileRegular, 0, 
                                                      s_analogue4Meter, meterVolts4));
        }

        private void MakeSwitchControls()
        {
            // Iterates every enum value. A new SwitchLedElement therefore needs an entry in
            // s_switchIndices and, unless it is switch-only, in s_ledIndices, or the lookups
            // assert.
            foreach (SwitchLedElement element in Enum.GetValues(typeof(SwitchLedElement)))
            {
                AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, $"Evratix.Prirora12.{element}.Switch", 
                                                                                             AssignerRegularity.MixConnectControl,TileRegular, 0,
                                                                                             GetSwitch(element),
                                                                                             GetSwitchTileLed(element),
                                                                                             PressModesAssignerControlCreator.Modes.None));
            }
        }

        /// <summary>Get the <see cref="TileInput"/> object for a tile element</summary>
        private TileInput GetSwitch(SwitchLedElement element)
        {
            int inputsIndex;
            // Every defined element is in the map, so the assert below is hit only for a value
            // outside the enum's defined members.
            if (s_switchIndices.TryGetValue(element, out inputsIndex))
            {
                return m_pushSwitches[inputsIndex];
            }

            PriroraAssert.Assert(false, "Bad tile element!");
            return null;
        }


        /// <summary>Get the tile led object for a tile element.  Returns null if the element is one that has no
        ///          tile LED, e.g. the instrument inputs which have only the input switches</summary>
        private TileLed GetSwitchTileLed(SwitchLedElement element)
        {
            // Checked first so the jacks return null without reaching the assert below. Their
            // switch controls are then built with no LED.
            if (s_switchOnlyElements.Contains(element))
            {
                return null;
            }

            int ledIndex;
            if (s_ledIndices.TryGetValue(element, out ledIndex))
            {
                return m_monoLeds[ledIndex];
            }

            PriroraAssert.Assert(false, "Bad tile led element!");
            return null;
        }

        /// <summary>Get the tile led object for a meter led</summary>
        private List<MonoLed> GetMeterTileLeds(IEnumerable<int> meterLedIndices)
        {
            // Keeps the order of the given indices.
            List<MonoLed> list = new List<MonoLed>();
            foreach (int ledIndex in meterLedIndices)
            {
                list.Add(m_monoLeds[ledIndex]);
            }

            return list;
        }

        public override sealed void SetSurfaceIntensityPercentages(double surfaceIntensityPercentage)
        {
            // deliberately do nothing
        }

        /// <summary>
        /// There is a single firmware module, index 0, and a new list is built on each access.
        /// </summary>
        protected override sealed List<byte> FirmwareModuleIndexes => new List<byte>{0};

        protected override string GetTileFirmwareFilename(byte moduleIndex)
        {
            string filename;

            // Only module 0 has a file. Any other index fails the assert and yields null.
            switch (moduleIndex)
            {
                case 0: 
                    filename = "PRIRORA12A065_XMOS.bin";
                    break;
                default:
                    PriroraAssert.Fail($"Trying to get firmware filename for unknown module index {moduleIndex}");
                    return null;
            }
            // The path is made of the executable's directory, then TileFirmwareFolder, then the
            // file name.
            return System.IO.Path.Combine(PRIRORA.UtilsLib.ProcessUtil.ExecutableDirectory, TileFirmwareFolder, filename);
        }
    }
}
