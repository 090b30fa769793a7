using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Mode of an analogue input
    /// </summary>
    public enum AnalogueInputMode
    {
        /// <summary>
        /// Microphone level input
        /// </summary>
        [Description("Mic")]
        Mic,

        /// <summary>
        /// Line level input
        /// </summary>
        [Description("Line")]
        Line,
    }
}
