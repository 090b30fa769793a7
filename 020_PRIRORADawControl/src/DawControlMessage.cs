namespace PRIRORA.DawControl
{
	public enum DawControlMessage
	{
		/// <summary>
		/// Members take implicit values from 0 in declaration order, so inserting one renumbers
		/// every later member. ControlMessageAndIndex hashes that number, and the workstation code
		/// tables key on these members.
		/// </summary>
		Solo,
		Cut,
		RecReady,
		Insert,
		ChVSel,
		ChVPot,
		AutoSw,
		Select,
		Touched,
		MasterFaderTouched,

		// Multi-use w/ Solo MIDI instrument modes. See MIDI ctrl Instructions.
		TcRw,
		TcFw,
		TcStop,
		TcPlay,
		TcRec,

		// for MIDI controller mode messages
		TcNudgeRight,
		TcNudgeLeft,

		// for footswitches
		FootPlay,
		FootRec,
		FootUserA,
		FootUserB,
		JogWheel,

		// Trans Mode in Solo MIDI instrument mode
		TcScrub,
		TcShuttle,
		TcAud,
		TcPre,
		TcIn,
		TcOut,
		TcPost,
		TcRtz,
		TcEnd,

		// Tran Mode in Solo MIDI instrument mode
		TcLoop,
		TcPunch,
		TcOnLine,
		TcCycle,
		TcDrop,
		TcReplace,
		TcClick,
		TcSolo,
		
		// Cursor Mode in Solo MIDI instrument mode
		CursorMode,
		CursorUp,
		CursorDown,
		CursorLeft,
		CursorRight,
		KpEnter,
		KpClr,
		KpEquals,
		KpSlash,
		KpAsterisk,
		KpMinus,
		KpPlus,
		KpPoint,
		Kp0,
		Kp1,
		Kp2,
		Kp3,
		Kp4,
		Kp5,
		Kp6,
		Kp7,
		Kp8,
		Kp9,

		// in Solo MIDI instrument mode
		AssignTrack,
		AssignSend,
		AssignPanSur,
		AssignPlugin,
		AssignEQ,
		AssignInst,
		AssignInsertBypass,
		AssignRouting,
		AssignIO,
		AssignDevice,
		AssignFxSends,
		AssignIFxInserts,
		AssignStrip,
		AssignSendsFxIFx1stInsert,
		AssignVstInstruments,
		AssignMasterInsert,

		// in Solo MIDI instrument mode
		BanksBankLeft,
		BanksBankRight,
		BanksChanLeft,
		BanksChanRight,

		GlobalView,
		NameVal,
		SmpteBeats,
		F1,
		F2,
		F3,
		F4,
		F5,
		F6,
		F7,
		F8,

		// View modes in Solo MIDI instrument mode
		ViewMidiTracks,
		ViewInputs,
		ViewAudioTracks,
		ViewAudioInst,
		ViewAux,
		ViewBusses,
		ViewOutputs,
		ViewUser,
		/// <summary>
		/// Studio One maps ViewFxChannels to note 0x42, the same note the Pyramix table gives
		/// ViewAux.
		/// </summary>
		ViewFxChannels,
		ViewRemoteBanks,

		// View modes in Solo MIDI instrument mode (Versions 2.0 and 3.0)
		ViewProject,
		ViewMixer,
		ViewArrSs,
		ViewTrackClip,
		ViewBrowser,
		ViewDetail,

		// Version 3.0 Mackie Control for Studio One r20
		Group,
		Cancel,
		Enter,
		Marker,
		Nudge,

		// MCU Mode specific
		ConnectionQuery,
		QueryResponseOk,
		QueryResponseError,
		FirmwareVersionReply,
		ActiveSensing,
		MetersLeft,
		MetersRight,
		FaderMsb,
		FaderLsb,
		AutoMode,
		ChName,
		ChScrib,
		WsEdit,
		WsMix,
		WsMem,
		WsTrans,
		WsStatus,
		WsAlt,
		CsRdyAll,
		CsSuspend,
		CsDefault,
		CsBypass,
		CsMute,
		CsAssign,
		CsOutput,
		CsInput,
		CsPan,
		CsSendA,
		CsSendB,
		CsSendC,
		CsSendD,
		CsSendE,

		// Plugin Detail View
		PluginInsertParam,
		PluginVPot1,
		PluginVPot2,
		PluginVPot3,
		PluginVPot4,
		PluginScrollVPot,
		PluginVPotLed1,
		PluginVPotLed2,
		PluginVPotLed3,
		PluginVPotLed4,
		PluginSel1,
		PluginSel2,
		PluginSel3,
		PluginSel4,
		PluginCompare,
		PluginBypass,
		PluginAssign,
		PluginUnknown1,
		PluginUnknown2,
		PluginUnknown3,
		PluginUnknown4,

		// Editor Modifiers and Buttons
		EdCtrl,
		EdShift,
		EdMode,
		EdUndo,
		Redo,
		EdAlt,
		EdOption,
		EdTool,
		EdSave,
		EdPaste,
		EdCut,
		EdCapture,
		EdDelete,
		EdCopy,
		EdSeparate,

		// Miscellaneous
		StPhase,
		StMonitor,
		StAuto,
		StSuspend,
		StCreate,
		StGroup,

		// Automation Mode
		AmTrim,
		AmLatch,
		AmRead,
		/// <summary>
		/// Pyramix sends AmOff on note 0x33 and AmTrim on note 0x4C.
		/// </summary>
		AmOff,
		AmWrite,
		AmTouch,
		DoublePressAmRead,

		// Assign
		AePlugin,
		AePan,
		AeFader,
		AeSendMute,
		AeSend,
		AeMute,

		// External timecode. Even if not used, DAWs expect the controller to send these values
		SiTimecode,
		SiFeetFrames,
		SiBarBeats,

		// If the connected receiver has this ability, Solo All in
		// this channel will replace other Solos (default false).
		SiRudeSolo,

		// Ascii values of 56 character display, 2 displays, 7 chars per fader strip
		CsLabel1,
		CsLabel2,
		CsLabel3,
		CsLabel4,
		CsLabel5,
		CsLabel6,
		CsLabel7,
		/// <summary>
		/// CsLabel1 to CsLabel8 take one strip each, so 8 strips of 7 characters fill the 56
		/// characters.
		/// </summary>
		CsLabel8,

		// LCD Time Codes
		Timecode,

		// May be redundant with GLOBAL_VIEW in Solo MIDI mode
		MeterPeakHoldLeft,
		MeterPeakHoldRight,
		CentreScribble,
		MeterOverloadLeft,
		MeterOverloadRight,
		ChVPotLed, // sets arcs lights in Eucon mode
		RelayClick,
		CsFlip,
		CsAuxDisp,

		// Version 3.0 r20 Daw config Transport
		ToStart,
		ToEnd,
		Fill,
		Prev,
		Next,
		GotoMarker1,

		// Common to all protocols
		// MIDI note176
		FaderToZero,
		Fader,
		MasterFader,

		// MIDI note 232: Not explained in documentation. Ignore.
		McuUnknown1,
		McuExtControl,

		ClearSolos,
		ClearMutes,
		RecRdyAll,
		SelectAll,
		AllFaderToZero,
		SelFadersToZero,
		ClearAllMeterOverloads,
		DisarmAllTracks,
		VSelectSetDefault,
		Swap,
		PageParameterGroupLeft,
		PageParameterGroupRight,
		ReturnTracks,
		FaderBank1,
		FaderBank2,
		FaderBank3,
		FaderBank4,
		FaderBank5,
		FaderBank6,
		FaderBank7,
		FaderBank8,
		Revert,
		Bta,

		// LogicPro Modifier/Automation Keys
		Draw,
		Motors,
		SoloDefeat,
		AddLocator,

		/// use LEFT/RIGHT_LOCATOR and TOGGLE to indicate LOOP
		LeftLocator,
		RightLocator,
		Follow,
		Punch,
		PunchIn,
		PunchOut,
		AutoPunch,
		SoloClear,

		// Ableton Live Specific Messages
		LaunchClip,
		LaunchScene,
		PreviousDevice,
		NextDevice,
		DawOffline,
		MixerTimeline,

		// Ableton Live Metronome control
		SpillMain,

		// Ableton Live Session Recording
		ShowCues,
		ShowSends,

		// Studio One Specific Messages
		ShowAuxGroups,
		ShowAuxBusses,
		ShowMixGroups,
		ShowMixBusses,
		ShowEqStriptools,
		ShowDynStriptools,
		/// <summary>
		/// The Pyramix additions map all seven Show members, on notes from 0x28 to 0x55.
		/// </summary>
		ShowMicPreSection,
		

		// Helper to tell us a port is only sending heartbeat and nothing else
		Null
	}
}
