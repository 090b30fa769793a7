using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{

    /// <summary>
    ///     Represents the various path feed points along a path's signal chain.
    /// </summary>
    public enum FftOverlayPathFeedPoint
    {
        /// <summary>
        /// Explicit numbers pair each point before and after its stage: EQ is 0–1 and Filter is
        /// 2–3.
        /// </summary>
        [Description("PreEq")] PreEq = 0,
        [Description("PostEq")] PostEq = 1,
        [Description("PreFilter")] PreFilter = 2,
        [Description("PostFilter")] PostFilter = 3
    }
}
