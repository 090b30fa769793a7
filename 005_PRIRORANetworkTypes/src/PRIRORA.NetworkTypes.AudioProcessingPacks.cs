/*
 * Lists the audio processing packs as None and then Pack1 to Pack5, each with its display text in
 * a Description attribute.
 */
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Audio processing pack
    /// </summary>
    public enum AudioProcessingPack
    {
        /// <summary>
        /// None is 0, so an unset field reads as None.
        /// </summary>
        [Description("None")]
        None,

        [Description("P1")]
        Pack1,

        [Description("P2")]
        Pack2,

        [Description("P3")]
        Pack3,

        [Description("P4")]
        Pack4,

        [Description("P5")]
        Pack5,
    }
}
