using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Format of the input to the transcoder
    /// </summary>
    public enum AmbisonicsTranscoderInputFormat
    {
        /// <summary>
        /// A-format from a Sennheiser AMBEO microphone
        /// </summary>
        [Description("Sennheiser AMBEO")]
        AFormatSennAmbeo,

        /// <summary>
        /// A-format type 2
        /// </summary>
        [Description("A - Type 2")]
        AFormatSfieldSps200,

        /// <summary>
        /// B-format with FuMa ordering
        /// </summary>
        [Description("B - FuMa")]
        BFormatFuMa,

        /// <summary>
        /// B-format AmbiX
        /// </summary>
        [Description("B - AmbiX")]
        BFormatAmbiX,
    }
}
