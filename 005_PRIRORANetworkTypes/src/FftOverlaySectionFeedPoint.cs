using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Represents the various section feed points (applies to: HPF and Gate both in pre/host view).
    /// </summary>
    public enum FftOverlaySectionFeedPoint
    {
        /// <summary>
        /// Values come from position: Pre is 0 and Post is 1.
        /// </summary>
        [Description("Pre")] Pre,
        [Description("Post")] Post
    }
}
