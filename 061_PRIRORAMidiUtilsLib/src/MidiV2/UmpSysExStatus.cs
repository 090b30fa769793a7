namespace PRIRORA.MidiUtilsLib.MidiV2
{
    /// <summary>
    /// The status nibble of a 7-bit system exclusive Universal MIDI Packet (message type 3),
    /// telling where the packet stands in the message.
    /// </summary>
    public enum UmpSysExStatus : byte
    {
        CompleteMessage = 0x0,
        Start = 0x1,
        Continue = 0x2,
        End = 0x3
    }
}
