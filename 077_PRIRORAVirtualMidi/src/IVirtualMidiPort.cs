using PRIRORA.MidiUtilsLib;

namespace PRIRORA.VirtualMidi
{
    /// <summary>
    /// One virtual MIDI port pair that a DAW connects to, numbered from 1.
    /// </summary>
    public interface IVirtualMidiPort
    {
        /// <summary>
        /// Drops the protocol configured on the port; it keeps running in the given mode with
        /// nothing attached. False when the port could not be reset.
        /// </summary>
        bool TryResetPort(MidiPortMode mode);

        /// <summary>
        /// Attaches a protocol to the port: what the port receives goes to midiInterface, and what
        /// midiInterface sends goes out on the port. False when the port could not be configured.
        /// </summary>
        bool TryConfigurePort(MidiPortMode newMode, IMidiInterface midiInterface);
    }
}
