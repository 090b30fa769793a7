/*
 * Holds enums shared across the network types: units, tile types, OS version, tile test modes,
 * video formats, updater states, path numbering and selection, panner and mono modes, fader feel,
 * controller screen layouts, processing locations, link modes and plugin version status. Many
 * enums give one value several names. C# allows this, but Enum.ToString and Enum.GetName return
 * just one of those names, and which one is not defined, so code that stores or compares names can
 * see a different spelling. Where an alias carries a DescriptionAttribute, it repeats its target's
 * text.
 */
using System.ComponentModel;
using System.Reflection;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Metric is 0, so an unset field is metric.
    /// </summary>
    public enum UnitsSystem
    {
        Metric,
        Imperial
    }

    public enum TileType
    {
        /// <summary>
        /// Unknown (0) also carries a ProtoEnumAttribute that gives it the name "TileType_Unknown"
        /// for protobuf-net.
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "TileType_Unknown")]
        [System.ComponentModel.Description("Unknown Tile")]
        Unknown = 0,

        [System.ComponentModel.Description("Channel Tile")]
        LiveChannel = 1,

        [System.ComponentModel.Description("Control Tile")]
        LiveControl = 2,

        [System.ComponentModel.Description("L500 Master Tile")]
        L500Master = 3,

        [System.ComponentModel.Description("L200 Master Tile")]
        L200Master = 4,

        [System.ComponentModel.Description("L100 Master Tile")]
        L100Master = 5,

        [System.ComponentModel.Description("L300 Master Tile")]
        L300Master = 6,

        [System.ComponentModel.Description("Expander Tile")]
        LiveExpander = 7,

        [System.ComponentModel.Description("Channel Tile with Meters")]
        BroadcastChannel = 8,

        [System.ComponentModel.Description("Master Tile")]
        BroadcastMaster = 9,

        [System.ComponentModel.Description("Control Tile")]
        BroadcastControl = 10,

        [System.ComponentModel.Description("TCR Power Tile")]
        BroadcastTcrPower = 11,

        [System.ComponentModel.Description("Channel Tile Without Meters")]
        Ts300Channel = 12,

        [System.ComponentModel.Description("S300 Master Tile")]
        Ts300Master = 13,

        [System.ComponentModel.Description("S300 Master Tile with 5\" meter screen")]
        Ts300MasterWithTiny = 14,

        [System.ComponentModel.Description("L350/L550/L650 Control Tile")]
        Lx50Control = 15,

        [System.ComponentModel.Description("PRIRORA UF8")]
        NucleusX = 16,

        [System.ComponentModel.Description("PRIRORA UC1")]
        PluginController = 17,

        [System.ComponentModel.Description("L450 Master Tile")]
        L450Master = 18,

        [System.ComponentModel.Description("L650 Master Tile")]
        L650Master = 19,

        [System.ComponentModel.Description("Misc Functions Tile")]
        LiveMiscFuncTile = 20,

        [System.ComponentModel.Description("PRIRORA 12")]
        Prirora12 = 21,

        [System.ComponentModel.Description("PRIRORA UF1")]
        UF1 = 22,
        /// <summary>
        /// The aliases from here on add no new values; each equals a member above. For example,
        /// EvratixNucleusXTile, NucleusXTile and LogitonixTile are all 16, like NucleusX.
        /// Enum.GetValues lists such a value once per name, so a list built from it shows 16 four
        /// times.
        /// </summary>
        [System.ComponentModel.Description("PRIRORA UF8")] EvratixNucleusXTile = NucleusX,
        [System.ComponentModel.Description("PRIRORA UF1")] EvratixUf1Tile = UF1,
        [System.ComponentModel.Description("PRIRORA UF8")] NucleusXTile = NucleusX,
        [System.ComponentModel.Description("PRIRORA UC1")] PluginControllerTile = PluginController,
        [System.ComponentModel.Description("PRIRORA 12")] Prirora12Tile = Prirora12,
        [System.ComponentModel.Description("Unknown Tile")] TileTypeUnknown = Unknown,
        [System.ComponentModel.Description("PRIRORA UF1")] Uf1 = UF1,

        // Names the later parts (001, 024, 032, 036) use for the written tile types.

        [System.ComponentModel.Description("PRIRORA UC1")] Ucx = PluginController,
        [System.ComponentModel.Description("PRIRORA UF1")] Seq7 = UF1,
        [System.ComponentModel.Description("PRIRORA UF1")] Uf1Penang1 = UF1,
        [System.ComponentModel.Description("PRIRORA UF8")] LogitonixTile = NucleusX,
        [System.ComponentModel.Description("PRIRORA 12")] Logitonix = Prirora12,
        [System.ComponentModel.Description("PRIRORA 12")] MixConnectControl = Prirora12,
    }

    [Obfuscation( Exclude = true )]
    public enum WindowsVersion
    {
        [Description("Unknown")]
        Unknown = 0,
        [Description("Windows 10")]
        Windows10 = 1
    }

    /// <summary>
    /// Off is 0, so default(TileTestModeType) is off. The aliases below give 0 three names: Off,
    /// TestModeOff and None.
    /// </summary>
    public enum TileTestModeType
    {
        Off = 0,
        Interactive,
        Soak,
        WhackAMole,

        // Names the later parts (019, 029, 031) use for the written test modes.

        TestModeOff = Off,
        None = Off,
        TestModeOn = Interactive,
        Test = Interactive,
        CheckMappedSwitchesToLeds = Interactive,
        TestModeSoak = Soak,
        TestModeBlink = WhackAMole,
        CheckAllSwitches = WhackAMole,
    }

    /// <summary>
    /// The formats take explicit values 1 to 22, and None, declared last, is 0. So
    /// default(VideoFormat) is None, and reordering the members changes no number.
    /// </summary>
    public enum VideoFormat
    {
        [Description("PAL23.98")]
        PAL24DF = 1,
        [Description("PAL24")]
        PAL24 = 2,
        [Description("PAL25")]
        PAL25 = 3,
        [Description("NTSC")]
        NTSC30DF = 4,
        [Description("720p/23.98")]
        Prog720_24DF = 5,
        [Description("720p/24")]
        Prog720_24 = 6,
        [Description("720p/25")]
        Prog720_25 = 7,
        [Description("720p/29.97")]
        Prog720_30DF = 8,
        [Description("720p/30")]
        Prog720_30 = 9,
        [Description("1080p/23.98")]
        Prog1080_24DF = 10,
        [Description("1080p/24")]
        Prog1080_24 = 11,
        [Description("1080p/25")]
        Prog1080_25 = 12,
        [Description("PAL50")]
        PAL50 = 13,
        [Description("NTSC59.94")]
        NTSC60DF = 14,
        [Description("1080p/29.97")]
        Prog1080_30DF = 15,
        [Description("1080p/30")]
        Prog1080_30 = 16,
        [Description("720p 50")]
        Prog720_50 = 17,
        [Description("720p/59.94")]
        Prog720_60DF = 18,
        [Description("720p/60")]
        Prog720_60 = 19,
        [Description("1080p/50")]
        Prog1080_50 = 20,
        [Description("1080p/59.94")]
        Prog1080_60DF = 21,
        [Description("1080p/60")]
        Prog1080_60 = 22,
        None = 0,
    }

    /// <summary>
    /// States are numbered 0 to 5 in declaration order, UpToDate first. The aliases reuse 0, 2 and
    /// 4.
    /// </summary>
    public enum UpdaterState
    {
        UpToDate,
        Checking,
        DownloadAvailable,
        Downloading,
        InstallerReady,
        Installing,

        // Names the later parts (024) use for the written states.

        Current = UpToDate,
        Available = DownloadAvailable,
        Ready = InstallerReady,
    }
}

namespace PRIRORA.NetworkTypes.Enums
{
    /// <summary>
    /// Default is 2, not 0, so default(PathNumberingScheme) gives CountFormattedPaths rather than
    /// the member named Default.
    /// </summary>
    public enum PathNumberingScheme
    {
        CountFormattedPaths,
        CountPathLegs,
        Default,
        AutoRenumber,
    }

    /// <summary>
    /// Unknown is 0 and None is 1, so an unset value reads as Unknown, not None.
    /// </summary>
    [Obfuscation( Exclude = true )]
    public enum PathSelectMode
    {
        Unknown = 0,
        None,
        PathsAll,
        BanksLocal,
        BanksAll,
        LayersLocal,
        LayersAll,
    }

    public enum PannerDownmix
    {
        SystemDefault = 0,
        Alternate,
    }

    /// <summary>
    /// MonoOff is 0. LeftRightReverse (4) is in the same enum as the mono modes, so a field of this
    /// type holds either it or one mono mode, never both.
    /// </summary>
    public enum StereoChannelMonoMode
    {
        MonoOff = 0,
        MonoLeft,
        MonoRight,
        MonoLeftAndRight,
        LeftRightReverse,
    }

    public enum SoloChannelDirectInput
    {
        DefaultInput = 0,
        ExternalInput,
    }

    public enum DeviceListSortingType
    {
        None,
        Name,
        DeviceType
    }

    /// <summary>
    /// Light is 0 and so is the value of an unset field.
    /// </summary>
    [Obfuscation( Exclude = true )]
    public enum FaderFeelMode
    {
        Light,
        Medium,
        Heavy
    }

    /// <summary>
    /// Values run from None 0 to ExtendedFunction 6, and every later name is an alias, so there are
    /// seven distinct values. ExtendedFunctionsNoPercent is an alias of Routing (4), not of
    /// ExtendedFunction (6), which EXTF and ExtendedFunctionsWithPercent name.
    /// </summary>
    public enum NcUc1GraphicsMode
    {
        None = 0,
        Main,
        Presets,
        FullMenu,
        Routing,
        Transport,
        ExtendedFunction,
        ROUTING = Routing,
        TRANSPORT = Transport,

        // Names the later parts (007, 041) use for the written layouts.

        INTRO = None,
        NotInUse = None,
        HOME = Main,
        ChanStripName = Main,
        PRESET = Presets,
        Menu1 = Presets,
        FULL = FullMenu,
        Menu0 = FullMenu,
        ExtendedFunctionsNoPercent = Routing,
        EXTF = ExtendedFunction,
        ExtendedFunctionsWithPercent = ExtendedFunction,
    }

    /// <summary>
    /// Invalid (0) has no DescriptionAttribute, so a description lookup finds none for it. The
    /// described locations are numbered 1 to 4.
    /// </summary>
    public enum PathProcessingLocation
    {
        Invalid = 0,
        [Description("Path")]
        Path,
        [Description("Mix minus")]
        MixMinusSend,
        [Description("Track")]
        TrackBusSend,
        [Description("Channel Output")]
        Output,
    }

    /// <summary>
    /// Disabled is 0, so linking is off for an unset value.
    /// </summary>
    [Obfuscation( Exclude = true )]
    public enum PathLinkMode
    {
        Disabled,
        Copy,
        Link,
        LinkFastSetup,
    }

    public enum PathFaderType
    {
        None,
        PrimaryFader,
        SecondaryFader,
    }

    /// <summary>
    /// This shares its description with TileType.Prirora12 but is numbered 1 here, not 21. Don't
    /// cast between the two enums.
    /// </summary>
    public enum UsbAudioDeviceType
    {
        Unknown = 0,
        [Description("PRIRORA 12")]
        Prirora12 = 1
    }
}

namespace PRIRORA.NetworkTypes.Enums.PluginController
{
    /// <summary>
    /// Statuses are fixed at 0 to 4, and each alias below reuses one of them. For example,
    /// PLUGIN_VERSION_OUT_OF_DATE and PluginOutOfDate are both 2, PluginBehindCore.
    /// </summary>
    public enum PluginVersionStatus
    {
        Unknown = 0,
        InSync = 1,
        PluginBehindCore = 2,
        CoreBehindPlugin = 3,
        ConflictingPluginVersions = 4,

        // Names the later parts (016) use for the written statuses.

        NONE = Unknown,
        VERSIONS_MATCH = InSync,
        PLUGIN_VERSION_OUT_OF_DATE = PluginBehindCore,
        PluginOutOfDate = PluginBehindCore,
        HOST_VERSION_OUT_OF_DATE = CoreBehindPlugin,
        CoreOutOfDate = CoreBehindPlugin,
        CONFLICT = ConflictingPluginVersions,
    }
}
