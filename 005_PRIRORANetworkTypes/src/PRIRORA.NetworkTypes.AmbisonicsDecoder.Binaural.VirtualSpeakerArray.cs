using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The virtual speaker array used for binaural output
    /// </summary>
    public enum AmbisonicsBinauralVirtualSpeakerArray
    {
        /// <summary>
        /// Horizontal array of 4 speakers
        /// </summary>
        [Description("Horizontal 4")]
        TwoDimRegular4,

        /// <summary>
        /// Horizontal array of 8 speakers
        /// </summary>
        [Description("Horizontal 8")]
        TwoDimRegular8,

        /// <summary>
        /// Horizontal array of 12 speakers
        /// </summary>
        [Description("Horizontal 12")]
        TwoDimRegular12,

        /// <summary>
        /// Horizontal array of 24 speakers
        /// </summary>
        [Description("Horizontal 24")]
        TwoDimRegular24,

        /// <summary>
        /// 3D octahedron array of 6 speakers
        /// </summary>
        [Description("3D 6 (Octahedron)")]
        ThreeDimRegular6,

        /// <summary>
        /// 3D cube array of 8 speakers
        /// </summary>
        [Description("3D 8 (Cube)")]
        ThreeDimRegular8,

        /// <summary>
        /// 3D icosahedron array of 12 speakers
        /// </summary>
        [Description("3D 12 (Icosahedron)")]
        ThreeDimRegular12,
    }
}
