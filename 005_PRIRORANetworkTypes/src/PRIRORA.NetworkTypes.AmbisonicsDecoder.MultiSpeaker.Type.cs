using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The base decoders available to be used to generate the multi-speaker output.
    /// </summary>
    public enum AmbisonicsMultiSpeakerDecoderType
    {
        /// <summary>
        /// Members here have no set numbers, so their numbers follow their order; inserting or
        /// reordering changes stored values.
        /// </summary>
        [Description("Emigrator")]
        Emigrator,

        [Description("Decopro")]
        Decopro,

        [Description("Wigware")]
        Wigware,
    }
}
