/*
 * Answers, for a channel strip's AssignerRegularity, which optional controls that strip variant
 * offers, and gives each variant a plugin name string. Every predicate is an extension method that
 * compares the value with == against a fixed set of enum members, so the answers are tables
 * written into code. NotSet, or any member not listed, gets false from every predicate and an
 * empty name.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Plugin.PluginManagement
{
    public static class ChannelStripPathRegularityConfig
    {
        /// <summary>
        /// One send count shared by all regularities; nothing in this class varies it per variant.
        /// </summary>
        public const int NumberOfSendsPerChannelStrip = 8;

        /// <summary>
        /// Example of how the variants differ: PerNativeChannelStrip returns false here but true
        /// from HasFastAttack, HasGateHold, HasCompPeak, HasCompFastAttack and HasEqE.
        /// </summary>
        public static bool HasSaturation(this AssignerRegularity regularity)
        {
            return regularity == AssignerRegularity.PerPrirora4000ChannelStrip
                || regularity == AssignerRegularity.PerPrirora4000EChannelStrip;
        }

        public static bool HasFastAttack(this AssignerRegularity regularity)
        {
            return regularity == AssignerRegularity.PerNativeChannelStrip
                || regularity == AssignerRegularity.PerPrirora4000EChannelStrip;
        }

        public static bool HasGateHold(this AssignerRegularity regularity)
        {
            return regularity == AssignerRegularity.PerNativeChannelStrip;
        }

        public static bool HasCompPeak(this AssignerRegularity regularity)
        {
            return regularity == AssignerRegularity.PerNativeChannelStrip;
        }

        public static bool HasCompFastAttack(this AssignerRegularity regularity)
        {
            return regularity == AssignerRegularity.PerNativeChannelStrip
                || regularity == AssignerRegularity.PerPrirora4000EChannelStrip;
        }

        public static bool HasEqE(this AssignerRegularity regularity)
        {
            return regularity == AssignerRegularity.PerNativeChannelStrip;
        }

        public static bool HasEqBrownBlackOrange(this AssignerRegularity regularity)
        {
            return regularity == AssignerRegularity.PerPrirora4000EChannelStrip;
        }

        /// <summary>
        /// The three Discrete* checks hold only for PerPrirora4000ChannelStrip;
        /// PerPrirora4000EChannelStrip gets false from each of them, even though it shares
        /// Saturation and AnalogueVca with that variant.
        /// </summary>
        public static bool HasDiscreteCompRatio(this AssignerRegularity regularity)
        {
            return regularity == AssignerRegularity.PerPrirora4000ChannelStrip;
        }

        public static bool HasDiscreteCompRelease(this AssignerRegularity regularity)
        {
            return regularity == AssignerRegularity.PerPrirora4000ChannelStrip;
        }

        public static bool HasDiscreteGateRelease(this AssignerRegularity regularity)
        {
            return regularity == AssignerRegularity.PerPrirora4000ChannelStrip;
        }

        /// <summary>
        /// The returned names are not built from the enum member names, so a new member needs its
        /// own case. Any unlisted value, NotSet included, falls to default and returns
        /// string.Empty.
        /// </summary>
        public static string PluginRegularityAsName(this AssignerRegularity regularity)
        {
            switch(regularity)
            {
                case AssignerRegularity.PerPrirora4000ChannelStrip:
                {
                    return "PerPrirora4kBChannelStripPlugin";
                }

                case AssignerRegularity.PerNativeChannelStrip:
                    return "PerNativeChannelStripPlugin";

                case AssignerRegularity.PerPrirora4000EChannelStrip:
                {
                    return "PerPrirora4kEChannelStripPlugin";
                }

                default:
                {
                    return string.Empty;
                }
            }
        }

        public static bool HasAnalogueVca(this AssignerRegularity regularity)
        {
            return (regularity == AssignerRegularity.PerPrirora4000ChannelStrip || regularity == AssignerRegularity.PerPrirora4000EChannelStrip);
        }
    }
}
