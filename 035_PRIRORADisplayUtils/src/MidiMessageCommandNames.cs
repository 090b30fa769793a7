/*
 * Converts MidiMessage.Command values into spaced labels for display. The four listed commands get
 * two-word names, and any other command falls back to its ToString result.
 */
using PRIRORA.NetworkTypes.MidiLib;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// MidiMessage.Command and its extensions
    /// </summary>
    public static class MidiMessageCommandNames
    {
        /// <summary>
        /// Called as command.FullDisplayName() on the Command enum nested in MidiMessage.
        /// </summary>
        public static string FullDisplayName(this PRIRORA.NetworkTypes.MidiLib.MidiMessage.Command command)
        {
            switch (command)
            {
                case PRIRORA.NetworkTypes.MidiLib.MidiMessage.Command.NoteOn:
                    return "Note On";
                case PRIRORA.NetworkTypes.MidiLib.MidiMessage.Command.NoteOff:
                    return "Note Off";
                case PRIRORA.NetworkTypes.MidiLib.MidiMessage.Command.ProgramChange:
                    return "Program Change";
                case PRIRORA.NetworkTypes.MidiLib.MidiMessage.Command.ControlChange:
                    return "Control Change";
                default:
                    return command.ToString();
            }
        }
    }
}
