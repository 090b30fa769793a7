using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Rules over <see cref="AssignerRegularity"/>: which regulars each regularity has, how a regular
    /// maps to a 0-based index, the short label and the hash name, and which regularities are
    /// slaves of a master regularity.
    /// </summary>
    /// <remarks>
    /// Each regularity owns one contiguous range of regulars, Min to Max. Regulars are 1-based,
    /// except NotSet and PerConsole, whose only regular is 0 (console-wide functions are made with
    /// regular 0). A Dsp regularity is the slave of the regularity of the same path type (PerDspChan
    /// of PerChan and so on) and has the same range.
    /// </remarks>
    public static class AssignerRegularityHelper
    {
        private struct RegularRange
        {
            public readonly int Min;
            public readonly int Max;

            public RegularRange(int min, int max)
            {
                Min = min;
                Max = max;
            }
        }

        /// <summary>
        /// DAWs controlled at once: 12 DAW MIDI ports, 4 to a DAW (LayerToVirtualMidiPortMapper), and
        /// a layer is the DAW of the same number (SelectLayer1IfValid to SelectLayer3IfValid).
        /// </summary>
        private const int NumDaws = 3;

        /// <summary>
        /// Each NucleusX tile of a layer drives one of the layer's DAW MIDI ports (036
        /// DawPortChangeHandler, 041 UfUtils.GetMidiPortNumber), and a DAW has 4 of them.
        /// </summary>
        private const int NumNucleusXTiles = 4;

        /// <summary>
        /// Number of regulars of each master regularity; every range starts at 1. PerRack and
        /// PerRackSlot follow EffectsRackMap (rack slots interleaved over the racks), the MIDI and
        /// DAW counts follow Sizes.
        /// </summary>
        private static readonly Dictionary<AssignerRegularity, int> s_numRegulars = new Dictionary<AssignerRegularity, int>
        {
            { AssignerRegularity.PerStrip, 8 },
            { AssignerRegularity.PerBay, 4 },
            { AssignerRegularity.PerSurface, 4 },
            { AssignerRegularity.PerProxy, 4 },
            { AssignerRegularity.PerChan, 64 },
            { AssignerRegularity.PerAux, 24 },
            { AssignerRegularity.PerStem, 16 },
            { AssignerRegularity.PerMaster, 4 },
            { AssignerRegularity.PerDryChan, 64 },
            { AssignerRegularity.PerDryAux, 24 },
            { AssignerRegularity.PerDryStem, 16 },
            { AssignerRegularity.PerDryMaster, 4 },
            { AssignerRegularity.PerAutomatic, 1 },
            { AssignerRegularity.PerAssigner, 1 },
            { AssignerRegularity.PerRackObject, 32 },
            { AssignerRegularity.PerRack, 4 },
            { AssignerRegularity.PerRackSlot, 32 },
            { AssignerRegularity.PerMuteGroup, 8 },
            { AssignerRegularity.PerVca, 16 },
            { AssignerRegularity.PerTalkbackChan, 4 },
            { AssignerRegularity.PerLayer, 8 },
            { AssignerRegularity.PerBank, 8 },
            { AssignerRegularity.PerSoloBus, 2 },
            { AssignerRegularity.PerSoloChan, Constants.Sizes.NumSoloChannelExtInputs },
            { AssignerRegularity.PerMatrixChan, 16 },
            { AssignerRegularity.PerMatrix, 1 },
            { AssignerRegularity.PerMadiCard, 4 },
            { AssignerRegularity.PerBlacklightCard, 4 },
            { AssignerRegularity.PerEffectsLoop, 8 },
            { AssignerRegularity.PerInternalIO, 1 },
            { AssignerRegularity.PerRehearsalSlot, Constants.Sizes.NumGroupRehearsalModeFunctions },
            { AssignerRegularity.PerAutomationCue, 999 },
            { AssignerRegularity.PerRemoteIODevice, 32 },
            { AssignerRegularity.PerNetworkIOCard, 4 },
            { AssignerRegularity.PerTrackBus, 48 },
            { AssignerRegularity.PerMixMinus, 16 },
            { AssignerRegularity.PerAutoMixGroup, 8 },
            { AssignerRegularity.PerAflBus, 1 },
            { AssignerRegularity.PerPflBus, 1 },
            { AssignerRegularity.PerToneBus, 1 },
            { AssignerRegularity.PerIdentBus, 1 },
            { AssignerRegularity.PerStudioMonitor, 2 },
            { AssignerRegularity.PerMonitorSection, 1 },
            { AssignerRegularity.PerEvent, 100 },
            { AssignerRegularity.PerScreen, 4 },
            { AssignerRegularity.PerKvmCard, 4 },
            { AssignerRegularity.PerMeterBridgeSlot, 32 },
            { AssignerRegularity.PerControllerChan, 8 },
            { AssignerRegularity.PerControllerMaster, 1 },
            { AssignerRegularity.PerLocalAutomatedSurface, 1 },
            { AssignerRegularity.PerRemoteAutomatedSurface, 4 },
            { AssignerRegularity.PerTacoBank, 8 },
            { AssignerRegularity.PerControlledDaw, NumDaws },
            { AssignerRegularity.PerDawControlMidiPort, 12 },
            { AssignerRegularity.PerDawChan, 12 * Constants.Sizes.NumDawChannelsPerMidiPort },
            { AssignerRegularity.PerMeterBridgeScreen, 5 },
            { AssignerRegularity.PerChannelView, 8 },
            { AssignerRegularity.PerIpMidiPort, Constants.Sizes.NumIpMidiPorts },
            { AssignerRegularity.PerSignalSwitcher, 8 },
            { AssignerRegularity.PerTalkbackGroup, 8 },
            { AssignerRegularity.PerOscDevice, 8 },
            { AssignerRegularity.PerOscControlPath, 64 },
            { AssignerRegularity.PerDawLayer, NumDaws },
            { AssignerRegularity.PerNucleusXTile, NumNucleusXTiles },
            { AssignerRegularity.PerSoftKey, 8 },
            { AssignerRegularity.PerSoftKeyBank, 8 },
            { AssignerRegularity.PerPluginControllerTile, 4 },
            { AssignerRegularity.PerNativeChannelStripPlugin, 64 },
            { AssignerRegularity.PerNativeBusCompPlugin, 8 },
            { AssignerRegularity.PerPluginMixerChannelStripSlot, 64 },
            { AssignerRegularity.PerPluginMixerBusCompSlot, 8 },
            { AssignerRegularity.PerPluginMixerBusCompThumbnailSlot, 8 },
            { AssignerRegularity.PerPrirora12Unit, 1 },
            { AssignerRegularity.PerPrirora12AnalogueInput, 4 },
            { AssignerRegularity.PerPrirora12DigitalInput, 8 },
            { AssignerRegularity.PerPrirora12PlaybackReturn, 8 },
            { AssignerRegularity.PerPrirora12TalkbackChan, 2 },
            { AssignerRegularity.PerPrirora12MonitorOut, 4 },
            { AssignerRegularity.PerPrirora12LineOut, 2 },
            { AssignerRegularity.PerPrirora12HeadphoneOut, 2 },
            { AssignerRegularity.PerPrirora12AflBus, 1 },
            { AssignerRegularity.PerUf1Tile, 1 },  // one UF1: 041 builds its groups for Min(PerUf1Tile) alone
            { AssignerRegularity.PerPrirora4kBChannelStripPlugin, 64 },

            // Regularities the later parts use. Counts marked (guess) have no caller that shows them.
            { AssignerRegularity.UfLayer, 3 },
            { AssignerRegularity.PerUf8Layer, 3 },
            { AssignerRegularity.PerTileStripRegularity, Constants.Sizes.NumStripsPerNucleusXTile * NumNucleusXTiles },
            { AssignerRegularity.PerPrirora4kEChannelStripPlugin, 64 },  // (guess)
            { AssignerRegularity.PerPriroraMeterPlugin, 64 },  // (guess)
            { AssignerRegularity.UsbBusses, 29 },
            // Channel strip and meter plug-in targets (018): as many as the written plug-in
            // regularities.
            { AssignerRegularity.WindowsAudioOutputLeg1, 64 },  // (guess)
            { AssignerRegularity.PluginMixersBus1, 64 },  // (guess)
            { AssignerRegularity.AvbBusses, 64 },  // (guess)
            { AssignerRegularity.ReaperResourceRegular, 64 },  // (guess)
            { AssignerRegularity.MonitorBus, 1 },
            // PRIRORA12 audio engine paths (018): the outputs pair left and right legs (stereo
            // linking, balance panner); the inputs and talkbacks take a centre panner, so one leg
            // each; the USB loopback capture is taken as a stereo pair (a guess).
            { AssignerRegularity.Prirora12AudioEngineInputInput1, 1 },
            { AssignerRegularity.Prirora12AudioEngineInputInput2, 1 },
            { AssignerRegularity.Prirora12AudioEngineInputVirtualTalkbackOne, 1 },
            { AssignerRegularity.Prirora12AudioEngineInputVirtualTalkbackTwo, 1 },
            { AssignerRegularity.Prirora12AudioEngineEngineOutputAuxX, 2 },
            { AssignerRegularity.Prirora12AudioEngineEngineOutputAuxY, 2 },
            { AssignerRegularity.Prirora12AudioEngineEngineOutputMain, 2 },
            { AssignerRegularity.Prirora12AudioEngineDspUsbLoopbackCapture, 2 },  // (guess)
            { AssignerRegularity.Prirora12Monitor, 1 },  // (guess)
            { AssignerRegularity.Prirora12MonitorBuses, 1 },  // (guess)
            { AssignerRegularity.Prirora12MonitorInputs, 1 },  // (guess)
            { AssignerRegularity.Prirora12MonitorTalkbackInputs, 1 },  // (guess)
            { AssignerRegularity.Prirora12MonitorBusRouting, 1 },  // (guess)
            { AssignerRegularity.Prirora12WordClockInput, 1 },  // (guess)
            { AssignerRegularity.Prirora12MainInput, 1 },  // (guess)
            { AssignerRegularity.Prirora12MainTalkbackInput, 1 },  // (guess)
            { AssignerRegularity.Prirora12SurroundIo, 1 },  // (guess)
            { AssignerRegularity.Prirora12AltsAndTb, 1 },  // (guess)
            { AssignerRegularity.Prirora12MainOutput, 1 },  // (guess)
            { AssignerRegularity.Prirora12AesSource, 1 },  // (guess)
            { AssignerRegularity.Prirora12TalkbackFromInput, 1 },  // (guess)
            { AssignerRegularity.Prirora12TalkbackFromClient, 1 },  // (guess)
            { AssignerRegularity.Prirora12TalkbackFromMics, 1 },  // (guess)
            { AssignerRegularity.Prirora12Meter, 1 },  // (guess)
            { AssignerRegularity.Prirora12AdatIn, 8 },  // one per channel of the one ADAT port at 48 kHz (033 DigitalAudioParamProcessingBlock)
            { AssignerRegularity.Prirora12CentreSection, 1 },  // (guess)
            { AssignerRegularity.Prirora12Dsp, 1 },  // (guess)
            { AssignerRegularity.LocalisePcLeft, 1 },  // (guess)
            { AssignerRegularity.LocalisePcRight, 1 },  // (guess)
            { AssignerRegularity.MacVirtualMidiInputAssignerRegular, Constants.Sizes.NumIpMidiPorts },  // (guess)
            { AssignerRegularity.PerMeterPluginSlot, 8 },  // (guess)
            { AssignerRegularity.PerProjectPluginSlot, 64 },  // (guess)
            { AssignerRegularity.Uf1ScreenSwitches, 4 },  // (guess)
            { AssignerRegularity.MidiEndpoint, Constants.Sizes.NumIpMidiPorts },  // (guess)
            { AssignerRegularity.TestMode, 1 },  // (guess)
            { AssignerRegularity.Virtual, 1 },  // (guess)
            // 025 AssignerVariable: one variable function and its control per name.
            { AssignerRegularity.variable, 1 },
            { AssignerRegularity.variableControl, 1 },
        };

        /// <summary>
        /// Slave regularity to its master.
        /// </summary>
        private static readonly Dictionary<AssignerRegularity, AssignerRegularity> s_masters = new Dictionary<AssignerRegularity, AssignerRegularity>
        {
            { AssignerRegularity.PerDspChan, AssignerRegularity.PerChan },
            { AssignerRegularity.PerDspAux, AssignerRegularity.PerAux },
            { AssignerRegularity.PerDspStem, AssignerRegularity.PerStem },
            { AssignerRegularity.PerDspMaster, AssignerRegularity.PerMaster },
            { AssignerRegularity.PerDspDryChan, AssignerRegularity.PerDryChan },
            { AssignerRegularity.PerDspDryAux, AssignerRegularity.PerDryAux },
            { AssignerRegularity.PerDspDryStem, AssignerRegularity.PerDryStem },
            { AssignerRegularity.PerDspDryMaster, AssignerRegularity.PerDryMaster },
            { AssignerRegularity.PerDspRackObject, AssignerRegularity.PerRackObject },
            { AssignerRegularity.PerSlaveRackMeter, AssignerRegularity.PerRackObject },
            { AssignerRegularity.PerDspTalkbackChan, AssignerRegularity.PerTalkbackChan },
            { AssignerRegularity.PerDspSoloChan, AssignerRegularity.PerSoloChan },
            { AssignerRegularity.PerDspMatrixChan, AssignerRegularity.PerMatrixChan },
            { AssignerRegularity.PerDspTrackBus, AssignerRegularity.PerTrackBus },
            { AssignerRegularity.PerDspMixMinus, AssignerRegularity.PerMixMinus },
            { AssignerRegularity.PerDspAflBus, AssignerRegularity.PerAflBus },
            { AssignerRegularity.PerDspPflBus, AssignerRegularity.PerPflBus },
            { AssignerRegularity.PerDspToneBus, AssignerRegularity.PerToneBus },
            { AssignerRegularity.PerDspIdentBus, AssignerRegularity.PerIdentBus },
        };

        private static readonly Dictionary<AssignerRegularity, RegularRange> s_ranges = BuildRanges();

        /// <summary>
        /// The first name declared for each value. The later names are other parts' names for the
        /// same value, and Enum.ToString may return any of them.
        /// </summary>
        private static readonly Dictionary<AssignerRegularity, string> s_names =
            typeof(AssignerRegularity).GetFields(BindingFlags.Public | BindingFlags.Static)
                .OrderBy(field => field.MetadataToken)
                .GroupBy(field => (AssignerRegularity)field.GetValue(null))
                .ToDictionary(group => group.Key, group => group.First().Name);

        private static readonly Dictionary<AssignerRegularity, string> s_labels =
            Enum.GetValues(typeof(AssignerRegularity)).Cast<AssignerRegularity>().Distinct()
                .ToDictionary(regularity => regularity, MakeLabel);

        private static Dictionary<AssignerRegularity, RegularRange> BuildRanges()
        {
            var ranges = new Dictionary<AssignerRegularity, RegularRange>
            {
                { AssignerRegularity.NotSet, new RegularRange(0, 0) },
                { AssignerRegularity.PerConsole, new RegularRange(0, 0) },
            };
            foreach (var entry in s_numRegulars)
            {
                ranges[entry.Key] = new RegularRange(1, entry.Value);
            }

            // A slave has the regulars of its master.
            foreach (var entry in s_masters)
            {
                ranges[entry.Key] = ranges[entry.Value];
            }

            return ranges;
        }

        /// <summary>
        /// "PerDryChan" gives "DryChan"; NotSet keeps its name.
        /// </summary>
        private static string MakeLabel(AssignerRegularity regularity)
        {
            var name = FirstName(regularity);
            return name.StartsWith("Per", StringComparison.Ordinal) && name.Length > 3 ? name.Substring(3) : name;
        }

        private static RegularRange Range(AssignerRegularity regularity)
        {
            if (s_ranges.TryGetValue(regularity, out var range))
            {
                return range;
            }

            throw new ArgumentOutOfRangeException(nameof(regularity), regularity, "Regularity has no regulars.");
        }

        public static int Min(this AssignerRegularity regularity)
        {
            return Range(regularity).Min;
        }

        public static int Max(this AssignerRegularity regularity)
        {
            return Range(regularity).Max;
        }

        public static int NumRegulars(this AssignerRegularity regularity)
        {
            var range = Range(regularity);
            return range.Max - range.Min + 1;
        }

        /// <summary>
        /// Min to Max in ascending order.
        /// </summary>
        public static IEnumerable<int> AllRegulars(this AssignerRegularity regularity)
        {
            var range = Range(regularity);
            return Enumerable.Range(range.Min, range.Max - range.Min + 1);
        }

        /// <summary>
        /// False for NotSet, whose only regular 0 stands for "no regular", and for a regularity
        /// with no range.
        /// </summary>
        public static bool AnyValidRegulars(this AssignerRegularity regularity)
        {
            return regularity != AssignerRegularity.NotSet && s_ranges.ContainsKey(regularity);
        }

        public static bool IsRegularValid(this AssignerRegularity regularity, int regular)
        {
            return s_ranges.TryGetValue(regularity, out var range) && regular >= range.Min && regular <= range.Max;
        }

        /// <summary>
        /// 0-based position of the regular in its regularity: Min gives 0, Max gives NumRegulars - 1.
        /// A regular outside the range throws ArgumentOutOfRangeException.
        /// </summary>
        public static int ToIndex(this AssignerRegularity regularity, int regular)
        {
            if (!IsRegularValid(regularity, regular))
            {
                throw new ArgumentOutOfRangeException(nameof(regular), regular, $"Not a regular of {regularity}.");
            }

            return regular - Range(regularity).Min;
        }

        /// <summary>
        /// Short name for display and diagnostics.
        /// </summary>
        public static string Label(this AssignerRegularity regularity)
        {
            return s_labels.TryGetValue(regularity, out var label) ? label : regularity.ToString();
        }

        /// <summary>
        /// The name that goes into id hashes. The id hash reads only its first two characters, so
        /// they are the value in two hex digits, one code per value whatever name made it; the
        /// first name declared follows, for display ("6C PerUf8Layer").
        /// </summary>
        public static string HashName(this AssignerRegularity regularity)
        {
            return ((int)regularity).ToString("X2") + " " + FirstName(regularity);
        }

        /// <summary>
        /// For a value with several names, the first one declared.
        /// </summary>
        private static string FirstName(AssignerRegularity regularity)
        {
            return s_names.TryGetValue(regularity, out var name) ? name : regularity.ToString();
        }

        public static bool IsSlaveRegularity(this AssignerRegularity regularity)
        {
            return s_masters.ContainsKey(regularity);
        }

        /// <summary>
        /// The master of a slave regularity; any other regularity is its own master.
        /// </summary>
        public static AssignerRegularity GetMasterRegularity(this AssignerRegularity regularity)
        {
            return s_masters.TryGetValue(regularity, out var master) ? master : regularity;
        }
    }
}
