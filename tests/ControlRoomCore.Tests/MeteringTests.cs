/*
 * Tests metering from DSP meter tables through the meter cache to clear keys, and also a tile
 * signal meter and plug-in meter data. Prirora12Metering builds the device's metering once per
 * process over TestDspRig's connection: it makes two path meters, registers a processor for its
 * table and creates the clear functions. Tests then send tables through Receive and read slots
 * back through Contents. Each test uses its own slot numbers because the cache is shared across
 * tests. TestFormattedMeter publishes which slots belong to paths 2 and 3, so the per-path clear
 * keys know their meters. RecordingTileMeterDriver captures the level a signal meter sends.
 */
using System;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Metering;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.SimpleControlProtocol.DspMessages;
using Xunit;

namespace ControlRoomCore.Tests
{
    /// <summary>
    /// A path's formatted meter as the audio paths (033) publish it: its prepare names the meter
    /// slots the path shows, which the path's clear keys pick up.
    /// </summary>
    internal sealed class TestFormattedMeter : AssignerFunction
    {
        /// <summary>
        /// The meter slot numbers this path shows, listed in its prepare data.
        /// </summary>
        private readonly int[] m_slots;

        public TestFormattedMeter(AssignerRegularity regularity, int regular, params int[] slots)
            : base("FormattedMeter", regularity, regular, 0, DisplayAs.DisplayAsMeter)
        {
            m_slots = slots;
            // Runs the prepare again once m_slots is stored, so the published prepare data lists
            // these slots.
            PrepareAgain();
        }

        protected override void CollatePrepareData()
        {
            // The null guard covers a prepare that runs before m_slots is assigned. That prepare
            // publishes an empty source list.
            PrepareData = new MeterPrepareEventArgs
            {
                SourceInfoList = (m_slots ?? Array.Empty<int>())
                    .Select(slot => new MeterPrepareEventArgs.SourceInfo(Prirora12Metering.Slot(slot), default(MeterSourceFormattingInfo)))
                    .ToList()
            };
            base.CollatePrepareData();
        }

        /// <summary>
        /// Inputs are ignored. The meter only publishes its prepare data.
        /// </summary>
        protected internal override void Input(ValueEventArgs e)
        {
        }
    }

    /// <summary>
    /// The PRIRORA 12 metering as the program's init builds it (InitAudioProductInfrastructure,
    /// then the PRIRORA12 meter settings, DSP comms and meter clears steps), on the test DSP link.
    /// Made once: the meter cache, the device's entries and its clear functions are process-wide.
    /// </summary>
    internal static class Prirora12Metering
    {
        /// <summary>
        /// The table number the processor's handler is registered under, and the one Receive puts
        /// first in every message.
        /// </summary>
        public const int MeterTable = 17;

        private static readonly Lazy<TestDspConnection> s_link = new Lazy<TestDspConnection>(() =>
        {
            // As the program's start does (EvratixApp): the meter settings' console storage needs it.
            if (PRIRORA.TalbeVik.ProcessUtil.SoftwarePlatform == PRIRORA.TalbeVik.SoftwarePlatform.Unset)
            {
                PRIRORA.TalbeVik.ProcessUtil.SetSoftwarePlatform(PRIRORA.TalbeVik.SoftwarePlatform.Linux);
            }

            // TestDspRig's connection, on which the processor is registered and tables are
            // received.
            var link = TestDspRig.Connection;
            // Paths 2 and 3 show two meters each.
            new TestFormattedMeter(AssignerRegularity.PerMaster, 2, 12, 13);
            // Path 2 shows slots 12 and 13, and path 3 shows slots 14 and 15. The per-path clear
            // test relies on this split.
            new TestFormattedMeter(AssignerRegularity.PerMaster, 3, 14, 15);

            // The steps follow the program's init order: meter data manager, meter settings, then
            // the processor registered on the table, then the clear functions. The clear functions
            // come last, after the path meters above exist.
            UsbAudioDeviceMetersInit.InitialiseMeterDataManager();
            UsbAudioDeviceMetersInit.InitPrirora12MeterSettings();
            var meterProcessor = new UsbAudioDeviceMeterInputValuesProcessor("PRIRORA12Meters", UsbAudioDeviceMeterValuesCache.ValuesCache,
                MeterType.MinimumLevelNormalised, 29);
            link.MeterDataHandler.RegisterMeterDataHandler(MeterTable, meterProcessor.ProcessInputValues);
            UsbAudioDeviceMetersInit.InitMeterPeakAndOverloadClearFunctions(UsbAudioDeviceType.Prirora12, new[] { AssignerRegularity.PerMaster });
            return link;
        });

        public static TestDspConnection Link => s_link.Value;

        /// <summary>
        /// Every slot uses the USB audio device domain, the normalised minimum-level type and 0 as
        /// its last argument.
        /// </summary>
        public static MeterEntry Slot(int slot) => new MeterEntry(MeterDomain.UsbAudioDevice, MeterType.MinimumLevelNormalised, slot, 0);

        /// <summary>
        /// A meter value table from the processor: table number, first meter, count, then one word
        /// per meter (bit 15 overload, the low 15 bits the level).
        /// </summary>
        public static void Receive(int firstSlot, params ushort[] meterWords)
        {
            // Receive(3, 0x4000, 0xFFFF) sends the words 17, 3, 2, 0x4000 and 0xFFFF, with the
            // count taken from the words given.
            Link.Receive(DspBytes.Message(DspMessageCodes.METER_VALUE_TABLE_15BIT,
                new ushort[] { MeterTable, (ushort)firstSlot, (ushort)meterWords.Length }.Concat(meterWords).ToArray()));
        }

        /// <summary>
        /// Reads the raw level, peak and overload held for one slot.
        /// </summary>
        public static MeterValuesCache.MeterSlotContents Contents(int slot) => MeterSlots.GetRawPeakOverloadValue(Slot(slot)).Value;

        public static EventAssignerControl Key(string functionName, AssignerRegularity regularity, int regular)
        {
            // Touching Link first makes sure the clear functions exist before the key is assigned
            // to one of them.
            _ = Link;
            var key = new EventAssignerControl(new ControlId("MeteringTests." + functionName + "Key", regularity, regular, 0));
            TestAssigner.Instance.AssignById(key, new FunctionId(functionName, regularity, regular, 0));
            return key;
        }
    }

    /// <summary>
    /// A tile meter bar that keeps the last level its control sent.
    /// </summary>
    internal sealed class RecordingTileMeterDriver : TileMeterDriver
    {
        /// <summary>
        /// NaN until the control sends a level.
        /// </summary>
        public double Level = double.NaN;

        public override void TurnOff()
        {
        }

        public override void SendLevel(double level)
        {
        }

        /// <summary>
        /// Only this overload records anything, so the test sees the level sent together with a
        /// peak and an overload.
        /// </summary>
        public override void SendLevel(double level, double peakLevel, bool overload) => Level = level;

        public override void DisplayTestModeFraction(double fractionLit)
        {
        }
    }

    public class MeteringTests
    {
        [Fact]
        public void AMeterTableFromTheDspLandsInTheMeterCacheAtTheSlotsItsProcessorMaps()
        {
            // Two meters starting at slot 3: 0x4000 lands in slot 3 and 0xFFFF in slot 4.
            Prirora12Metering.Receive(3, 0x4000, 0xFFFF);

            var half = Prirora12Metering.Contents(3);
            // 0x4000 is 16384, divided by the 15-bit full scale 32767, which is about 0.50002.
            Assert.Equal(16384.0 / 32767, half.Level, 6);
            Assert.False(half.IsOverload);
            var full = Prirora12Metering.Contents(4);
            // In 0xFFFF, bit 15 marks overload and the low 15 bits are 0x7FFF, which gives level
            // 32767/32767 = 1.0.
            Assert.Equal(1.0, full.Level);
            Assert.True(full.IsOverload);
            // Slot 5 was never sent, so it reads as NaN.
            Assert.True(double.IsNaN(Prirora12Metering.Contents(5).Level));
        }

        [Fact]
        public void TheDevicesClearPeaksKeyClearsTheHeldPeaks_AndTheNextReadingHoldsAgain()
        {
            var clearAll = Prirora12Metering.Key("Prirora12.ClearAllPeaks", AssignerRegularity.PerConsole, 0);
            Prirora12Metering.Receive(10, 0x6000);
            Prirora12Metering.Receive(10, 0x1000);
            // The peak holds 0x6000 from the first table while the level falls to 0x1000.
            Assert.Equal(0x6000 / 32767.0, Prirora12Metering.Contents(10).Peak, 6);

            clearAll.Send(SwitchValueEventArgs.Press);

            // The press clears the held peak to NaN but leaves the current level in place.
            Assert.True(double.IsNaN(Prirora12Metering.Contents(10).Peak));
            Assert.Equal(0x1000 / 32767.0, Prirora12Metering.Contents(10).Level, 6);
            Prirora12Metering.Receive(10, 0x0800);
            // The first reading after the clear, 0x0800, becomes the new peak even though it is
            // lower than the old one.
            Assert.Equal(0x0800 / 32767.0, Prirora12Metering.Contents(10).Peak, 6);
        }

        [Fact]
        public void APathsClearPeaksKeyClearsThePeaksOfThatPathsMetersOnly()
        {
            var clearPath2 = Prirora12Metering.Key("ClearPeaks", AssignerRegularity.PerMaster, 2);
            // Four meters from slot 12 cover path 2's slots 12 and 13 and path 3's slots 14 and
            // 15. The second table lowers the levels so that the peaks stay at 0x7000.
            Prirora12Metering.Receive(12, 0x7000, 0x7000, 0x7000, 0x7000);
            Prirora12Metering.Receive(12, 0x1000, 0x1000, 0x1000, 0x1000);

            clearPath2.Send(SwitchValueEventArgs.Press);

            // Path 2's slots lose their peaks, while path 3's slots 14 and 15 keep 0x7000.
            Assert.True(double.IsNaN(Prirora12Metering.Contents(12).Peak));
            Assert.True(double.IsNaN(Prirora12Metering.Contents(13).Peak));
            Assert.Equal(0x7000 / 32767.0, Prirora12Metering.Contents(14).Peak, 6);
            Assert.Equal(0x7000 / 32767.0, Prirora12Metering.Contents(15).Peak, 6);
        }

        [Fact]
        public void AnOverloadStaysLatchedUntilTheClearOverloadsKeyIsPressed_WhichIsLitWhileOneIsLatched()
        {
            var clearOverloads = Prirora12Metering.Key("Prirora12.ClearAllOverloads", AssignerRegularity.PerConsole, 0);
            ValueEventArgs shown = null;
            clearOverloads.DisplayChanged += (sender, e) => shown = e;

            // 0x8000 sets the overload bit on a level of 0x2000. The next table without that bit
            // must not clear the latch.
            Prirora12Metering.Receive(20, 0x8000 | 0x2000);
            Prirora12Metering.Receive(20, 0x2000);
            Assert.True(Prirora12Metering.Contents(20).IsOverload);
            // The clear key's LED lights while an overload is latched.
            Assert.Equal(LedValueEventArgs.On, shown);

            clearOverloads.Send(SwitchValueEventArgs.Press);

            Assert.False(Prirora12Metering.Contents(20).IsOverload);
            Assert.Equal(LedValueEventArgs.Off, shown);
        }

        [Fact]
        public void BothLegsOfATwoLegSignalMeterShowingTheSameSlotReachItsLevelOnTheFirstUpdate()
        {
            // The meter controls register with the tile manager's meter updater, and smooth at the
            // global attack rate.
            using (DeviceTestManager.Use(out _))
            {
                // Creates the meter settings controls that the signal meter needs for its attack
                // rate.
                TempestMeterSettingsControls.CreateAssignerControls();
                Prirora12Metering.Receive(7, 0x4000);
                // One range from -60 to 0 dB is used for each of the two legs.
                var range = new MeterInfo { Segments = new[] { -60.0, 0.0 } };
                var legs = new[] { new RecordingTileMeterDriver(), new RecordingTileMeterDriver() };
                var meter = new SignalMeterAssignerControl("MeteringTests.TwoLegSignalMeter", AssignerRegularity.PerConsole, 0, 0,
                    new[] { range, range }, legs);
                // Both legs name slot 7, so each leg must read the same cached value.
                var prepare = new MeterPrepareEventArgs { OutputValid = OutputValidity.Valid };
                prepare.SourceInfoList.Add(new MeterPrepareEventArgs.SourceInfo(Prirora12Metering.Slot(7), default(MeterSourceFormattingInfo)));
                prepare.SourceInfoList.Add(new MeterPrepareEventArgs.SourceInfo(Prirora12Metering.Slot(7), default(MeterSourceFormattingInfo)));
                meter.Prepare(prepare);

                // A single update, so any smoothing would show as a level short of the target.
                meter.UpdateLevel();

                // 0x4000 normalises to about 0.50002, and 20·log10 of that is about -6.02 dB. The
                // first update already lands there.
                Assert.Equal(20 * Math.Log10(0x4000 / 32767.0), legs[0].Level, 6);
                Assert.Equal(legs[0].Level, legs[1].Level, 6);
            }
        }

        /// <summary>
        /// Initialises the meter data stores once, because PluginDataManager.Instance is shared by
        /// every test in the process.
        /// </summary>
        private static readonly Lazy<PluginDataManager> s_pluginData = new Lazy<PluginDataManager>(() =>
        {
            // As the program's plug-in controller init step does.
            PluginDataManager.Instance.InitialiseMeterDataStores();
            return PluginDataManager.Instance;
        });

        [Fact]
        public void AMeterPluginsLevelsLandInItsSlot_AndReadBackThroughThePluginMeterDomain()
        {
            var pluginData = s_pluginData.Value;
            // Adds slot 2. Slot 3, read at the end, is never added.
            pluginData.AddOrResetSlotId(PluginType.EPT_Meter, 2);

            pluginData.NewData(PluginType.EPT_Meter, 2, new PluginMeterDataMessage
            {
                PluginType = PluginType.EPT_Meter,
                DataType = (int)MeterPluginMeterType.MeterPluginMeterTypeMeterALevel,
                CurrentMeterValues = new[] { -12f, -6f },
                PeakValues = new[] { -3f, -2f },
                OverloadValues = new[] { false, true },
                OverloadInfHoldValues = new[] { false, true },
            });

            // Index 1 is the second element of each array: level -6, peak -2, and both overload
            // flags true.
            var rightLeg = PluginMeterUtils.GetMeterEntryFromPluginSlotInfo(PluginType.EPT_Meter, (int)MeterPluginMeterType.MeterPluginMeterTypeMeterALevel, 2, 1);
            var contents = MeterSlots.GetRawPeakOverloadValue(rightLeg).Value;
            // Plug-in meter slots report decibels full scale, so the levels are compared as dB
            // values.
            Assert.Equal(SignalFormat.DecibelsFullScale, MeterSlots.GetSignalFormat(rightLeg));
            Assert.Equal(-6, contents.Level);
            Assert.Equal(-2, contents.Peak);
            Assert.True(contents.IsOverload);
            Assert.True(contents.IsOverloadInfiniteHold);
            // A slot the meter plugin never added reads as the meter type's default.
            Assert.Equal(float.NegativeInfinity, pluginData.ReadProcessedMeterValue(PluginType.EPT_Meter, (int)MeterPluginMeterType.MeterPluginMeterTypeMeterALevel, 3, 0));
        }

        [Fact]
        public void ASlotLargerThanABatchIsSentWholeWhenItsEntrySizeDoesNotDivideTheBatchLimit()
        {
            // The graph collection whose values must all survive batching in the assertion below.
            var graph = new GraphDataCollection(PluginType.EPT_Meter, 0, 4, 0f, false, false, 1);
            graph.Grow(0);

            // 4 bytes an entry against a 6-byte limit: one entry a batch.
            var batches = graph.GetDataForSerializer(6);

            // All four values of the slot must appear across the batches, even though the slot is
            // larger than one batch.
            Assert.Equal(4, batches.Sum(batch => batch.CurrentMeterValues.Length));
        }

        [Fact]
        public void ATableClaimingMoreMetersThanItCarriesWritesOnlyTheMetersItCarries()
        {
            // Sends a raw message, not through Receive, so the count can differ from the number of
            // words carried.
            var link = Prirora12Metering.Link;

            // Count 5, but two words.
            link.Receive(DspBytes.Message(DspMessageCodes.METER_VALUE_TABLE_15BIT, Prirora12Metering.MeterTable, 24, 5, 0x0100, 0x0200));

            // The two words carried land in slots 24 and 25. Slot 26 is claimed by the count but
            // never sent, so it stays NaN.
            Assert.Equal(0x0200 / 32767.0, Prirora12Metering.Contents(25).Level, 6);
            Assert.True(double.IsNaN(Prirora12Metering.Contents(26).Level));
        }
    }
}
