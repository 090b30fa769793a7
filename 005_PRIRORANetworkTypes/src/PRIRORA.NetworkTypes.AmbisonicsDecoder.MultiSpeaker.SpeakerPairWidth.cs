using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The width of the speaker pairs used for the multi-speaker output.
    /// </summary>
    public enum AmbisonicsDecoderSpeakerPairWidth
    {
        /// <summary>
        /// The width is set to Normal
        /// </summary>
        [Description("Normal")]
        Normal,

        /// <summary>
        /// Narrow is selected
        /// </summary>
        [Description("Narrow")]
        Narrow,

        /// <summary>
        /// Speaker pairs are wider
        /// </summary>
        [Description("Wide")]
        Wide,
    }
}
