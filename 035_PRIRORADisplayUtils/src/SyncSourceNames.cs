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
            // These are short labels, not full words; for example, SuperClock is shown as "Word".
            switch (syncSource)
            {
                case SyncSource.Internal:
                    return "Int";
                case SyncSource.SuperClock:
                    return "Word";
                case SyncSource.AES:
                    return "AES";
                case SyncSource.PAL:
                    return "PAL";
                case SyncSource.NTSC:
                    return "NTSC";
                case SyncSource.MADI:
                    return "MADI";
                //5.0 This was Blackburst, use Blacklight instead
                case SyncSource.Blacklight:
                    return "Blacklight";
                case SyncSource.ADAT:
                    return "ADAT";
                default:
                    return syncSource.ToString();
            }
        }
    }
}
