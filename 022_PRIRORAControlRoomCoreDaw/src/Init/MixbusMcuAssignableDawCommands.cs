/*
 * Supplies a fixed table of command entries for one target through IContainsAssignableDawCommands,
 * so callers can read it without knowing which concrete class they hold. The table is built once
 * by a static initializer, and every instance returns that same array. Each entry pairs an id
 * string with display text, and some entries add a third string. The sibling classes in this
 * folder build their tables the same way and reuse many of the same ids.
 */
namespace PRIRORA.ControlRoomCore.Daw.Init {
	/// <summary>
	/// Holds no instance state, so any number of instances behave identically. Among the tables in
	/// this folder, only this one lists PunchIn, PunchOut, FootUserA and FootUserB.
	/// </summary>
	internal class MixbusMcuAssignableDawCommands : IContainsAssignableDawCommands {
		/// <summary>
		/// Entries stay in the order written here. The first string is the id and the second is
		/// display text. Where a third string is given it is shorter or uppercased, and sometimes
		/// equal to the second (EdShift gives Shift twice). Ids such as TransportMaster.Play and
		/// RecReadyChannel1 are spelled identically in every table in this folder, so renaming one
		/// here makes it differ from its counterparts.
		/// </summary>
		private static readonly DawCommandFunctionIdAndNames[] s_assignableDawCommands = new DawCommandFunctionIdAndNames[] {
			new DawCommandFunctionIdAndNames ("AssignTrack", "Track"),
			new DawCommandFunctionIdAndNames ("AssignPanSur", "Pan"),
			new DawCommandFunctionIdAndNames ("AssignEQ", "EQ"),
			new DawCommandFunctionIdAndNames ("AssignSend", "Send"),
			new DawCommandFunctionIdAndNames ("AssignPlugin", "Plugin"),
			new DawCommandFunctionIdAndNames ("Flip", "Flip"),
			new DawCommandFunctionIdAndNames ("GlobalView", "Global"),
			new DawCommandFunctionIdAndNames ("SmpteBeats", "SMPTE/Beats"),
			new DawCommandFunctionIdAndNames ("F1", "F1"),
			new DawCommandFunctionIdAndNames ("F2", "F2"),
			new DawCommandFunctionIdAndNames ("F3", "F3"),
			new DawCommandFunctionIdAndNames ("F4", "F4"),
			new DawCommandFunctionIdAndNames ("F5", "F5"),
			new DawCommandFunctionIdAndNames ("F6", "F6"),
			new DawCommandFunctionIdAndNames ("F7", "F7"),
			new DawCommandFunctionIdAndNames ("F8", "F8"),
			new DawCommandFunctionIdAndNames ("ViewMidiTracks", "MIDI Tracks"),
			new DawCommandFunctionIdAndNames ("ViewInputs", "Inputs"),
			new DawCommandFunctionIdAndNames ("ViewAudioTracks", "Audio Tracks"),
			new DawCommandFunctionIdAndNames ("ViewAudioInst", "Audio Instruments", "AUDIO INSTS"),
			new DawCommandFunctionIdAndNames ("ViewAux", "Aux"),
			new DawCommandFunctionIdAndNames ("ViewBusses", "Busses"),
			new DawCommandFunctionIdAndNames ("ViewOutputs", "Outputs"),
			new DawCommandFunctionIdAndNames ("ViewUser", "User"),
			new DawCommandFunctionIdAndNames ("ShowDynStriptools", "Dynamics"),
			new DawCommandFunctionIdAndNames ("EdShift", "Shift", "Shift"),
			new DawCommandFunctionIdAndNames ("EdOption", "Option", "Opt"),
			new DawCommandFunctionIdAndNames ("EdControl", "Control", "Ctrl"),
			new DawCommandFunctionIdAndNames ("EdAlt", "Alt", "Alt"),
			new DawCommandFunctionIdAndNames ("AutoRead", "Read"),
			new DawCommandFunctionIdAndNames ("AutoWrite", "Write"),
			new DawCommandFunctionIdAndNames ("AutoTouch", "Touch"),
			new DawCommandFunctionIdAndNames ("AutoLatch", "Latch"),
			new DawCommandFunctionIdAndNames ("AutoOff", "Off"),
			new DawCommandFunctionIdAndNames ("EdSave", "Save"),
			new DawCommandFunctionIdAndNames ("EdUndo", "Undo"),
			new DawCommandFunctionIdAndNames ("Cancel", "Cancel"),
			new DawCommandFunctionIdAndNames ("Enter", "Enter"),
			new DawCommandFunctionIdAndNames ("Marker", "Marker"),
			new DawCommandFunctionIdAndNames ("Nudge", "Nudge"),
			new DawCommandFunctionIdAndNames ("TransportMaster.Cycle", "Cycle"),
			new DawCommandFunctionIdAndNames ("Click", "Click"),
			new DawCommandFunctionIdAndNames ("SoloClear", "Solo (Clear)"),
			new DawCommandFunctionIdAndNames ("PunchIn", "Punch In"),
			new DawCommandFunctionIdAndNames ("PunchOut", "Punch Out"),
			new DawCommandFunctionIdAndNames ("TransportMaster.Fw", "Forward"),
			new DawCommandFunctionIdAndNames ("TransportMaster.Rw", "Rewind"),
			new DawCommandFunctionIdAndNames ("TransportMaster.Stop", "Stop"),
			new DawCommandFunctionIdAndNames ("TransportMaster.Play", "Play"),
			new DawCommandFunctionIdAndNames ("TransportMaster.Rec", "Record"),
			new DawCommandFunctionIdAndNames ("TcScrub", "Scrub"),
			new DawCommandFunctionIdAndNames ("TransportMaster.FootStopPlay", "Play Footswitch", "FOOT STOP/PLAY"),
			new DawCommandFunctionIdAndNames ("TransportMaster.FootRec", "Record Footswitch", "FOOT RECORD"),
			new DawCommandFunctionIdAndNames ("RecReadyChannel1", "Rec/Rdy", "REC ARM"),
			new DawCommandFunctionIdAndNames ("FootUserA", "User Switch 1"),
			new DawCommandFunctionIdAndNames ("FootUserB", "User Switch 2"),
		};
		/// <summary>
		/// Returns the shared static array itself, not a copy. Readonly only stops the field being
		/// reassigned, so a caller that writes into an element slot changes the table for every
		/// instance and every later call.
		/// </summary>
		public DawCommandFunctionIdAndNames[] AssignableDawCommands { get { return s_assignableDawCommands; } }
	}
}
