namespace PRIRORA.MidiUtilsLib
{
    /// <summary>
    /// Process-wide MIDI settings.
    /// </summary>
    public static class MidiUtils
    {
        public enum MidiProtocolVersion
        {
            /// <summary>
            /// MIDI 1.0 byte stream.
            /// </summary>
            Version1,

            /// <summary>
            /// MIDI 2.0 Universal MIDI Packets.
            /// </summary>
            Version2
        }

        /// <summary>
        /// The protocol the DAW ports speak; MIDI 1.0 unless set otherwise.
        /// </summary>
        public static MidiProtocolVersion MidiVersion { get; set; } = MidiProtocolVersion.Version1;
    }
}
