using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Mode of the decoder
    /// </summary>
    public enum AmbisonicsDecoderMode
    {
        /// <summary>
        /// Dual-band decoding
        /// </summary>
        [Description("Dual-Band")]
        DualBand,

        /// <summary>
        /// In-phase decoding
        /// </summary>
        [Description("In-Phase")]
        InPhase,
    }
}
