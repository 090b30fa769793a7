using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Format of the output for multi-speaker decoders
    /// </summary>
    public enum AmbisonicsDecoderMultiSpeakerFormat
    {
        /// <summary>
        /// The output is a 4.0 surround set-up
        /// </summary>
        [Description("4.0")]
        Standard40,
        
        /// <summary>
        /// The output is a 4.0.4 surround set-up
        /// </summary>
        [Description("4.0.4")]
        Standard404,

        /// <summary>
        /// The output is a 5.1 surround set-up
        /// </summary>
        [Description("5.1")]
        Standard51,

        /// <summary>
        /// The output is a 5.1.2 surround set-up
        /// </summary>
        [Description("5.1.2")]
        Standard512,

        /// <summary>
        /// The output is a 5.1.4 surround set-up
        /// </summary>
        [Description("5.1.4")]
        Standard514,

        /// <summary>
        /// The output is a 7.1 surround set-up
        /// </summary>
        [Description("7.1")]
        Standard71,

        /// <summary>
        /// The output is a 7.1.2 surround set-up
        /// </summary>
        [Description("7.1.2")]
        Standard712,

        /// <summary>
        /// The output is a 7.1.4 surround set-up
        /// </summary>
        [Description("7.1.4")]
        Standard714,
        Stereo,
    }
}
