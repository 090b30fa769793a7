namespace PRIRORA.VirtualMidi
{
    /// <summary>
    /// How a virtual MIDI port hands on what it receives. The program creates every port in
    /// PollOnly mode, and the DAW control manager keeps that mode when it resets or configures one.
    /// </summary>
    public enum MidiPortMode
    {
        /// <summary>
        /// The port is read by polling; received bytes go to the handler configured on it, or are
        /// dropped while it has none.
        /// </summary>
        PollOnly,
    }
}
