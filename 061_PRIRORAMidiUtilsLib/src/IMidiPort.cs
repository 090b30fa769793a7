namespace PRIRORA.MidiUtilsLib
{
    /// <summary>
    /// The MIDI port a handler sends on: a virtual or hardware port, numbered from 1.
    /// </summary>
    public interface IMidiPort
    {
        int Index { get; }

        /// <summary>
        /// Puts the bytes of one message on the port.
        /// </summary>
        void Send(byte[] data);
    }
}
