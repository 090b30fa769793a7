using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Order of the ambisonic signal
    /// </summary>
    public enum AmbisonicsOrder
    {
        /// <summary>
        /// First order
        /// </summary>
        [Description("1st")]
        First,

        /// <summary>
        /// Second order
        /// </summary>
        [Description("2nd")]
        Second,
        [Description("1st")] FirstOrder = First,
    }
}
