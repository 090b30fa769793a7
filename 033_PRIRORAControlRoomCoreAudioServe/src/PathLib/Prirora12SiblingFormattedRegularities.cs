using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AudioServer.PathLib
{
    /// <summary>
    /// The PRIRORA12 path regularities whose paths are single legs that pair up (first and second
    /// regular) into a stereo format: they are stereo or have a configurable format
    /// (ControlRoomCorePathConfig), while the processor's meter and mixer tables give them one slot
    /// per regular. MonitorBus, Headphones and Solo have two slots per regular, so each of their
    /// paths carries both legs itself.
    /// </summary>
    internal static class Prirora12SiblingFormattedRegularities
    {
        private static readonly HashSet<AssignerRegularity> s_siblingFormattedRegularities = new HashSet<AssignerRegularity>
        {
            AssignerRegularity.LineIn,
            AssignerRegularity.MultiTrackOutMain,
            AssignerRegularity.MultiTrackIn,
            AssignerRegularity.MainMonitor,
        };

        public static bool IsSiblingFormattedRegularity(this AssignerRegularity regularity)
        {
            return s_siblingFormattedRegularities.Contains(regularity);
        }
    }
}
