using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Ordering of the ambisonic components
    /// </summary>
    public enum AmbisonicsComponentOrdering
    {
        /// <summary>
        /// Furse-Malham ordering
        /// </summary>
        [Description("FuMa")]
        FurseMalham,

        /// <summary>
        /// Ambisonic channel number ordering
        /// </summary>
        [Description("ACN")]
        AmbisonicChannelNumber,
    }
}
