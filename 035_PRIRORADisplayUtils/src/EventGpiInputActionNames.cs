/*
 * Gives GpiInputAction values display labels. The two on-hold actions get hyphenated names, and
 * every other action falls back to its enum identifier, so new actions need no change here unless
 * they need a different label.
 */
using PRIRORA.NetworkTypes.Events;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// GpiInputAction and its extensions
    /// </summary>
    public static class EventGpiInputActionNames
    {
        /// <summary>
        /// Returns a full-length display name
        /// </summary>
        public static string FullDisplayName(this PRIRORA.NetworkTypes.Events.GpiInputAction sourceType)
        {
            switch (sourceType)
            {
                case GpiInputAction.LatchOnHold:
                    return "Latch-On-Hold";
                case GpiInputAction.MomentaryOnHold:
                    return "Momentary-On-Hold";
                default:
                    return sourceType.ToString();
            }
        }
    }
}
