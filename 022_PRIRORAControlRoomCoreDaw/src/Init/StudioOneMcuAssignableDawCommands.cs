/*
 * Supplies this target's command table through IContainsAssignableDawCommands; it is built once by
 * the static initializer and returned unchanged by every instance. Besides ids shared with the
 * other tables, it uses several found in none of them: AssignInsertBypass, ViewFxChannels,
 * ViewRemoteBanks, AutoPunch, PreviousDevice and NextDevice. Many display strings carry this
 * target's own meaning in parentheses, as in F3 (Console), paired with a short uppercase third
 * string such as CONSOLE.
 */
namespace PRIRORA.ControlRoomCore.Daw.Init {
	/// <summary>
	/// Holds no instance state; the only member returns the static table. Unlike the Mixbus table
	/// it has no ViewMidiTracks, ViewInputs, ViewAux, ViewUser, Nudge, TcScrub or AutoOff entries,
	/// and AutoRead is labelled Read/Off instead.
	/// </summary>
	internal class StudioOneMcuAssignableDawCommands : IContainsAssignableDawCommands {
		/// <summary>
		/// Entries stay in written order. All eight F keys carry a third string that names the
		/// function rather than the key (F1 gives SHOW INPUTS), and GlobalView pairs Global View
		/// with the shorter Global. EdOption keeps Option in full as its third string, where other
		/// tables shorten it to Opt. PreviousDevice and NextDevice come last, after the transport
		/// and RecReadyChannel1 group.
		/// </summary>
		private static readonly DawCommandFunctionIdAndNames[] s_assignableDawCommands = new DawCommandFunctionIdAndNames[] {
			new DawCommandFunctionIdAndNames ("AssignTrack", "Track"),
			new DawCommandFunctionIdAndNames ("AssignPanSur", "PanSur"),
			new DawCommandFunctionIdAndNames ("AssignInsertBypass", "EQ (Insert Bypass)", "INSERT BYP"),
			new DawCommandFunctionIdAndNames ("AssignSend", "Send"),
			new DawCommandFunctionIdAndNames ("AssignPlugin", "Plugin"),
			new DawCommandFunctionIdAndNames ("Flip", "Flip"),
			new DawCommandFunctionIdAndNames ("GlobalView", "Global View", "Global"),
			new DawCommandFunctionIdAndNames ("NameVal", "Name/Value"),
			new DawCommandFunctionIdAndNames ("SmpteBeats", "SMPTE/Beats"),
			new DawCommandFunctionIdAndNames ("F1", "F1 (Show Inputs)", "SHOW INPUTS"),
			new DawCommandFunctionIdAndNames ("F2", "F2 (Show Track)", "SHOW TRACK"),
			new DawCommandFunctionIdAndNames ("F3", "F3 (Console)", "CONSOLE"),
			new DawCommandFunctionIdAndNames ("F4", "F4 (Open Channel)", "OPEN CHAN"),
			new DawCommandFunctionIdAndNames ("F5", "F5 (Add Insert)", "ADD INSERT"),
			new DawCommandFunctionIdAndNames ("F6", "F6 (Add Send)", "ADD SEND"),
			new DawCommandFunctionIdAndNames ("F7", "F7 (Show Channel Editor)", "CHAN EDITOR"),
			new DawCommandFunctionIdAndNames ("F8", "F8 (Toggle Floating Window)", "FLOAT WIND"),
			new DawCommandFunctionIdAndNames ("ViewAudioTracks", "Audio Tracks"),
			new DawCommandFunctionIdAndNames ("ViewAudioInst", "Audio Instruments", "AUDIO INSTS"),
			new DawCommandFunctionIdAndNames ("ViewFxChannels", "Aux (FX Channels)", "FX CHANNELS"),
			new DawCommandFunctionIdAndNames ("ViewBusses", "Busses"),
			new DawCommandFunctionIdAndNames ("ViewOutputs", "Outputs"),
			new DawCommandFunctionIdAndNames ("ViewRemoteBanks", "User (All Tracks)", "ALL TRACKS"),
			new DawCommandFunctionIdAndNames ("EdShift", "Shift", "Shift"),
			new DawCommandFunctionIdAndNames ("EdOption", "Option", "Option"),
			new DawCommandFunctionIdAndNames ("EdControl", "Control", "Ctrl"),
			new DawCommandFunctionIdAndNames ("EdAlt", "Alt", "Alt"),
			new DawCommandFunctionIdAndNames ("AutoRead", "Read/Off"),
			new DawCommandFunctionIdAndNames ("AutoWrite", "Write"),
			new DawCommandFunctionIdAndNames ("AutoTouch", "Touch"),
			new DawCommandFunctionIdAndNames ("AutoLatch", "Latch"),
			new DawCommandFunctionIdAndNames ("EdSave", "Save"),
			new DawCommandFunctionIdAndNames ("EdUndo", "Undo"),
			new DawCommandFunctionIdAndNames ("Cancel", "Cancel"),
			new DawCommandFunctionIdAndNames ("Enter", "Enter"),
			new DawCommandFunctionIdAndNames ("Marker", "Marker"),
			new DawCommandFunctionIdAndNames ("TransportMaster.Cycle", "Cycle"),
			new DawCommandFunctionIdAndNames ("AutoPunch", "Drop (Auto Punch)", "AUTO PUNCH"),
			new DawCommandFunctionIdAndNames ("Click", "Click"),
			new DawCommandFunctionIdAndNames ("SoloClear", "Solo (Clear)", "SOLO CLEAR"),
			new DawCommandFunctionIdAndNames ("TransportMaster.Fw", "Forward"),
			new DawCommandFunctionIdAndNames ("TransportMaster.Rw", "Rewind"),
			new DawCommandFunctionIdAndNames ("TransportMaster.Stop", "Stop"),
			new DawCommandFunctionIdAndNames ("TransportMaster.Play", "Play"),
			new DawCommandFunctionIdAndNames ("TransportMaster.Rec", "Record"),
			new DawCommandFunctionIdAndNames ("TransportMaster.FootStopPlay", "Play Footswitch", "FOOT STOP/PLAY"),
			new DawCommandFunctionIdAndNames ("TransportMaster.FootRec", "Record Footswitch", "FOOT RECORD"),
			new DawCommandFunctionIdAndNames ("RecReadyChannel1", "Rec/Rdy", "REC ARM"),
			new DawCommandFunctionIdAndNames ("PreviousDevice", "Previous Device In Plug-in Editor", "DEVICE LEFT"),
			new DawCommandFunctionIdAndNames ("NextDevice", "Next Device In Plug-in Editor", "DEVICE RIGHT"),
		};
		/// <summary>
		/// Returns the shared static array directly. Because readonly covers only the field, a
		/// caller that replaces an element alters the table for every instance and every later
		/// call.
		/// </summary>
		public DawCommandFunctionIdAndNames[] AssignableDawCommands { get { return s_assignableDawCommands; } }
	}
}
