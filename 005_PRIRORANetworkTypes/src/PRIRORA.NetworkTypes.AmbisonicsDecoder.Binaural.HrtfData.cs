using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The HRTF data set used for binaural output
    /// </summary>
    public enum AmbisonicsBinauralHrtfData
    {
        /// <summary>
        /// MIT compact data set
        /// </summary>
        [Description("MIT Compact")]
        MitCompact,

        /// <summary>
        /// FHK Neumann KU 100 data set
        /// </summary>
        [Description("FHK Neumann KU 100")]
        FhkNeumannKu100,
    }
}
