using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Pan shape
    /// </summary>
    public enum AutoPanLfoShape
    {
        /// <summary>
        /// Sine Wave
        /// </summary>
        [Description("Sin")]
        Sin,

        /// <summary>
        /// Triangle Wave
        /// </summary>
        [Description("Tri")]
        Tri,

        /// <summary>
        /// Left Module Switch left to right
        /// </summary>
        [Description("SwLR")]
        SwLR,

        /// <summary>
        /// Right Module Switch right to left
        /// </summary>
        [Description("SwRL")]
        SwRL,
    }
}
