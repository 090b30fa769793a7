/*
 * Supplies this target's command table through IContainsAssignableDawCommands; it is built once
 * and shared by every instance. It reuses ids from the other tables in this folder but attaches
 * different display text to many of them. For example, Flip shows Add Marker, EdSave shows Panner,
 * Click shows Copy / Cut, and the View ids show cursor and mark moves such as Cur to Mark in. The
 * same id therefore reads differently depending on which table it comes from.
 */
namespace PRIRORA.ControlRoomCore.Daw.Init {
	/// <summary>
	/// Holds no instance state. Only EdAlt and RecReadyChannel1 carry a third string here, and no
	/// footswitch ids appear.
	/// </summary>
	internal class PyramixMcuAssignableDawCommands : IContainsAssignableDawCommands {
		/// <summary>
		/// Kept in written order, with the transport group, the F1 to F8 run labelled HUI F1 to HUI
		/// F8, and automation ids that include both AutoTrim and AutoOff. TransportMaster.Cycle is
		/// shown as Loop here, and EdUndo as Undo / Redo.
		/// </summary>
		private static readonly DawCommandFunctionIdAndNames[] s_assignableDawCommands = new DawCommandFunctionIdAndNames[]{
			new DawCommandFunctionIdAndNames ("ShowAuxGroups", "Aux Group"),
			new DawCommandFunctionIdAndNames ("ShowAuxBusses", "Aux Bus"),
			new DawCommandFunctionIdAndNames ("ShowMixGroups", "Mix Group"),
			new DawCommandFunctionIdAndNames ("ShowMixBusses", "Mix Bus"),
			new DawCommandFunctionIdAndNames ("ShowEqStriptools", "EQ"),
			new DawCommandFunctionIdAndNames ("ShowDynStriptools", "DYN"),
			new DawCommandFunctionIdAndNames ("ShowMicPreSection", "Mic/Pre"),
			new DawCommandFunctionIdAndNames ("Flip", "Add Marker"),
			new DawCommandFunctionIdAndNames ("EdOption", "Solo"),
			new DawCommandFunctionIdAndNames ("SmpteBeats", "Media Manager"),
			new DawCommandFunctionIdAndNames ("EdShift", "Fade Editor"),
			new DawCommandFunctionIdAndNames ("EdControl", "Mixer"),
			new DawCommandFunctionIdAndNames ("TcScrub", "Mix Down/Render"),
			new DawCommandFunctionIdAndNames ("EdSave", "Panner"),
			new DawCommandFunctionIdAndNames ("TransportMaster.Fw", "Forward"),
			new DawCommandFunctionIdAndNames ("TransportMaster.Rw", "Rewind"),
			new DawCommandFunctionIdAndNames ("TransportMaster.Stop", "Stop"),
			new DawCommandFunctionIdAndNames ("TransportMaster.Play", "Play"),
			new DawCommandFunctionIdAndNames ("TransportMaster.Rec", "Record"),
			new DawCommandFunctionIdAndNames ("TransportMaster.Cycle", "Loop"),
			new DawCommandFunctionIdAndNames ("F1", "HUI F1"),
			new DawCommandFunctionIdAndNames ("F2", "HUI F2"),
			new DawCommandFunctionIdAndNames ("F3", "HUI F3"),
			new DawCommandFunctionIdAndNames ("F4", "HUI F4"),
			new DawCommandFunctionIdAndNames ("F5", "HUI F5"),
			new DawCommandFunctionIdAndNames ("F6", "HUI F6"),
			new DawCommandFunctionIdAndNames ("F7", "HUI F7"),
			new DawCommandFunctionIdAndNames ("F8", "HUI F8"),
			new DawCommandFunctionIdAndNames ("ViewMidiTracks", "Cur to Mark in"),
			new DawCommandFunctionIdAndNames ("ViewInputs", "Cur to Mark out"),
			new DawCommandFunctionIdAndNames ("ViewAudioTracks", "Mark in to Cur"),
			new DawCommandFunctionIdAndNames ("ViewAudioInst", "Mark out to Cur"),
			new DawCommandFunctionIdAndNames ("ViewAux", "Cur to Start"),
			new DawCommandFunctionIdAndNames ("ViewBusses", "Cur to End"),
			new DawCommandFunctionIdAndNames ("ViewOutputs", "Cur to Next Mark"),
			new DawCommandFunctionIdAndNames ("ViewUser", "Cur to Prev Mark"),
			new DawCommandFunctionIdAndNames ("EdAlt", "Alt", "Alt"),
			new DawCommandFunctionIdAndNames ("AutoOff", "Off"),
			new DawCommandFunctionIdAndNames ("AutoRead", "Read"),
			new DawCommandFunctionIdAndNames ("AutoWrite", "Write"),
			new DawCommandFunctionIdAndNames ("AutoTouch", "Touch"),
			new DawCommandFunctionIdAndNames ("AutoLatch", "Latch"),
			new DawCommandFunctionIdAndNames ("AutoTrim", "Trim"),
			new DawCommandFunctionIdAndNames ("EdUndo", "Undo / Redo"),
			new DawCommandFunctionIdAndNames ("Cancel", "Cancel"),
			new DawCommandFunctionIdAndNames ("Enter", "Enter"),
			new DawCommandFunctionIdAndNames ("Drop", "Paste"),
			new DawCommandFunctionIdAndNames ("Replace", "Select Clip"),
			new DawCommandFunctionIdAndNames ("Click", "Copy / Cut"),
			new DawCommandFunctionIdAndNames ("RecReadyChannel1", "Rec/Rdy", "REC ARM"),
		};
		/// <summary>
		/// Returns the one static array, not a copy, so element changes made by a caller reach
		/// every instance.
		/// </summary>
		public DawCommandFunctionIdAndNames[] AssignableDawCommands { get { return s_assignableDawCommands; } }
	}
}
