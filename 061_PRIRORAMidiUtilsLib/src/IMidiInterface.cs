namespace PRIRORA.MidiUtilsLib
{
    /// <summary>
    /// The receiver of what arrives on a MIDI port, one call per decoded message, and the holder of
    /// the handler that sends on that port. Channels are 0-15; data values are 0-127. System
    /// exclusive data comes without its 0xF0 start and 0xF7 end bytes.
    /// </summary>
    public interface IMidiInterface
    {
        /// <summary>
        /// The handler of the port this interface is configured on; null while it has no port.
        /// </summary>
        MidiHandler MidiHandler { get; set; }

        void ReceiveNoteOn(int channel, int note, int velocity);

        void ReceiveNoteOff(int channel, int note, int velocity);

        /// <summary>
        /// Polyphonic key pressure.
        /// </summary>
        void ReceiveAfterTouch(int channel, int note, int pressure);

        void ReceiveController(int channel, int controller, int value);

        /// <summary>
        /// The two data bytes as they arrive: the least significant seven bits first (controller),
        /// then the most significant seven (value).
        /// </summary>
        void ReceivePitchWheel(int channel, int controller, int value);

        void ReceiveChannelPressure(int channel, int value);

        /// <summary>
        /// MIDI time code quarter frame: the status byte and its data byte.
        /// </summary>
        void ReceiveQuarterFrame(byte[] data);

        /// <summary>
        /// Universal real-time system exclusive (first byte 0x7F).
        /// </summary>
        void ReceiveRealtimeSystemExclusive(byte[] data);

        /// <summary>
        /// Any other system exclusive, such as a manufacturer's DAW control message: for Mackie
        /// and HUI the data starts 00 00 66.
        /// </summary>
        void ReceiveDawSystemExclusive(byte[] data);
    }
}
