/*
 * Supplies the fixed, ordered table of commands a user can assign while the console runs the layer
 * that AssignableDawCommandsManager keys to this class. AssignableDawCommandsManager turns a list
 * index into a command by plain array position, and turns a command back into an index by
 * searching this array. Inserting, removing or reordering entries therefore shifts the meaning of
 * every later index. Entries given only two arguments get the upper-cased display name as their
 * short label. For example, "Punch In" yields "PUNCH IN", while the modifier entries pass explicit
 * mixed-case labels such as "Opt" and "Ctrl".
 */
namespace PRIRORA.ControlRoomCore.Daw.Init
{
    /// <summary>
    /// Internal: other assemblies reach these names only through AssignableDawCommandsManager,
    /// which holds one shared instance of this class.
    /// </summary>
    internal class AbletonLiveMcuAssignableDawCommands : IContainsAssignableDawCommands
    {
        /// <summary>
        /// Returns the static array itself, not a copy, so every caller and every instance shares
        /// the same 39 entries. Valid list indexes run from 0 to 38.
        /// </summary>
        public DawCommandFunctionIdAndNames[] AssignableDawCommands => s_assignableDawCommands;

        /// <summary>
        /// Built once, when the class is first used. Readonly fixes only the array reference, not
        /// its slots. Blank lines only group the entries visually; index order is the single flat
        /// sequence, with "AssignIO" at 0 and "MeterReadout" at 38.
        /// </summary>
        private static readonly DawCommandFunctionIdAndNames[] s_assignableDawCommands = new[]
        {
            new DawCommandFunctionIdAndNames("AssignIO", "I/O"),
            new DawCommandFunctionIdAndNames("AssignPanSur", "Pan"),
            new DawCommandFunctionIdAndNames("ParameterGroupLeft", "Page Left"),
            new DawCommandFunctionIdAndNames("AssignSend", "Send"),
            new DawCommandFunctionIdAndNames("AssignDevice", "Device"),
            new DawCommandFunctionIdAndNames("ParameterGroupRight", "Page Right"),
            new DawCommandFunctionIdAndNames("Flip", "Flip"),
            new DawCommandFunctionIdAndNames("ReturnTracks", "Return Tracks"),
            new DawCommandFunctionIdAndNames("SmpteBeats", "SMPTE/Beats"),

            new DawCommandFunctionIdAndNames("EdShift", "Shift", "Shift"),
            new DawCommandFunctionIdAndNames("EdOption", "Option", "Opt"),
            new DawCommandFunctionIdAndNames("EdControl", "Control", "Ctrl"),
            new DawCommandFunctionIdAndNames("EdAlt", "Alt", "Alt"),

            new DawCommandFunctionIdAndNames("ViewArrSS", "Arr/SS"),
            new DawCommandFunctionIdAndNames("ViewTrackClip", "Track/Clip"),
            new DawCommandFunctionIdAndNames("ViewBrowser", "Browser"),
            new DawCommandFunctionIdAndNames("ViewDetail", "Detail"),

            new DawCommandFunctionIdAndNames("EdUndo", "Undo"),
            new DawCommandFunctionIdAndNames("BTA", "BTA"),
            new DawCommandFunctionIdAndNames("Draw", "Draw"),
            new DawCommandFunctionIdAndNames("Redo", "Redo"),

            new DawCommandFunctionIdAndNames("AddLocator", "Add Locator", "ADD LOC"),
            new DawCommandFunctionIdAndNames("Follow", "Follow"),
            new DawCommandFunctionIdAndNames("Prev", "Previous Locator", "PREV LOC"),
            new DawCommandFunctionIdAndNames("Next", "Next Locator", "NEXT LOC"),

            new DawCommandFunctionIdAndNames("TransportMaster.Cycle", "Cycle"),
            new DawCommandFunctionIdAndNames("PunchIn", "Punch In"),
            new DawCommandFunctionIdAndNames("PunchOut", "Punch Out"),

            new DawCommandFunctionIdAndNames("ToStart", "Start"),
            new DawCommandFunctionIdAndNames("ToEnd", "End"),
            new DawCommandFunctionIdAndNames("TransportMaster.Rw", "Rewind"),
            new DawCommandFunctionIdAndNames("TransportMaster.Fw", "Forward"),
            new DawCommandFunctionIdAndNames("TransportMaster.Stop", "Stop"),
            new DawCommandFunctionIdAndNames("TransportMaster.Play", "Play"),
            new DawCommandFunctionIdAndNames("TransportMaster.Rec", "Record"),

            new DawCommandFunctionIdAndNames("LaunchClip", "Launch Clip"),
            new DawCommandFunctionIdAndNames("LaunchScene", "Launch Scene", "LNCH SCENE"),
            new DawCommandFunctionIdAndNames("RecReadyChannel1", "Rec/Rdy", "REC ARM"),
            new DawCommandFunctionIdAndNames("MeterReadout", "Meter Readout", "METER"),
        };
    }
}
