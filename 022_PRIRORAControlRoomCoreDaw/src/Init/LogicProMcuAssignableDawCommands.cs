/*
 * Supplies the ordered table of assignable commands for the layer that
 * AssignableDawCommandsManager keys as LayerOption.LogicPro. Each position is the list index the
 * manager uses, and function-id lookups return the first matching position. Entries without an
 * explicit short label are labelled with their upper-cased display name, for example "Audio
 * Tracks" becomes "AUDIO TRACKS". The modifier entries pass mixed-case labels such as "Shift" and
 * "Opt", and some long names pass a shorter label, such as "Audio Instruments" with "AUDIO INSTS".
 */
namespace PRIRORA.ControlRoomCore.Daw.Init
{
    /// <summary>
    /// Internal; the manager creates the only instance, so all lookups for this layer share one
    /// table.
    /// </summary>
    internal class LogicProMcuAssignableDawCommands : IContainsAssignableDawCommands
    {
        /// <summary>
        /// Exposes the static array directly, not a copy: 58 entries, valid indexes 0 to 57.
        /// </summary>
        public DawCommandFunctionIdAndNames[] AssignableDawCommands => s_assignableDawCommands;

        /// <summary>
        /// Positions count through the blank lines. Transport begins with TransportMaster.Fw at 47,
        /// followed by Rw, Stop, Play, Rec and Scrub, so TransportMaster.FootStopPlay lands at 53.
        /// Its short label "FOOT STOP/PLAY" is given explicitly rather than derived.
        /// RecReadyChannel1 sits at 55, while the same function name sits at a different index in
        /// the other layer tables, so an index is only meaningful together with its layer.
        /// </summary>
        private static readonly DawCommandFunctionIdAndNames[] s_assignableDawCommands = new[]
        {
            new DawCommandFunctionIdAndNames("AssignTrack", "Track"),
            new DawCommandFunctionIdAndNames("AssignPanSur", "Pan"),
            new DawCommandFunctionIdAndNames("AssignEQ", "EQ"),
            new DawCommandFunctionIdAndNames("AssignSend", "Send"),
            new DawCommandFunctionIdAndNames("AssignPlugin", "Plugin"),
            new DawCommandFunctionIdAndNames("AssignInst", "Instrument"),
            new DawCommandFunctionIdAndNames("Flip", "Flip"),
            new DawCommandFunctionIdAndNames("GlobalView", "Global"),
            new DawCommandFunctionIdAndNames("NameVal", "Name/Value"),
            new DawCommandFunctionIdAndNames("SmpteBeats", "SMPTE/Beats"),

            new DawCommandFunctionIdAndNames("F1", "F1"),
            new DawCommandFunctionIdAndNames("F2", "F2"),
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
            new DawCommandFunctionIdAndNames("Solo", "Solo"),

            new DawCommandFunctionIdAndNames("TransportMaster.Fw", "Forward"),
            new DawCommandFunctionIdAndNames("TransportMaster.Rw", "Rewind"),
            new DawCommandFunctionIdAndNames("TransportMaster.Stop", "Stop"),
            new DawCommandFunctionIdAndNames("TransportMaster.Play", "Play"),
            new DawCommandFunctionIdAndNames("TransportMaster.Rec", "Record"),
            new DawCommandFunctionIdAndNames("TcScrub", "Scrub"),
            new DawCommandFunctionIdAndNames("TransportMaster.FootStopPlay", "Play Footswitch", "FOOT STOP/PLAY"),
            new DawCommandFunctionIdAndNames("TransportMaster.FootRec", "Record Footswitch", "FOOT RECORD"),

            new DawCommandFunctionIdAndNames("RecReadyChannel1", "Rec/Rdy", "REC ARM"),
            new DawCommandFunctionIdAndNames("LpPrev", "Previous Marker", "PREV MARKER"),
            new DawCommandFunctionIdAndNames("LpNext", "Next Marker", "NEXT MARKER"),
        };
    }
}
