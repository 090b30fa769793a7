/*
 * Supplies the ordered table of assignable commands for the layer that
 * AssignableDawCommandsManager keys as LayerOption.CubaseLiveMcu. Each entry's position is its
 * list index, so the manager's index lookups read straight from this order. Its function-id
 * lookups search the array and take the first match. Entries without a third argument get their
 * display name upper-cased as the short label. For example, "Project" becomes "PROJECT", while
 * longer names pass a shorter label explicitly, such as "Sends (FX IFX 1st Insert)" with "FX
 * INSERT".
 */
namespace PRIRORA.ControlRoomCore.Daw.Init
{
    /// <summary>
    /// Internal, and only ever instantiated once inside the manager's dictionary, so the static
    /// table is effectively a single shared list.
    /// </summary>
    internal class CubaseMcuLiveMcuAssignableDawCommands : IContainsAssignableDawCommands
    {
        /// <summary>
        /// Hands out the static array itself, so every caller sees the same 58 entries with indexes
        /// 0 to 57. Any change to an element would be visible everywhere.
        /// </summary>
        public DawCommandFunctionIdAndNames[] AssignableDawCommands => s_assignableDawCommands;

        /// <summary>
        /// Order matters, not the blank-line grouping. Tracing the positions: the ten assign and
        /// view keys fill 0 to 9, F1 to F8 fill 10 to 17, and FaderBank1 sits at 18. So FaderBank3
        /// is index 20, and it resolves to function name "FaderBank3" with names "Fader Bank 3" and
        /// "FADR BNK 3". Adding an entry anywhere before the end moves every later command to a new
        /// index, and lookups by an old index then return a different command.
        /// </summary>
        private static readonly DawCommandFunctionIdAndNames[] s_assignableDawCommands = new[]
        {
            new DawCommandFunctionIdAndNames("AssignRouting", "First (Routing)", "ROUTING"),
            new DawCommandFunctionIdAndNames("AssignPanSur", "Pan"),
            new DawCommandFunctionIdAndNames("AssignEQ", "EQ"),
            new DawCommandFunctionIdAndNames("AssignFxSends", "Last (FX Sends)", "FX SEND"),
            new DawCommandFunctionIdAndNames("AssignIFxInserts", "Plugins (IFX Inserts)", "PLUGIN"),
            new DawCommandFunctionIdAndNames("AssignStrip", "Dyn/FX/Aux (Strip)", "STRIP"),
            new DawCommandFunctionIdAndNames("Flip", "Flip"),
            new DawCommandFunctionIdAndNames("EditWindow", "Edit (Window)", "EDIT WINDOW"),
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

            new DawCommandFunctionIdAndNames("FaderBank1", "Fader Bank 1", "FADR BNK 1"),
            new DawCommandFunctionIdAndNames("FaderBank2", "Fader Bank 2", "FADR BNK 2"),
            new DawCommandFunctionIdAndNames("FaderBank3", "Fader Bank 3", "FADR BNK 3"),
            new DawCommandFunctionIdAndNames("FaderBank4", "Fader Bank 4", "FADR BNK 4"),
            new DawCommandFunctionIdAndNames("FaderBank5", "Fader Bank 5", "FADR BNK 5"),
            new DawCommandFunctionIdAndNames("FaderBank6", "Fader Bank 6", "FADR BNK 6"),
            new DawCommandFunctionIdAndNames("FaderBank7", "Fader Bank 7", "FADR BNK 7"),
            new DawCommandFunctionIdAndNames("FaderBank8", "Fader Bank 8", "FADR BNK 8"),

            new DawCommandFunctionIdAndNames("EdUndo", "Undo"),
            new DawCommandFunctionIdAndNames("Redo", "Redo"),
            new DawCommandFunctionIdAndNames("EdSave", "Save"),
            new DawCommandFunctionIdAndNames("Revert", "Revert"),

            new DawCommandFunctionIdAndNames("AutoRead", "Read"),
            new DawCommandFunctionIdAndNames("AutoWrite", "Write"),

            new DawCommandFunctionIdAndNames("ViewProject", "Project"),
            new DawCommandFunctionIdAndNames("ViewMixer", "Mixer"),
            new DawCommandFunctionIdAndNames("AssignSendsFxIFx1stInsert", "Sends (FX IFX 1st Insert)", "FX INSERT"),
            new DawCommandFunctionIdAndNames("AssignVstInstruments", "Instruments (VSTs)", "VST INSTR"),
            new DawCommandFunctionIdAndNames("AssignMasterInsert", "Master (Insert)", "MASTER INS"),

            new DawCommandFunctionIdAndNames("Motors", "Motors"),
            new DawCommandFunctionIdAndNames("SoloDefeat", "Solo Defeat"),

            new DawCommandFunctionIdAndNames("EdShift", "Shift", "Shift"),

            new DawCommandFunctionIdAndNames("LeftLocator", "Left"),
            new DawCommandFunctionIdAndNames("RightLocator", "Right"),
            new DawCommandFunctionIdAndNames("TransportMaster.Cycle", "Cycle"),
            new DawCommandFunctionIdAndNames("Punch", "Punch"),

            new DawCommandFunctionIdAndNames("Prev", "Previous"),
            new DawCommandFunctionIdAndNames("AddLocator", "Add"),
            new DawCommandFunctionIdAndNames("Next", "Next"),

            new DawCommandFunctionIdAndNames("TransportMaster.Fw", "Forward"),
            new DawCommandFunctionIdAndNames("TransportMaster.Rw", "Rewind"),
            new DawCommandFunctionIdAndNames("TransportMaster.Stop", "Stop"),
            new DawCommandFunctionIdAndNames("TransportMaster.Play", "Play"),
            new DawCommandFunctionIdAndNames("TransportMaster.Rec", "Record"),
            new DawCommandFunctionIdAndNames("TcScrub", "Scrub"),

            new DawCommandFunctionIdAndNames("FootUserA", "User A"),
            new DawCommandFunctionIdAndNames("FootUserB", "User B"),

            new DawCommandFunctionIdAndNames("RecReadyChannel1", "Rec/Rdy", "REC ARM"),
            new DawCommandFunctionIdAndNames("ParameterGroupLeft", "Channel <", "PAGE LEFT"),
            new DawCommandFunctionIdAndNames("ParameterGroupRight", "Channel >", "PAGE RIGHT"),
        };
    }
}
