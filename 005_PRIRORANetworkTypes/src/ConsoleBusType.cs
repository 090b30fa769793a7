/*
 * Holds the monitoring and solo choices: stereo ident signal and gain, the bus a solo feeds, which
 * stereo leg is monitored, the misc level modes and the two monitor sections.
 */
using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    public enum StereoIdentGainOption
    {
        AlignmentSignal = 0,
        MeasurementSignal = 1,
        PermittedMaxSignal = 2,
    }

    public enum StereoIdentType
    {
        Glits = 0,
        Ebu = 1,
    }

    public enum SoloBusToFeed
    {
        [Description("Solo A&B")]
        SoloBusAll,
        [Description("Solo A")]
        SoloBus1,
        [Description("Solo B")]
        SoloBus2,
        [Description("None")]
        SoloBusNone,

        [Description("AFL Bus 1")]
        AflBus1,
        [Description("AFL Bus 2")]
        AflBus2,
        [Description("PFL Bus 1")]
        PflBus1,
        [Description("PFL Bus 2")]
        PflBus2,
        /// <summary>
        /// None shares 3 with SoloBusNone. default(SoloBusToFeed) is SoloBusAll (0), described
        /// "Solo A&amp;B", not None, so an unset field does not mean no bus.
        /// </summary>
        [Description("None")] None = SoloBusNone,
    }

    /// <summary>
    /// Backed by uint rather than int, with 0, 1 and 2 as the only named values.
    /// </summary>
    public enum StereoMonitoringLegChoice : uint
    {
        [Description("Left")]
        Left = 0,
        [Description("Right")]
        Right = 1,
        [Description("L + R")]
        LeftAndRight = 2
    }
}

namespace PRIRORA.NetworkTypes.Enums
{
    public enum MiscLevelMode
    {
        Dim = 0,
        AltMonitorLevelTrim,
        PflMonitorLevel,
        AflBusLevel,
        PflBusLevel,
        TalkbackLevel,
        IdentLevel,
    }

    public enum MonitorSectionId
    {
        [Description("Monitor 1")]
        MonitorSection1 = 0,
        [Description("Monitor 2")]
        MonitorSection2 = 1,
    }
}
