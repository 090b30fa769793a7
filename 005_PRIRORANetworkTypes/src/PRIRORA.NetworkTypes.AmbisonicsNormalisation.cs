using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Normalisation of the ambisonic components
    /// </summary>
    public enum AmbisonicsNormalisation
    {
        /// <summary>
        /// Furse-Malham normalisation
        /// </summary>
        [Description("FuMa")]
        FurseMalham,

        /// <summary>
        /// Full 3D normalisation
        /// </summary>
        [Description("N3D")]
        Normalised3D,

        /// <summary>
        /// Semi-normalised 3D
        /// </summary>
        [Description("SN3D")]
        SemiNormalised3D,
    }
}
