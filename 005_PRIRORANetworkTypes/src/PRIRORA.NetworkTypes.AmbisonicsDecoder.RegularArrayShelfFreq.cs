using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Centre frequency of the shelf filter for regular arrays
    /// </summary>
    public enum AmbisonicsRegularArrayShelfFreq
    {
        /// <summary>
        /// 400Hz
        /// </summary>
        [Description("400Hz")]
        Centre400Hz,

        /// <summary>
        /// 500Hz
        /// </summary>
        [Description("500Hz")]
        Centre500Hz,

        /// <summary>
        /// 600Hz
        /// </summary>
        [Description("600Hz")]
        Centre600Hz,

        /// <summary>
        /// 700Hz
        /// </summary>
        [Description("700Hz")]
        Centre700Hz,
    }
}
