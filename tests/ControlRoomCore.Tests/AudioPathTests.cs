using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.AudioServer.Common.AudioUtils;
using PRIRORA.AudioServer.Common.MixerGainApplyingLib;
using PRIRORA.AudioServer.Common.ProcessingBlockLib;
using PRIRORA.ControlRoomCore.AudioServer.BusFeeds;
using PRIRORA.ControlRoomCore.AudioServer.CentreSectionLib;
using PRIRORA.ControlRoomCore.AudioServer.PathLib;
using PRIRORA.ControlRoomCore.DspComms;
using PRIRORA.NetworkTypes;
using PRIRORA.SimpleControlProtocol.DspManagement;
using PRIRORA.SimpleControlProtocol.DspMessages;
using PRIRORA.SimpleControlProtocol.DspParameterMessages;
using PRIRORA.UtilsLib;
using Xunit;

namespace ControlRoomCore.Tests
{
    /// <summary>
    /// The PRIRORA 12 as the program's init builds it (040's PRIRORA12 section, in its order): the
    /// metering steps (Prirora12Metering), the DSP comms step with the managers Prirora12DspInit
    /// registers, here on a test DSP link of their own standing in for 039's tile link (a link has
    /// one parameter store), the path-to-unit mapping, the centre section's early init, the paths,
    /// then the centre section's post-path init. Made once: paths, functions and managers are
    /// process-wide.
    /// </summary>
    internal static class Prirora12Audio
    {
        private static readonly Lazy<TestDspConnection> s_link = new Lazy<TestDspConnection>(() =>
        {
            _ = TestMementoFileStorageProvider.Instance;
            _ = Prirora12Metering.Link;
            var link = new TestDspConnection();
            link.ConnectAndAnswerVersions();
            new PathInitialisation();
            Singleton<DspManagerStore>.Instance.RegisterCoefficientManager(typeof(Prirora12DspCoefficientNumber), 1, new Prirora12DspCoefficientManager(link));
            Singleton<DspManagerStore>.Instance.RegisterParameterManager(typeof(Prirora12DspParameterNumber), 1, new Prirora12DspParameterManager(link));
            int sentBefore = link.Sent.Count;
            PathInitialisation.Instance.RegisterPrirora12PathToUnitMapping();
            Singleton<CentreSectionInitialisation>.Instance.BuildPrirora12CentreSection();
            PathInitialisation.Instance.BuildPrirora12Paths();
            Singleton<CentreSectionInitialisation>.Instance.CompletePrirora12PostPathCentreSectionInit();
            SentByInit = link.Sent.Skip(sentBefore).ToList();
            return link;
        });

        public static TestDspConnection Link => s_link.Value;

        /// <summary>
        /// What the DSP link carried while the init steps ran.
        /// </summary>
        public static IReadOnlyList<byte[]> SentByInit { get; private set; }

        public static EventAssignerControl Control(string functionName, AssignerRegularity regularity, int regular)
        {
            _ = Link;
            var control = new EventAssignerControl(new ControlId($"AudioPathTests.{functionName}{regularity}{regular}", regularity, regular, 0));
            TestAssigner.Instance.AssignById(control, new FunctionId(functionName, regularity, regular, 0));
            return control;
        }
    }

    /// <summary>
    /// A bus feed's end of a pan section: it records when the section asks for its gains again.
    /// </summary>
    internal sealed class TestPanningDest : IPanningDest
    {
        private readonly Format m_format;

        public int GainsChangedCount;

        public TestPanningDest(Format format)
        {
            m_format = format;
        }

        public void PanGainsChanged() => GainsChangedCount++;

        public void GetDestFormats(out Format format, out Format[] formats)
        {
            format = m_format;
            formats = null;
        }
    }

    public class AudioPathTests
    {
        [Fact]
        public void APathsCutKeyIsSentToTheDspAsTheProtocolsBoolParameterMessage()
        {
            var link = Prirora12Audio.Link;
            // The monitor block of the monitor bus routing path drives the monitor cut parameter.
            var cut = Prirora12Audio.Control("Cut", AssignerRegularity.Prirora12MonitorBusRouting, 1);
            // The function takes input once the processor has reported the parameter (PARAM_VALUE_BOOL:
            // number, index, state, input valid, output valid), which arrives on the link's thread.
            var linkThread = new Thread(() => link.Receive(new byte[] { 5, 0, 7, 0, 0, 0, 0, 1, 1 }));
            linkThread.Start();
            linkThread.Join();
            link.Sent.Clear();

            cut.Send(SwitchValueEventArgs.Press);

            var expected = new UpdateBoolParameterDspMessage((ushort)Prirora12DspParameters.OUTPUT_BUS_CUT, 0, true).GetData();
            Assert.Equal(expected, link.Sent.Last());
            Assert.Equal(new byte[] { 4, 0, 7, 0, 0, 0, 1 }, link.Sent.Last());
        }

        [Fact]
        public void BuildingThePathsSetsEveryCrosspointOfTheProcessorsMixerTableSilent_AndNoneOfTheGapsInIt()
        {
            _ = Prirora12Audio.Link;
            var crosspoints = Prirora12Audio.SentByInit
                .Where(message => BitConverter.ToUInt16(message, 0) == (ushort)DspMessageCodes.COEFFICIENT_UPDATE_LINEAR_GAIN
                                  && BitConverter.ToUInt16(message, 2) == (ushort)Prirora12DspCoefficients.MIXER_CROSSPOINT_TABLE)
                .ToList();

            var validIndices = new Prirora12DspCoefficientNumber(Prirora12DspCoefficients.MIXER_CROSSPOINT_TABLE).ValidIndices();
            Assert.Equal(validIndices.OrderBy(index => index), crosspoints.Select(message => (int)BitConverter.ToUInt16(message, 4)).OrderBy(index => index));
            Assert.All(crosspoints, message => Assert.Equal(0u, BitConverter.ToUInt32(message, 6)));
            Assert.DoesNotContain(1, validIndices);
            Assert.DoesNotContain(235, validIndices);
        }

        [Fact]
        public void TheCentreSectionShowsTheSampleRateTheDspReports_AndLightsOnlyTheAdatChannelsThatRateCarries()
        {
            var link = Prirora12Audio.Link;
            var sampleRate = Prirora12Audio.Control("ReportedSampleRate", AssignerRegularity.Prirora12CentreSection, 1);
            ValueEventArgs shownRate = null;
            sampleRate.DisplayChanged += (sender, e) => shownRate = e;
            var adatLeds = Enumerable.Range(1, 8).Select(regular => Prirora12Audio.Control("SourceValid", AssignerRegularity.Prirora12AdatIn, regular)).ToList();
            var shownLeds = new ValueEventArgs[8];
            for (int i = 0; i < 8; i++)
            {
                int led = i;
                adatLeds[i].DisplayChanged += (sender, e) => shownLeds[led] = e;
            }

            // PARAM_VALUE_INT for the sample rate: number, index, value, initial, min, max, then the
            // input valid and output valid bytes.
            link.Receive(IntParameterValue((ushort)Prirora12DspParameters.SAMPLE_RATE, 0, 96000));

            Assert.Equal(EnumValueEventArgs<SampleRate>.GetEnumValueEventArgs(SampleRate.Rate96000), shownRate);
            Assert.All(shownLeds.Take(4), shown => Assert.Equal(LedValueEventArgs.On, shown));
            Assert.All(shownLeds.Skip(4), shown => Assert.Equal(LedValueEventArgs.Off, shown));

            link.Receive(IntParameterValue((ushort)Prirora12DspParameters.SAMPLE_RATE, 0, 48000));
            Assert.All(shownLeds, shown => Assert.Equal(LedValueEventArgs.On, shown));
        }

        [Fact]
        public void TheMeterTableGivesEachPathsLegsTheProcessorsSlotsInTableOrder_AndALegOutsideItsRegularityNone()
        {
            var meterSlots = Prirora12MeterSlotAddresser.Instance;

            // 4 line inputs, 8 multitrack outs, the monitor bus (2 legs), main monitors 3 and 4,
            // headphones A and B (2 legs each), 8 multitrack ins, talkback: the 29 meters of the table.
            Assert.Equal(29, meterSlots.TotalNumSlots);
            Assert.Equal(3, meterSlots.GetAddressSlot(AssignerRegularity.LineIn, 4, 0));
            Assert.Equal(13, meterSlots.GetAddressSlot(AssignerRegularity.MonitorBus, 1, 1));
            Assert.Equal(14, meterSlots.GetAddressSlot(AssignerRegularity.MainMonitor, 3, 0));
            // The second leg of a one-slot path is its sibling's slot.
            Assert.Equal(15, meterSlots.GetAddressSlot(AssignerRegularity.MainMonitor, 3, 1));
            Assert.Equal(19, meterSlots.GetAddressSlot(AssignerRegularity.Headphones, 2, 1));
            Assert.Equal(28, meterSlots.GetAddressSlot(AssignerRegularity.Talkback, 1, 0));

            Assert.Null(meterSlots.GetAddressSlot(AssignerRegularity.MainMonitor, 2, 0));
            Assert.Null(meterSlots.GetAddressSlot(AssignerRegularity.Headphones, 2, 2));
            Assert.Null(meterSlots.GetAddressSlot(AssignerRegularity.Solo, 1, 0));
        }

        [Fact]
        public void APathPannerSpreadsAMonoSourceOverAStereoDestWithConstantPower_AndTurningItReappliesTheDestsGains()
        {
            _ = Prirora12Audio.Link;
            var panBlock = new PanProcessingBlock(AssignerRegularity.Prirora12MainUnit, 1, AutoSection.Monitor, true, false, false, false);
            var dest = new TestPanningDest(Format.Stereo);
            panBlock.PanSection.AddPanningDest(dest);
            var left = Format.Stereo.FormatComponents[0];
            var right = Format.Stereo.FormatComponents[1];

            Assert.Equal(Math.Sqrt(0.5), panBlock.PanSection.GetPanGain(left, 0), 6);
            Assert.Equal(Math.Sqrt(0.5), panBlock.PanSection.GetPanGain(right, 0), 6);
            // A mono destination takes the source whole.
            Assert.Equal(1.0, panBlock.PanSection.GetPanGain(Format.Mono.FormatComponents[0], 0));

            Prirora12Audio.Control("Pan", AssignerRegularity.Prirora12MainUnit, 1).Send(new RealValueEventArgs(1.0));

            Assert.Equal(0.0, panBlock.PanSection.GetPanGain(left, 0), 6);
            Assert.Equal(1.0, panBlock.PanSection.GetPanGain(right, 0), 6);
            Assert.Equal(1, dest.GainsChangedCount);
        }

        private static byte[] IntParameterValue(ushort number, ushort index, int value)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write((ushort)DspMessageCodes.PARAM_VALUE_INT);
                writer.Write(number);
                writer.Write(index);
                writer.Write(value);
                writer.Write(value);
                writer.Write(0);
                writer.Write(192000);
                writer.Write((byte)1);
                writer.Write((byte)1);
                writer.Flush();
                return stream.ToArray();
            }
        }
    }
}
