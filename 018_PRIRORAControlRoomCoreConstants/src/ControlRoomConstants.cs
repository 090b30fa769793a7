/*
 * Holds fixed sizes, 1-based key and bank numbering, product and folder names, per-user data
 * paths, regularity sets and PRIRORA12 meter limits for the control room. Each numbering list
 * comes from Enumerable.Range(1, N), so its First and Last properties are always 1 and N. Those
 * lists are expression-bodied properties, so every read builds a new list. The static readonly
 * fields are computed once, in textual order, when the type is first used, and they draw on Sizes,
 * AssignerRegularityHelper and SystemFilePaths.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Constants;
using PRIRORA.TalbeVik;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PRIRORA.ControlRoomCore.Constants
{
    public static class ControlRoomConstants
    {
        public const int MaxSelectablePluginDawHosts = 3;

        public const int NumUf8SoftKeyBanks = 5;
        public const int NumUf8SoftKeysPerBank = 8;
        public const int NumUf1SoftKeyBanks = 10;
        public const int NumUf1SoftKeysPerBank = 4;
        public const int Uf1ChannelStripPluginNumOfPages = 8;
        public const int Uf1NumMeterPluginAnalogueMeterPages = 2;
        public const int Uf1NumMeterPluginRtaPages = 3;
        public const int Uf1NumMeterPluginOverviewPages = 2;

        /// <summary>
        /// Each read allocates the list [1, 2, 3, 4, 5], which gives FirstUf8SoftKeyBank = 1 and
        /// LastUf8SoftKeyBank = 5. If NumUf8SoftKeyBanks were 0, both First and Last would throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static IReadOnlyList<int> AllUf8SoftKeyBanks => Enumerable.Range(1, NumUf8SoftKeyBanks).ToList();
        public static int FirstUf8SoftKeyBank => AllUf8SoftKeyBanks[0];
        public static int LastUf8SoftKeyBank => AllUf8SoftKeyBanks[NumUf8SoftKeyBanks - 1];

        /// <summary>
        /// UF1 banks run 1 to 10, so LastUf1SoftKeyBank is 10.
        /// </summary>
        public static IReadOnlyList<int> AllUf1SoftKeyBanks => Enumerable.Range(1, NumUf1SoftKeyBanks).ToList();
        public static int FirstUf1SoftKeyBank => AllUf1SoftKeyBanks[0];
        public static int LastUf1SoftKeyBank => AllUf1SoftKeyBanks[NumUf1SoftKeyBanks - 1];

        public const int NumUf8ViewKeys = 3;
        /// <summary>
        /// View keys are numbered 1 to 3.
        /// </summary>
        public static IReadOnlyList<int> AllUf8ViewKeyNumbers => Enumerable.Range(1, NumUf8ViewKeys).ToList();
        public static int FirstUf8ViewKeyNumber => AllUf8ViewKeyNumbers[0];
        public static int LastUf8ViewKeyNumber => AllUf8ViewKeyNumbers[NumUf8ViewKeys - 1];

        public const int NumUf1SecondaryTransportKeys = 6;
        /// <summary>
        /// Secondary transport keys are numbered 1 to 6.
        /// </summary>
        public static IReadOnlyList<int> AllUf1SecondaryTransportKeyNumbers => Enumerable.Range(1, NumUf1SecondaryTransportKeys).ToList();
        public static int FirstUf1SecondaryTransportKeyNumber => AllUf1SecondaryTransportKeyNumbers[0];
        public static int LastUf1SecondaryTransportKeyNumber => AllUf1SecondaryTransportKeyNumbers[NumUf1SecondaryTransportKeys - 1];

        public const int NumFootSwitches = 2;
        public const int NoTransportMasterLayerValue = 0;

        /// <summary>
        /// Foot switches are numbered 1 and 2.
        /// </summary>
        public static IReadOnlyList<int> AllFootSwitchNumbers => Enumerable.Range(1, NumFootSwitches).ToList();
        public static int FirstFootSwitchNumber => AllFootSwitchNumbers[0];
        public static int LastFootSwitchNumber => AllFootSwitchNumbers[NumFootSwitches - 1];

        // The number of pairs of ports used for communication with DAWs or other PlugInMixers.
        public static readonly int NumMidiPortsPerDaw = (int)Sizes.NumMidiPorts / AssignerRegularityHelper.Max(AssignerRegularity.PluginMixers);

        /// <summary>
        /// Built once at type initialisation as [1, 2, 3], one entry per selectable plugin DAW
        /// host, unlike the numbering properties above, which rebuild their list on every read.
        /// </summary>
        public static readonly IReadOnlyList<int> PluginDawHostRegulars = Enumerable.Range(1, MaxSelectablePluginDawHosts).ToList();

        public const string ExternalCommsMulticastAddress = "234.0.0.118";

        public const string ControlSetupName = "Control Setup";
        public const string NucleusXProductName = "PRIRORA UF-8";
        public const string PluginMixerProductName = "PRIRORA UC-1";

        // Dir names and paths
        public const string NucleusXDataDirName = "UF8";
        /// <summary>
        /// Combined once, when the type is initialised, from the shared per-user data folder and
        /// the sub-folder name, and cached after that; the other product data paths below follow
        /// the same pattern.
        /// </summary>
        public static string NucleusXDataDirectoryPath { get; } =
            Path.Combine(SystemFilePaths.ProductPerUserVisibleDataDir, NucleusXDataDirName);

        public const string PluginControllerDataDirName = "UC1";
        public static string PluginControllerDataDirectoryPath { get; } =
            Path.Combine(SystemFilePaths.ProductPerUserVisibleDataDir, PluginControllerDataDirName);

        public const string Prirora12DataDirName = "PRIRORA12";
        public static string Prirora12DataDirectoryPath { get; } =
            Path.Combine(SystemFilePaths.ProductPerUserVisibleDataDir, Prirora12DataDirName);

        public const string Uf1DataDirName = "UF1";
        public static string Uf1DataDirectoryPath { get; } =
            Path.Combine(SystemFilePaths.ProductPerUserVisibleDataDir, Uf1DataDirName);

        public const string MidiCcDataDirName = "MIDICC";
        public static string MidiCcDataDirectoryPath { get; } =
            Path.Combine(SystemFilePaths.ProductPerUserVisibleDataDir, MidiCcDataDirName);

        // Autosave Directories
        public const string NucleusXAutoSaveDirName = "UF8 Profiles";
        /// <summary>
        /// The autosave names are plain folder names, and unlike the data directories they are not
        /// combined into paths here.
        /// </summary>
        public const string PluginControllerAutoSaveDirName = "UC1 Settings";
        public const string Prirora12AutoSaveDirName = "PRIRORA12 Settings";
        public const string Uf1AutoSaveDirName = "UF1 Settings";
        public const string MidiCcAutoSaveDirName = "MidiCc Settings";

        /// <summary>
        /// Shown in place of an instance name when none is selected.
        /// </summary>
        public const string NoSelectedInstanceString = "-------";

        public const int NumPrirora12UserKeys = 3;
        public const int Prirora12VmDisplayPathNameMaxLength = 12;

        /// <summary>
        /// Regularities which allow the channel strip plugin to operate on an object.
        /// </summary>
        public static IReadOnlyCollection<AssignerRegularity> ValidChannelStripPluginRegularities { get; } = new HashSet<AssignerRegularity> {
            AssignerRegularity.PerNativeChannelStripPlugin,
            AssignerRegularity.PerPrirora4kBChannelStripPlugin,
            AssignerRegularity.PerPrirora4kEChannelStripPlugin,
        };

        /// <summary>
        /// Exposed as IReadOnlyCollection over a HashSet; LINQ Contains uses the set's hash lookup
        /// because HashSet implements ICollection.
        /// </summary>
        public static IReadOnlyCollection<AssignerRegularity> ValidBusCompPluginRegularities { get; } =
            new HashSet<AssignerRegularity>
            {
                AssignerRegularity.PerNativeBusCompPlugin
            };

        /// <summary>
        /// Regularities which allow the meter plugin to operate on an object.
        /// </summary>
        public static IReadOnlyCollection<AssignerRegularity> ValidMeterPluginRegularities { get; } =
            new HashSet<AssignerRegularity>
            {
                AssignerRegularity.PerPriroraMeterPlugin,
            };

        /// <summary>
        /// Must stay declared above s_prirora12AllBusRegularities and the public arrays: static
        /// initialisers run in textual order, and moving it down would make Concat and ToArray
        /// receive null and throw.
        /// </summary>
        private static readonly HashSet<AssignerRegularity> s_prirora12AuxBusRegularities = new HashSet<AssignerRegularity>
            {
                AssignerRegularity.Prirora12AudioEngineEngineOutputAuxX,
                AssignerRegularity.Prirora12AudioEngineEngineOutputAuxY
            };

        /// <summary>
        /// Holds the main output followed by both aux buses, three regularities in total.
        /// </summary>
        private static readonly HashSet<AssignerRegularity> s_prirora12AllBusRegularities = new HashSet<AssignerRegularity>(
            new[] { AssignerRegularity.Prirora12AudioEngineEngineOutputMain }.Concat(s_prirora12AuxBusRegularities));

        /// <summary>
        /// The arrays are snapshots copied from the HashSets at initialisation; HashSet gives no
        /// ordering guarantee, so callers should not depend on element order.
        /// </summary>
        public static readonly AssignerRegularity[] Prirora12AuxBusRegularities = s_prirora12AuxBusRegularities.ToArray();
        public static readonly AssignerRegularity[] AllPrirora12BusRegularities = s_prirora12AllBusRegularities.ToArray();

        public const short Prirora12LinearSignalMeterType = 0;

        public const int NumberOfUsbAudioDeviceMeterTypes = 1;

        public const int MaxUsbAudioDeviceMeterLegCount = 1;
        /// <summary>
        /// Caps the number of USB audio device meters at 29, with one leg and one meter type each.
        /// </summary>
        public const int MaxNumberOfUsbAudioDeviceMeters = 29;  // Maximum supported number of USB Busses

        /// <summary>
        /// The limit below, 1e12 nanoseconds, equals 1000 seconds.
        /// </summary>
        public const double Prirora12MeterPeakHoldDurationMin = 0;
        // 1 trillion nanoseconds i.e. '1_000_000_000_000' nanoseconds
        public const double Prirora12MeterPeakHoldDurationMax = 1e+12;
        public const double Prirora12MeterPeakHoldDurationMaxScaledValue = 10;
        // The PRIRORA12 FPGA supports an 'infinite' peak hold value.
        public const bool Prirora12PeakHoldDurationSupportsInfinite = true;
        public const double Prirora12MeterPeakHoldDurationInit = 3.0;

        /// <summary>
        /// The default overload hold equals Prirora12MeterPeakHoldDurationMax, 1e12.
        /// </summary>
        public const double Prirora12MeterOverloadHoldDefaultDuration = 1e+12;
        // The PRIRORA12 FPGA supports an 'infinite' overload peak hold value.
        public static bool Prirora12OverloadHoldDurationSupportsInfinite => true;
    }
}
