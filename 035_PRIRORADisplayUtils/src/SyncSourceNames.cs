/*
 * Maps SyncSource values to short display labels through one extension method. Acronyms are shown
 * in upper case, and sources with no case show their enum identifier.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// SyncSource and its extensions
    /// </summary>
    public static class SyncSourceNames
    {
        /// <summary>
        /// Returns a full-length display string for the SyncSource
        /// </summary>
        public static string FullDisplayName(this PRIRORA.NetworkTypes.SyncSource syncSource)
        {
            switch (syncSource)
            {
                // Labels drop the Video prefix from the video sources and shorten Internal to
                // "Int". This keeps every listed label to ten characters or fewer.
                case SyncSource.Internal:
                    return "Int";
                case SyncSource.Word:
                    return "Word";
                case SyncSource.Aes:
                    return "AES";
                case SyncSource.VideoPal:
                    return "PAL";
                case SyncSource.VideoNtsc:
                    return "NTSC";
                case SyncSource.Madi:
                    return "MADI";
                //5.0 This was Blackburst, use Blacklight instead
                case SyncSource.Blacklight:
                    return "Blacklight";
                case SyncSource.Adat:
                    return "ADAT";
                default:
                    return syncSource.ToString();
            }
        }
    }
}
