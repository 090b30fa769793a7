/*
 * Produces labels in three widths for PathMainSoloFeedPoint and a full label for SoloBusToFeed.
 * The full labels come from EnumExtensions.ToDescription rather than a switch here. The four- and
 * two-character forms map four known members to fixed abbreviations and pass the identifier of any
 * other member to StringHelperFunctions.Truncate.
 */
using PRIRORA.UtilsLib;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// PathMainSoloFeedPoint, SoloBusToFeed, and their extensions
    /// </summary>
    public static class SoloFeedNames
    {
        public static string FullDisplayName(this PRIRORA.NetworkTypes.PathMainSoloFeedPoint soloFeedPoint)
        {
            return EnumExtensions.ToDescription(soloFeedPoint);
        }

        /// <summary>
        /// Each fixed label is at most four characters, with "Pre" at three. Members without a case
        /// are passed to Truncate with a limit of 4.
        /// </summary>
        public static string FourCharDisplayName(this PRIRORA.NetworkTypes.PathMainSoloFeedPoint soloFeedPoint)
        {
            switch (soloFeedPoint)
            {
                case PRIRORA.NetworkTypes.PathMainSoloFeedPoint.NoFeed:
                    return "None";
                case PRIRORA.NetworkTypes.PathMainSoloFeedPoint.PreFader:
                    return "Pre";
                case PRIRORA.NetworkTypes.PathMainSoloFeedPoint.PostAll:
                    return "Post";
                case PRIRORA.NetworkTypes.PathMainSoloFeedPoint.UseBusDefault:
                    return "Dflt";
                default:
                    return StringHelperFunctions.Truncate(soloFeedPoint.ToString(), 4);
            }
        }

        /// <summary>
        /// The two-letter forms are chosen by hand. For example, NoFeed gives "NF", where cutting
        /// its identifier to two characters would give "No", and UseBusDefault gives "Df" rather
        /// than "Us".
        /// </summary>
        public static string TwoCharDisplayName(this PRIRORA.NetworkTypes.PathMainSoloFeedPoint soloFeedPoint)
        {
            switch (soloFeedPoint)
            {
                case PRIRORA.NetworkTypes.PathMainSoloFeedPoint.NoFeed:
                    return "NF";
                case PRIRORA.NetworkTypes.PathMainSoloFeedPoint.PreFader:
                    return "Pr";
                case PRIRORA.NetworkTypes.PathMainSoloFeedPoint.PostAll:
                    return "Po";
                case PRIRORA.NetworkTypes.PathMainSoloFeedPoint.UseBusDefault:
                    return "Df";
                default:
                    return StringHelperFunctions.Truncate(soloFeedPoint.ToString(), 2);
            }
        }

        public static string FullDisplayName(this PRIRORA.NetworkTypes.SoloBusToFeed soloBusToFeed)
        {
            return EnumExtensions.ToDescription(soloBusToFeed);
        }
    }
}
