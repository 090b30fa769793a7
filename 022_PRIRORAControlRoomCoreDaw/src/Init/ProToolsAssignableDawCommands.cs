/*
 * Supplies the command table for this target through IContainsAssignableDawCommands; it is built
 * once in a static initializer and handed out unchanged by every instance. Unlike the Assign- and
 * View-based tables beside it, this one is made of window, automation-enable, audition, marker,
 * edit, group, keypad and send ids. Nearly every entry carries a third, uppercased or abbreviated
 * string next to its display text. Transport ids and RecReadyChannel1 use the same spelling as in
 * the other tables, while shared ids can carry different labels here, such as EdAlt shown as
 * Cmd/Fine modifier.
 */
namespace PRIRORA.ControlRoomCore.Daw.Init {
	/// <summary>
	/// Holds no instance state; its only member reads the static table, so several instances return
	/// identical data. Of the function keys only F1, F5 and F8 are listed here, whereas the tables
	/// for the other targets in this folder list F1 through F8.
	/// </summary>
	internal class ProToolsAssignableDawCommands : IContainsAssignableDawCommands {
		/// <summary>
		/// Entries keep their written order. Display text alone is not unique: TransportMaster.Loop
		/// and Loop both show Loop, so only the id tells those two entries apart. The third string,
		/// when present, may match the second exactly, as in every Keypad entry (Kpad 7 twice), or
		/// be a shorter uppercase form, as with Edit Cut and CUT. Entries such as EdTool, TcShuttle
		/// or CsMute are built with only two strings, using the two-argument constructor form.
		/// </summary>
		private static readonly DawCommandFunctionIdAndNames[] s_assignableDawCommands = new DawCommandFunctionIdAndNames[] {
			new DawCommandFunctionIdAndNames ("ToggleEditMixWindow", "Edit/Mix Alternate", "EDIT/MIX"),
			new DawCommandFunctionIdAndNames ("MixWindow", "Mix to foreground", "MIX"),
			new DawCommandFunctionIdAndNames ("EditWindow", "Edit to foreground", "EDIT"),
			new DawCommandFunctionIdAndNames ("TransportWindow", "Open/close Transport window", "TRANSPORT"),
			new DawCommandFunctionIdAndNames ("MemWindow", "Open/close Memory Locators window", "MEMORY LOCS"),
			new DawCommandFunctionIdAndNames ("StatusWindow", "Open/close session setup window", "SESSION WINDOW"),
			new DawCommandFunctionIdAndNames ("AltWindow", "Open/close plug-in editor", "PLUG-IN WINDOW"),
			new DawCommandFunctionIdAndNames ("EdUndo", "Undo"),
			new DawCommandFunctionIdAndNames ("EdControl", "Ctrl modifier", "Ctrl"),
			new DawCommandFunctionIdAndNames ("EdSave", "Save Session", "Save"),
			new DawCommandFunctionIdAndNames ("AutoSuspend", "Suspend Automation", "SUS AUTO"),
			new DawCommandFunctionIdAndNames ("AutoEnablePlugin", "Auto Enable Plugin", "AUTO EN PLUGIN"),
			new DawCommandFunctionIdAndNames ("AutoEnablePan", "Auto Enable Pan", "AUTO EN PAN"),
			new DawCommandFunctionIdAndNames ("AutoEnableFader", "Auto Enable Fader", "AUTO EN FADER"),
			new DawCommandFunctionIdAndNames ("AutoEnableSendMute", "Auto Enable Send Mute", "AUTO EN SNDMUTE"),
			new DawCommandFunctionIdAndNames ("AutoEnableSend", "Auto Enable Send", "AUTO EN SEND"),
			new DawCommandFunctionIdAndNames ("AutoEnableMute", "Auto Enable Mute", "AUTO EN MUTE"),
			new DawCommandFunctionIdAndNames ("EdOption", "Option/Alt modifier", "Opt/Alt"),
			new DawCommandFunctionIdAndNames ("EdAlt", "Cmd/Fine modifier", "FINE"),
			new DawCommandFunctionIdAndNames ("EdShift", "Shift/All modifier", "Shift/All"),
			new DawCommandFunctionIdAndNames ("EdTool", "Edit Tool"),
			new DawCommandFunctionIdAndNames ("EdMode", "Edit Mode"),
			new DawCommandFunctionIdAndNames ("F1", "Fkey 1", "F1"),
			new DawCommandFunctionIdAndNames ("F5", "Fkey 5", "F5"),
			new DawCommandFunctionIdAndNames ("F8", "Fkey 8/Esc", "F8/ESC"),
			new DawCommandFunctionIdAndNames ("TcAudition", "Audition"),
			new DawCommandFunctionIdAndNames ("TcPre", "Audition Pre", "AUD PRE"),
			new DawCommandFunctionIdAndNames ("TcIn", "Audition In", "AUD IN"),
			new DawCommandFunctionIdAndNames ("TcOut", "Audition Out", "AUD OUT"),
			new DawCommandFunctionIdAndNames ("TcPost", "Audition Post", "AUD POST"),
			new DawCommandFunctionIdAndNames ("Rtz", "Return To Zero", "RTZ"),
			new DawCommandFunctionIdAndNames ("End", "End"),
			new DawCommandFunctionIdAndNames ("Online", "Online"),
			new DawCommandFunctionIdAndNames ("TransportMaster.Loop", "Loop"),
			new DawCommandFunctionIdAndNames ("QuickPunch", "Quick Punch"),
			new DawCommandFunctionIdAndNames ("TransportMaster.Fw", "Forward"),
			new DawCommandFunctionIdAndNames ("TransportMaster.Rw", "Rewind"),
			new DawCommandFunctionIdAndNames ("TransportMaster.Stop", "Stop"),
			new DawCommandFunctionIdAndNames ("TransportMaster.Play", "Play"),
			new DawCommandFunctionIdAndNames ("TransportMaster.Rec", "Record"),
			new DawCommandFunctionIdAndNames ("Next", "Next Marker", "NEXT MARK"),
			new DawCommandFunctionIdAndNames ("Prev", "Previous Marker", "PREV MARK"),
			new DawCommandFunctionIdAndNames ("ToEnd", "Last Marker"),
			new DawCommandFunctionIdAndNames ("ResetMarker", "Reset Marker"),
			new DawCommandFunctionIdAndNames ("EdCapture", "Edit Capture", "CAPTURE"),
			new DawCommandFunctionIdAndNames ("EdSeparate", "Edit Separate", "SEPARATE"),
			new DawCommandFunctionIdAndNames ("EdCut", "Edit Cut", "CUT"),
			new DawCommandFunctionIdAndNames ("EdCopy", "Edit Copy", "COPY"),
			new DawCommandFunctionIdAndNames ("EdPaste", "Edit Paste", "PASTE"),
			new DawCommandFunctionIdAndNames ("EdDelete", "Edit Delete", "DELETE"),
			new DawCommandFunctionIdAndNames ("AutoStatus", "Status Auto"),
			new DawCommandFunctionIdAndNames ("GroupMonitor", "Status Monitor"),
			new DawCommandFunctionIdAndNames ("GroupStatus", "Status Group"),
			new DawCommandFunctionIdAndNames ("GroupSuspend", "Group Suspend"),
			new DawCommandFunctionIdAndNames ("GroupCreate", "Group Create"),
			new DawCommandFunctionIdAndNames ("TransportMaster.FootStopPlay", "Play Footswitch", "FOOT STOP/PLAY"),
			new DawCommandFunctionIdAndNames ("TransportMaster.FootRec", "Record Footswitch", "FOOT RECORD"),
			new DawCommandFunctionIdAndNames ("TcScrub", "Scrub"),
			new DawCommandFunctionIdAndNames ("TcShuttle", "Shuttle"),
			new DawCommandFunctionIdAndNames ("CsDefault", "Default"),
			new DawCommandFunctionIdAndNames ("KeypadClear", "Kpad Clr", "Kpad Clr"),
			new DawCommandFunctionIdAndNames ("KeypadEquals", "Kpad =", "Kpad ="),
			new DawCommandFunctionIdAndNames ("KeypadSlash", "Kpad /", "Kpad /"),
			new DawCommandFunctionIdAndNames ("KeypadAsterisk", "Kpad *", "Kpad *"),
			new DawCommandFunctionIdAndNames ("KeypadMinus", "Kpad -", "Kpad -"),
			new DawCommandFunctionIdAndNames ("KeypadPlus", "Kpad +", "Kpad +"),
			new DawCommandFunctionIdAndNames ("KeypadPoint", "Kpad .", "Kpad ."),
			new DawCommandFunctionIdAndNames ("KeypadEnter", "Kpad Enter", "Kpad Enter"),
			new DawCommandFunctionIdAndNames ("KeypadZero", "Kpad 0", "Kpad 0"),
			new DawCommandFunctionIdAndNames ("KeypadOne", "Kpad 1", "Kpad 1"),
			new DawCommandFunctionIdAndNames ("KeypadTwo", "Kpad 2", "Kpad 2"),
			new DawCommandFunctionIdAndNames ("KeypadThree", "Kpad 3", "Kpad 3"),
			new DawCommandFunctionIdAndNames ("KeypadFour", "Kpad 4", "Kpad 4"),
			new DawCommandFunctionIdAndNames ("KeypadFive", "Kpad 5", "Kpad 5"),
			new DawCommandFunctionIdAndNames ("KeypadSix", "Kpad 6", "Kpad 6"),
			new DawCommandFunctionIdAndNames ("KeypadSeven", "Kpad 7", "Kpad 7"),
			new DawCommandFunctionIdAndNames ("KeypadEight", "Kpad 8", "Kpad 8"),
			new DawCommandFunctionIdAndNames ("KeypadNine", "Kpad 9", "Kpad 9"),
			new DawCommandFunctionIdAndNames ("SendA", "Send A", "SEND A"),
			new DawCommandFunctionIdAndNames ("SendB", "Send B", "SEND B"),
			new DawCommandFunctionIdAndNames ("SendC", "Send C", "SEND C "),
			new DawCommandFunctionIdAndNames ("SendD", "Send D", "SEND D"),
			new DawCommandFunctionIdAndNames ("SendE", "Send E", "SEND E"),
			new DawCommandFunctionIdAndNames ("Pan", "Pan", "PAN"),
			new DawCommandFunctionIdAndNames ("CsMute", "Mute"),
			new DawCommandFunctionIdAndNames ("RecReadyChannel1", "Rec/Rdy", "REC ARM"),
			new DawCommandFunctionIdAndNames ("CsRdyAll", "Rec/Rdy All", "REC ARM ALL"),
			new DawCommandFunctionIdAndNames ("Loop", "Loop"),
			new DawCommandFunctionIdAndNames ("Click", "Click"),
			new DawCommandFunctionIdAndNames ("DefaultVSelect", "UF1 Send Default", "SEND DFLT"),
		};
		/// <summary>
		/// Hands out the static array by reference. Its elements can still be replaced by a caller
		/// because readonly guards only the field, and such a change would show up for every
		/// instance and every later read. The array's length is fixed by the initializer, so adding
		/// a command means adding a line to the list above.
		/// </summary>
		public DawCommandFunctionIdAndNames[] AssignableDawCommands { get { return s_assignableDawCommands; } }
	}
}
