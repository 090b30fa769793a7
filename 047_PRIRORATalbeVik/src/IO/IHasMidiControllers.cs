namespace PRIRORA.TalbeVik.IO
{
    /// <summary>
    /// Any platform can contain controllers that have their MIDI input and output mated. Those controllers should implement this
    /// interface.
    /// </summary>
    public interface IHasMidiControllers
    {
        /// <summary>
        /// The MIDI controller. See documentation on <see cref="MidiController.ProcessMidiControlChange" /> or
        /// <see cref="MidiController.ProcessMidiPitchBend"/>.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        MidiController GetMidiController(int index);
    }
}
