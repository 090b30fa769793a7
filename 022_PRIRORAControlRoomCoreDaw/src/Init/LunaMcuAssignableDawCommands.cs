/*
 * Supplies the ordered table of assignable commands for the layer that
 * AssignableDawCommandsManager keys as LayerOption.LunaMcu. As with the other tables, a command's
 * position is its list index, and id-to-index lookups search this array for the first equal
 * FunctionId. Most slots match LogicProMcuAssignableDawCommands position for position. Indexes 2
 * and 3 hold ShowCues and ShowSends, and indexes 10 and 11 hold MixerTimelineView and SpillMainBus
 * where that table has other commands. It also drops the two footswitch entries and the
 * marker-step pair after Scrub.
 */
namespace PRIRORA.ControlRoomCore.Daw.Init
{
    /// <summary>
    /// Internal; only the manager's dictionary creates an instance.
    /// </summary>
    internal class LunaMcuAssignableDawCommands : IContainsAssignableDawCommands
    {
        /// <summary>
        /// Returns the shared static array: 54 entries, so valid indexes are 0 to 53, and index 54
        /// makes the manager warn and return null.
        /// </summary>
        public DawCommandFunctionIdAndNames[] AssignableDawCommands => s_assignableDawCommands;

        /// <summary>
        /// Scrub is at 52 here and in the Logic table, but RecReadyChannel1 falls at 53 rather than
        /// 55 because the footswitch entries are absent. Solo keeps function name "Solo" but shows
        /// "Solo (Clear)" with label "SOLO CLEAR". Omitted labels come from the display name, for
        /// example "Cues" becomes "CUES".
        /// </summary>
        private static readonly DawCommandFunctionIdAndNames[] s_assignableDawCommands = new[]
        {
            new DawCommandFunctionIdAndNames("AssignTrack", "Track"),
            new DawCommandFunctionIdAndNames("AssignPanSur", "Pan"),
            new DawCommandFunctionIdAndNames("ShowCues", "Cues"),
            new DawCommandFunctionIdAndNames("ShowSends", "Sends"),
            new DawCommandFunctionIdAndNames("AssignPlugin", "Plugin"),
            new DawCommandFunctionIdAndNames("AssignInst", "Instrument"),
            new DawCommandFunctionIdAndNames("Flip", "Flip"),
            new DawCommandFunctionIdAndNames("GlobalView", "Global"),
            new DawCommandFunctionIdAndNames("NameVal", "Name/Value"),
            new DawCommandFunctionIdAndNames("SmpteBeats", "SMPTE/Beats"),

            new DawCommandFunctionIdAndNames("MixerTimelineView", "Mixer View", "MIXER"),
            new DawCommandFunctionIdAndNames("SpillMainBus", "Spill Main Bus", "SPILL MAIN"),
            new DawCommandFunctionIdAndNames("F3", "F3"),
            new DawCommandFunctionIdAndNames("F4", "F4"),
            new DawCommandFunctionIdAndNames("F5", "F5"),
            new DawCommandFunctionIdAndNames("F6", "F6"),
            new DawCommandFunctionIdAndNames("F7", "F7"),
            new DawCommandFunctionIdAndNames("F8", "F8"),

            new DawCommandFunctionIdAndNames("ViewMidiTracks", "MIDI Tracks"),
            new DawCommandFunctionIdAndNames("ViewInputs", "Inputs"),
            new DawCommandFunctionIdAndNames("ViewAudioTracks", "Audio Tracks"),
            new DawCommandFunctionIdAndNames("ViewAudioInst", "Audio Instruments", "AUDIO INSTS"),
            new DawCommandFunctionIdAndNames("ViewAux", "Aux"),
            new DawCommandFunctionIdAndNames("ViewBusses", "Busses"),
            new DawCommandFunctionIdAndNames("ViewOutputs", "Outputs"),
            new DawCommandFunctionIdAndNames("ViewUser", "User"),

            new DawCommandFunctionIdAndNames("EdShift", "Shift", "Shift"),
            new DawCommandFunctionIdAndNames("EdOption", "Option", "Opt"),
            new DawCommandFunctionIdAndNames("EdControl", "Control", "Ctrl"),
            new DawCommandFunctionIdAndNames("EdAlt", "Alt", "Alt"),

            new DawCommandFunctionIdAndNames("AutoRead", "Read"),
            new DawCommandFunctionIdAndNames("AutoWrite", "Write"),
            new DawCommandFunctionIdAndNames("AutoTouch", "Touch"),
            new DawCommandFunctionIdAndNames("AutoLatch", "Latch"),
            new DawCommandFunctionIdAndNames("AutoTrim", "Trim"),

            new DawCommandFunctionIdAndNames("EdSave", "Save"),
            new DawCommandFunctionIdAndNames("EdUndo", "Undo"),

            new DawCommandFunctionIdAndNames("Group", "Group"),
            new DawCommandFunctionIdAndNames("Cancel", "Cancel"),
            new DawCommandFunctionIdAndNames("Enter", "Enter"),
            new DawCommandFunctionIdAndNames("Marker", "Marker"),
            new DawCommandFunctionIdAndNames("Nudge", "Nudge"),

            new DawCommandFunctionIdAndNames("TransportMaster.Cycle", "Cycle"),
            new DawCommandFunctionIdAndNames("Drop", "Drop"),
            new DawCommandFunctionIdAndNames("Replace", "Replace"),
            new DawCommandFunctionIdAndNames("Click", "Click"),
            new DawCommandFunctionIdAndNames("Solo", "Solo (Clear)", "SOLO CLEAR"),

            new DawCommandFunctionIdAndNames("TransportMaster.Fw", "Forward"),
            new DawCommandFunctionIdAndNames("TransportMaster.Rw", "Rewind"),
            new DawCommandFunctionIdAndNames("TransportMaster.Stop", "Stop"),
            new DawCommandFunctionIdAndNames("TransportMaster.Play", "Play"),
            new DawCommandFunctionIdAndNames("TransportMaster.Rec", "Record"),
            new DawCommandFunctionIdAndNames("TcScrub", "Scrub"),

            new DawCommandFunctionIdAndNames("RecReadyChannel1", "Rec/Rdy", "REC ARM"),
        };
    }
}
