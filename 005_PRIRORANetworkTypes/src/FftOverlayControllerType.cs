using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    ///     Defines the source of this feed point.
    /// </summary>
    public enum FftOverlayControllerType
    {
        /// <summary>
        /// None is 0, meaning no overlay source. Values come from position.
        /// </summary>
        [Description("None")] None,
        [Description("Path")] Path,
        [Description("10-Band P-EQ")] Eq10,
        [Description("6-Band P-EQ")] Eq6
    }
}
