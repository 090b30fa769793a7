using System.ComponentModel;
using System.Linq;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The type of output required from our decoder.
    /// </summary>
    public enum AmbisonicsDecoderOutputTarget
    {
        /// <summary>
        /// The output is a multi-speaker
        /// </summary>
        [Description("Multi-Speaker")]
        MultiSpeaker,

        /// <summary>
        /// The output is for binaural listening
        /// </summary>
        [Description("Binaural")]
        Binaural,

        /// <summary>
        /// The output is for crosstalk cancelled listening
        /// </summary>
        [Description("Crosstalk Cancelled")]
        CrosstalkCancelled,
    }
}
