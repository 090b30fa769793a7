using System.ComponentModel;
using System.Reflection;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>
    /// Values are explicit and skip 3; keep existing numbers stable when adding members.
    /// </summary>
    public enum BlacklightDeviceType
    {
        None = 0,

        Single = 1,
        Twin = 2,

        HCExternal = 4,

        HCInternal = 5,

        HcSrcExternal = 6,
        HcSrcInternal = 7,

        BlacklightBridge = 8,
        XLightBridge = 9,
        BlacklightConcentrator = 10,
        XLightConcentrator = 11,
    }

    public enum PhysicalPortMode
    {
        [Description("Not Set")] None,
        [Description("Blacklight II")] Blacklight,
        [Description("X-Light")] XLight
    }

    /// <summary>
    ///     An enumeration of connection modes for Blacklight ports.
    /// </summary>
    public enum BlacklightPortMode
    {
        /// <summary>
        /// None is the zero value, so an unset port mode reads as Not Set.
        /// </summary>
        [Description("Not Set")] None, //Default
        [Description("BLII Concentrator")] Concentrator,
        [Description("Net I/O BLII Bridge")] BlacklightBridge,
        [Description("X-Light Bridge")] XLightBridge,
        [Description("Live Console")] TempestOcp
    }

    [Obfuscation(Exclude = true)]
    public enum MicAmpModel
    {
        None,
        Live,
        NetworkIO
    }

    [Obfuscation(Exclude = true)]
    public enum PortLock
    {
        Unknown,
        Unlocked,
        Locked
    }

    [Obfuscation(Exclude = true)]
    public enum RedundancyScheme
    {
        None,
        OddEvenAdjacent,
        Parallel
    }

    /// <summary>
    /// Worked value: MaxMadiPortsPerBlacklightPort is 4 * 2 = 8.
    /// </summary>
    public static class BulkIOConstants
    {
        /// <summary>
        ///     The maximum number of physical ports supported by a Madi card.
        /// </summary>
        public const int MaxPortsPerMadiCard = 4;

        /// <summary>
        ///     The maximum number of Madi ports which can be connected to a Blacklight Port.
        /// </summary>
        public const int MaxMadiPortsPerBlacklightPort = MaxPortsPerMadiCard * 2;
    }

    /// <summary>
    /// Unspecified is the zero value and so the default.
    /// </summary>
    public enum Arrangement
    {
        Unspecified,

        Contiguous,

        Disparate
    }

    [Obfuscation(Exclude = true)]
    public enum RedundantResourcesStatus
    {
        NotApplicable,
        Unsafe,
        Safe,
        Ok = Safe,
    }
}
