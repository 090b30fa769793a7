/*
 * Builds and drives the channel-view parameter mode for each surface layer. HuiChannelViewMode
 * loops over every LayerToDawCompleteNameAndValue regular and creates that layer's function set,
 * its group assigner and a per-layer first-selected-channel helper. ChannelViewModeFunctions
 * registers the straight-through, switch and name functions for each parameter regular, and builds
 * a VPotTouchParamActivatorFunctions that turns a lone VPot touch into a parameter-selection
 * press. FirstSelectedChannelGroupAssigner keeps the mode-active flag, the chosen send/pan mode,
 * the first selected channel and the touch state, and re-maps every parameter control group to a
 * function group whenever any of them changes. ChannelViewNameEx holds the shared tables that map
 * parameter regulars to names and legends.
 */
namespace PRIRORA.ControlRoomCore.Daw.HuiChannelMode
{
	using AssignerLib;
	using AssignerGroups;
	using NetworkTypes;
	using UtilsLib;
	using System;
	using System.Linq;
	using System.Diagnostics;
	using System.Collections.Generic;
	using ControlRoomCore.Daw.HuiScribbles;
	using ControlRoomCore.Daw.FineMode;
	using ControlRoomCore.Daw.SelectionManagement.SelectionState;
	using Severity;

	/// <summary>
	/// Class to create all of the functions required to implement DAW parameter
	/// control in the channel view displays
	/// </summary>
	public class ChannelViewModeFunctions
	{
		/// <summary>
		/// Every function and control built here is keyed on this regularity, so the layer regular
		/// passed in is the identifying regular for all of them.
		/// </summary>
		private const AssignerRegularity DefaultFunctionRegularity = AssignerRegularity.LayerToDawCompleteNameAndValue;
		private readonly int m_layerRegular;
		private readonly int m_firstPortInLayer;

		public ChannelViewModeFunctions(int layer)
		{
			m_layerRegular = layer;
			// Takes the first virtual MIDI port of the layer's range; First() throws if the layer
			// maps to no ports.
			m_firstPortInLayer = LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayer(m_layerRegular).First();
			// Functions are created before the touch activator below, and each set is keyed by
			// parameter name, so one instance per layer is expected.
			CreateVPotFunctions();
			CreateVSelectFunctions();
			CreateNameValueFunctions();
			new VPotTouchParamActivatorFunctions(layer);
		}

		/// <summary>
		/// Function group:	ChannelViewModeActiveFunctions
		/// </summary>
		private void CreateVPotFunctions()
		{
			// Iterates regulars 1-5 and 8; the encoder table always has a name for these, so the
			// try-lookup only guards the loop source.
			foreach (int paramRegular in ChannelViewNameEx.GetAllParamRegulars)
			{
				if (ChannelViewNameEx.TryGetChannelViewParamNameForEncoderRegular(paramRegular, out var paramName))
				{
					// Encoder and push functions are both created for all six parameters,
					// including Pan at regular 8.
					CreateStraightThroughFunction("ChanViewVPotEncoder" + paramName, DefaultFunctionRegularity, m_layerRegular);
					CreateStraightThroughFunction("ChanViewVPotPush" + paramName, DefaultFunctionRegularity, m_layerRegular);
				}
			}
		}

		/// <summary>
		/// Function group:	ChanModeActiveVSelectButtonFunctions. These functions are connected to VSelect buttons
		/// </summary>
		private void CreateVSelectFunctions()
		{
			foreach (int paramRegular in ChannelViewNameEx.GetAllParamRegulars)
			{
				// The switch table has no entry for 8, so VSelect functions exist only for the
				// five sends and Pan gets none.
				if (ChannelViewNameEx.TryGetChannelViewParamNameForSwitchRegular(paramRegular, out var paramName))
				{
					var vSelectFunc = CreateStraightThroughFunction("SelectedChanVSelect" + paramName, DefaultFunctionRegularity, m_layerRegular);
					// Refers to the per-parameter press-release network function on the first
					// selected channel, addressed on the layer's first port.
					var selectedChanPressRelease = new NetworkFunctionId("PressRelease." + paramName, AssignerRegularity.FirstSelectedChannel, m_firstPortInLayer);
					// Takes the press-release function above and the VSelect function just created
					// as its two inputs, e.g. "ChanViewVSelectSwitchSendB" for regular 2.
					new AndSwitchFunction("ChanViewVSelectSwitch" + paramName, DefaultFunctionRegularity, m_layerRegular, 0, null, new[] { selectedChanPressRelease, new NetworkFunctionId(vSelectFunc.Id) });
					CreateStraightThroughFunction("ChanViewTopZoneTextVisible" + paramName, DefaultFunctionRegularity, m_layerRegular);
				}
			}
		}

		/// <summary>
		/// Function group:	ChanModeActiveNameValueFunctions
		/// </summary>
		private void CreateNameValueFunctions()
		{
			foreach (int paramRegular in ChannelViewNameEx.GetAllParamRegulars)
			{
				if (ChannelViewNameEx.TryGetChannelViewParamNameForEncoderRegular(paramRegular, out var paramName))
				{
					CreateStraightThroughFunction("ChanViewNameValue" + paramName, DefaultFunctionRegularity, m_layerRegular);
					CreateStraightThroughFunction("ChanViewLowZoneMode" + paramName, DefaultFunctionRegularity, m_layerRegular);
					// The legend is padded to the fixed name section with no bus, e.g. "Send A"
					// becomes "Send A" followed by six spaces.
					var name = ChannelViewNameEx.GetFormattedParameterAndBusNameString(ChannelViewNameEx.GetChannelViewFunctionLegend(paramRegular), string.Empty);
					// The parameter name is fixed at creation and never re-sent, since the
					// function is read-only.
					new ReadonlyStringAssignerFunction("ChanViewParamName" + paramName, DefaultFunctionRegularity, m_layerRegular, 0, name);
				}
			}
		}

		private StraightThroughFunction CreateStraightThroughFunction(string name, AssignerRegularity regularity, int regular)
		{
			// Function and control share one name, regularity and regular; the control only adds
			// ".Ctrl", so "ChanViewNameValuePan" pairs with "ChanViewNameValuePan.Ctrl".
			return new StraightThroughFunction(new FunctionId(name, regularity, regular), new EventAssignerControl(new ControlId(name + ".Ctrl",  regularity, regular)));
		}
	}

	public static class ChannelViewNameEx
	{
		/// <summary>
		/// Width that parameter names are padded to before a bus name is appended.
		/// </summary>
		private const int ParameterNameSectionLength = 12;
		/// <summary>
		/// The keys of this table define the full set of parameter regulars; 6 and 7 have no
		/// parameter.
		/// </summary>
		private static readonly Dictionary<int, string> s_chanViewEncoderParamNames = new Dictionary<int, string>
																					{
																						{ 1, "SendA" },
																						{ 2, "SendB" },
																						{ 3, "SendC" },
																						{ 4, "SendD" },
																						{ 5, "SendE" },
																						{ 8, "Pan" },
																					};

		private static readonly Dictionary<int, string> s_chanViewSwitchParamNames = new Dictionary<int, string>
																					{
																						{ 1, "SendA" },
																						{ 2, "SendB" },
																						{ 3, "SendC" },
																						{ 4, "SendD" },
																						{ 5, "SendE" },
																					};

		private static readonly Dictionary<int, string> s_functionLegends = new Dictionary<int, string>
																			{
																				{ 1, "Send A" },
																				{ 2, "Send B" },
																				{ 3, "Send C" },
																				{ 4, "Send D" },
																				{ 5, "Send E" },
																				{ 8, "Pan" },
																			};

		/// <summary>
		/// Pan and PanR both resolve to regular 8, so either pan mode makes the Pan parameter
		/// current.
		/// </summary>
		private static readonly Dictionary<SelectAssignMode, int> s_selectAssignModeToParamIndex = new Dictionary<SelectAssignMode, int>
																							{
																								{ SelectAssignMode.SendA, 1},
																								{ SelectAssignMode.SendB, 2},
																								{ SelectAssignMode.SendC, 3},
																								{ SelectAssignMode.SendD, 4},
																								{ SelectAssignMode.SendE, 5},
																								{ SelectAssignMode.Pan, 8},
																								{ SelectAssignMode.PanR, 8},
																							};

		/// <summary>
		/// Every loop over parameters in this namespace uses these keys, so adding a parameter here
		/// adds its functions and groups.
		/// </summary>
		public static IEnumerable<int> GetAllParamRegulars => s_chanViewEncoderParamNames.Keys;

		/// <summary>
		/// Names of the network selection functions pressed when a VPot is touched; regular 8
		/// targets "ActivatePanMode" rather than "Pan".
		/// </summary>
		public static Dictionary<int, string> AllDawParamSelectionFunctionStripRegularsAndNames { get; } = new Dictionary<int, string>
																													{
																														{ 1, "SendA" },
																														{ 2, "SendB" },
																														{ 3, "SendC" },
																														{ 4, "SendD" },
																														{ 5, "SendE" },
																														{ 8, "ActivatePanMode" },
																													};

		public static int MapDawChannelToParamRegular(int dawChannel)
		{
			// Folds DAW channels onto regulars 1-8 in banks of eight, e.g. channel 9 gives 1 and
			// channel 16 gives 8; channel 0 gives 0 because C# remainders keep the sign of the
			// dividend.
			return 1 + ((dawChannel - 1) % 8);
		}

		public static bool TryGetChannelViewParamNameForEncoderRegular(int encoderRegular, out string paramName)
		{
			return s_chanViewEncoderParamNames.TryGetValue(encoderRegular, out paramName);
		}

		public static bool TryGetChannelViewParamNameForSwitchRegular(int switchRegular, out string paramName)
		{
			return s_chanViewSwitchParamNames.TryGetValue(switchRegular, out paramName);
		}

		public static string GetChannelViewDawFunctionName(int portChanRegular)
		{
			if (AllDawParamSelectionFunctionStripRegularsAndNames.TryGetValue(portChanRegular, out var value))
			{
				return value;
			}
			// Any regular outside 1-5 and 8 throws, e.g. 6.
			throw new ArgumentException("Bad chan regular for GetChannelViewDawFunctionName", "portChanRegular");
		}

		public static string GetChannelViewFunctionLegend(int portChanRegular)
		{
			if (s_functionLegends.TryGetValue(portChanRegular, out var value))
			{
				return value;
			}
			// Same rule as the function-name lookup: only 1-5 and 8 have legends.
			throw new ArgumentException("Bad chan regular for GetChannelViewFunctionLegend", "portChanRegular");
		}

		public static bool TryGetChannelViewParamIndexForSelectAssignMode(SelectAssignMode mode, out int paramRegular)
		{
			return s_selectAssignModeToParamIndex.TryGetValue(mode, out paramRegular);
		}

		/// <summary>
		/// Null for either argument is treated as empty, so the result is always a string.
		/// </summary>
		public static string GetFormattedParameterAndBusNameString(string paramName, string busName)
		{
			if (busName == null)
			{
				busName = string.Empty;
			}

			if (paramName == null)
			{
				paramName = string.Empty;
			}

			// PadRight never truncates, so a name longer than twelve characters pushes the bus
			// name right instead of being cut.
			return paramName.PadRight(ParameterNameSectionLength) + busName;
		}
	}

	/// <summary>
	/// Class that provides functions to support lighting of first selected channel
	/// number LED.
	/// </summary>
	public class FirstSelectedChannelFunctions
	{
		/// <summary>
		/// One LED function per DAW channel regular on the given port, keyed by that channel
		/// regular.
		/// </summary>
		private readonly Dictionary<int, ReadonlyLedAssignerFunction> m_selectedChannelFunctions = new Dictionary<int, ReadonlyLedAssignerFunction>();

		/// <summary>
		/// The port index for each layer must be passed to specify the port for which
		/// the functions are created.
		/// </summary>
		/// <param name="port">Port regular</param>
		public FirstSelectedChannelFunctions(int port)
		{
			var selectedChanlList = new SelectedChannelListControl("ChanViewSelectedChannel", AssignerRegularity.FirstSelectedChannel, port);
			// Subscribes before the LED functions exist; a change raised in between would find an
			// empty dictionary and update nothing.
			selectedChanlList.SelectedChannelsChanged += OnCurrentlySelectedChannelsChanged;

			foreach (var channel in RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(port))
			{
				m_selectedChannelFunctions[channel] = new ReadonlyLedAssignerFunction("ChanIsFirstSelected", AssignerRegularity.FirstSelectedChannel, channel, 0, LedStatus.Off);
			}
		}

		private void OnCurrentlySelectedChannelsChanged(object sender, IntListValueEventArgs e)
		{
			// First selected channel is first in the list
			var chans = e.IntListValue;
			// An empty selection gives 0, so no LED lights unless a channel regular is 0.
			var firstSelectedChan = chans.Count > 0 ? chans[0] : 0;

			foreach (var channel in m_selectedChannelFunctions.Keys)
			{
				// Sends a state to every LED on each change, so exactly the first selected channel
				// is on and all others are explicitly turned off.
				m_selectedChannelFunctions[channel].SendLedStatusToDisplays(firstSelectedChan == channel ? LedStatus.On : LedStatus.Off);
			}
		}
	}

	/// <summary>
	/// Class to manage assignment of available DAW commands to DAW numeric parameters, based
	/// on the currently selected channels and the required parameter modes
	/// </summary>
	public class FirstSelectedChannelGroupAssigner
	{
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("FirstSelectedChannelGroupAssigner", SourceLevels.Warning);
		private readonly int m_layerRegular;
		private readonly SelectedChannelListControl m_selectedChansControl;
		private readonly VPotTouchStateAssignerControl m_fineModeStateSender;
		private readonly VPotTouchStateAssignerControl m_holdNameValueTempTextStateSender;
		/// <summary>
		/// Starts inactive, so every control group gets no functions until the mode-active LED
		/// reports On.
		/// </summary>
		private bool m_modeIsActive = false;
		/// <summary>
		/// Holds the enum default until a pan or send mode is reported; if that default has no
		/// parameter index, the no-selected-channel groups are used.
		/// </summary>
		private SelectAssignMode m_curSelectAssignMode;
		/// <summary>
		/// Zero means no channel is selected.
		/// </summary>
		private int m_curFirstSelectedChannel;
		private bool m_vPotIsTouched;

		public FirstSelectedChannelGroupAssigner(int layer)
		{
			m_layerRegular = layer;
			LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayer(layer).First();

			// Channel selection events will only be sent to first surface layer Daw Control
			// port, so listen to events for the given layer mode. There will be a single
			// instance of this class created for each layer,
			m_selectedChansControl = new SelectedChannelListControl("ChannelViewModeSelectedRegulars", AssignerRegularity.LayerToDawCompleteNameAndValue, layer);
			m_selectedChansControl.SelectedChannelsChanged += OnSelectedChannelsChanged;

			// Handle mode activation
			new EventAssignerControl("ChannelViewModeActive", AssignerRegularity.LayerToDawCompleteNameAndValue, layer).DisplayChanged += ChanModeActiveControlOnDisplayChanged;

			// Handle changes to what the user has chosen for the current send mode.
			new EventAssignerControl("ChannelViewModeSelectAssignTally", AssignerRegularity.LayerToDawCompleteNameAndValue, layer).DisplayChanged += SelectAssignModeControlDisplayChanged;

			// Catch display updates on VPot touch tally
			new EventAssignerControl("ChannelViewParamVPotTouchTally", AssignerRegularity.LayerToDawCompleteNameAndValue, layer).DisplayChanged += VPotTouchTallyDisplayChanged;

			m_fineModeStateSender = new VPotTouchStateAssignerControl(new ControlId("FineModeState", AssignerRegularity.LayerToDawCompleteNameAndValue, m_layerRegular));
			m_holdNameValueTempTextStateSender = new VPotTouchStateAssignerControl(new ControlId("NameValueHoldTempTextState", AssignerRegularity.LayerToDawCompleteNameAndValue, m_layerRegular));
		}

		private void VPotTouchTallyDisplayChanged(object sender, ValueEventArgs e)
		{
			// Events of any other value type are ignored and leave the touch state unchanged.
			if (e is BoolValueEventArgs boolVal)
			{
				m_vPotIsTouched = boolVal.BoolValue;
				SendVPotTouchStateToConnectedFunctions();
			}
		}

		private void SelectAssignModeControlDisplayChanged(object sender, ValueEventArgs e)
		{
			if (e is EnumValueEventArgs<SelectAssignMode> enumValue)
			{
				s_trace.TraceEvent(TraceEventType.Information, 0, "SelectAssignModeControlDisplayChanged to {0} for layer {1}", enumValue.EnumValue, m_layerRegular);
				// Only pan and send-bus modes are kept; any other mode is ignored and the previous
				// mode and assignments stay in place.
				if (enumValue.EnumValue.IsPan() || enumValue.EnumValue.IsSendBus())
				{
					m_curSelectAssignMode = enumValue.EnumValue;
					UpdateAssignments();
				}
			}
		}

		private void OnSelectedChannelsChanged(object sender, IntListValueEventArgs e)
		{
			// Ignores the event's list and reads the control's current list instead, so an empty
			// selection gives 0.
			m_curFirstSelectedChannel = GetFirstSelectedChannelInLayer();
			UpdateAssignments();
		}

		private void ChanModeActiveControlOnDisplayChanged(object sender, ValueEventArgs e)
		{
			if (e is LedValueEventArgs led)
			{
				// Any LED status other than On counts as inactive.
				m_modeIsActive = led.LedStatus == LedStatus.On;
				UpdateAssignments();
			}
		}

		/// <summary>
		/// Rebuilds every parameter's control-to-function group mapping from the current state,
		/// then the fine-mode and temp-text assignment, so each handler can call it after changing
		/// any one field.
		/// </summary>
		private void UpdateAssignments()
		{
			foreach (var paramRegular in ChannelViewNameEx.GetAllParamRegulars)
			{
				var controlGroupId = GetParamControlGroupForParamRegular(paramRegular);
				if (m_modeIsActive)
				{
					var funcGroupId = GetParamFunctionGroupForParamRegular(paramRegular);
					Singleton<GroupManager>.Instance.Assign(controlGroupId, funcGroupId);
				}
				else
				{
					// Inactive mode detaches every parameter control group, whatever the channel
					// or send mode.
					Singleton<GroupManager>.Instance.AssignNoFunctions(controlGroupId);
				}
			}

			UpdateFineModeAndTempTextAssignment();
		}

		private ControlGroupId GetParamControlGroupForParamRegular(int paramRegular)
		{
			if (ChannelViewNameEx.TryGetChannelViewParamNameForEncoderRegular(paramRegular, out var paramName))
			{
				return new ControlGroupId("ChannelViewModeControls." + paramName, AssignerRegularity.LayerToDawCompleteNameAndValue, m_layerRegular);
			}
			// Unreachable for the regulars the callers pass, since every GetAllParamRegulars key
			// has an encoder name.
			return null;
		}

		/// <summary>
		/// Picks one of three group sets. Example: mode SendB (index 2) with first selected channel
		/// 3 gives the active group for SendB at regular 3, while regular 1 gets the inactive SendA
		/// group at regular 3; with no channel selected every parameter gets the layer-keyed
		/// no-selected-channel group.
		/// </summary>
		private FunctionGroupId GetParamFunctionGroupForParamRegular(int paramRegular)
		{
			var noCurrentParam = !ChannelViewNameEx.TryGetChannelViewParamIndexForSelectAssignMode(m_curSelectAssignMode, out var indexForCurrentMode);
			var paramIsCurrent = paramRegular == indexForCurrentMode;
			var noChanSelected = m_curFirstSelectedChannel == 0;

			ChannelViewNameEx.TryGetChannelViewParamNameForEncoderRegular(paramRegular, out var paramName);
			if (noCurrentParam || noChanSelected)
			{
				return new FunctionGroupId("ChannelViewModeNoSelectedChanFunctions." + paramName, AssignerRegularity.LayerToDawCompleteNameAndValue, m_layerRegular);
			}

			if (!paramIsCurrent)
			{
				// Selected-channel groups are keyed by the channel regular, not by the layer
				// regular.
				return new FunctionGroupId("ChannelViewModeInactiveParamFunctions." + paramName, AssignerRegularity.FirstSelectedChannelAndLayer, m_curFirstSelectedChannel);
			}

			return new FunctionGroupId("ChannelViewModeActiveParamFunctions." + paramName, AssignerRegularity.FirstSelectedChannelAndLayer, m_curFirstSelectedChannel);
		}

		private int GetFirstSelectedChannelInLayer()
		{
			return m_selectedChansControl.CurrentlySelectedChannels.FirstOrDefault();
		}

		private void UpdateFineModeAndTempTextAssignment()
		{
			// With a channel selected, the fine-mode sender targets that channel's encoder
			// fine-mode request; with none it is pointed at the no-function id.
			var fineModeFunc = m_curFirstSelectedChannel != 0
				? new FunctionId("UF8 EncoderFineModeRequest", AssignerRegularity.FirstSelectedChannelAndLayer, m_curFirstSelectedChannel)
				: CommonFunctionIds.NoFunctionId;

			var tempTextFunc = m_curFirstSelectedChannel != 0
				? new FunctionId("NameValueHoldTempDisplayText", AssignerRegularity.FirstSelectedChannelAndLayer, m_curFirstSelectedChannel)
				: CommonFunctionIds.NoFunctionId;

			Assigner.TheAssigner.AssignById(m_fineModeStateSender, fineModeFunc);
			Assigner.TheAssigner.AssignById(m_holdNameValueTempTextStateSender, tempTextFunc);

			// Re-sends the touch state after reassignment. If reassignment disconnects a sender,
			// ProcessDisconnection clears its pressed flag, so a VPot that is still touched sends
			// a fresh press to the newly assigned function.
			SendVPotTouchStateToConnectedFunctions();
		}

		private void SendVPotTouchStateToConnectedFunctions()
		{
			// Both senders always get the same touch state.
			m_fineModeStateSender.SetPressState(m_vPotIsTouched);
			m_holdNameValueTempTextStateSender.SetPressState(m_vPotIsTouched);
		}

		/// <summary>
		/// A send-only control that turns the touch tally into switch events; incoming display and
		/// prepare calls are deliberately ignored.
		/// </summary>
		private class VPotTouchStateAssignerControl : AssignerControl
		{
			private bool m_isCurrentlyPressed;

			public VPotTouchStateAssignerControl(ControlId controlId) : base(controlId)
			{
			}

			public override void Display(ValueEventArgs e)
			{
			}

			public override void Prepare(PrepareEventArgs e)
			{
			}

			public void SetPressState(bool isPressed)
			{
				// Only a change of state sends anything, so repeated calls with the same value are
				// no-ops.
				if (isPressed != m_isCurrentlyPressed)
				{
					if (isPressed)
					{
						// A press is sent as PrePress then Press; a release is a single Release.
						Send(SwitchValueEventArgs.PrePress);
						Send(SwitchValueEventArgs.Press);
					}
					else
					{
						Send(SwitchValueEventArgs.Release);
					}

					m_isCurrentlyPressed = isPressed;
				}
			}

			protected override void ProcessDisconnection()
			{
				// Releases a held press on disconnection so the function that loses this control
				// is not left pressed.
				if (m_isCurrentlyPressed)
				{
					Send(SwitchValueEventArgs.Release);
					m_isCurrentlyPressed = false;
				}
			}
		}
	}

	/// <summary>
	/// Class to create layer specific functions for the channel view mode.
	/// </summary>
	public class HuiChannelViewMode
	{
		public HuiChannelViewMode()
		{
			CreateFunctions();
		}

		private void CreateFunctions()
		{
			foreach (int layer in AssignerRegularityHelper.AllRegulars(AssignerRegularity.LayerToDawCompleteNameAndValue))
			{
				new ChannelViewModeFunctions(layer);
				new FirstSelectedChannelGroupAssigner(layer);
				new ChanIsFirstSelectedInLayerFunctions(layer);
			}
		}
	}

	/// <summary>
	/// Class to support activation of parameter mode upon reception of touch for the
	/// associated VPot.
	/// </summary>
	public class VPotTouchParamActivatorFunctions
	{
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("VPotTouchParamActivatorFunctions", SourceLevels.Warning);
		private readonly int m_layerRegular;
		private readonly int m_firstPortInLayer;
		private readonly ReadonlyBoolAssignerFunction m_anyVpotTouchedFunction;
		/// <summary>
		/// Zero means no VPot is currently the single touched one, so the next lone touch always
		/// selects its parameter.
		/// </summary>
		private int m_lastTouchedVPotFunctionRegular = 0;

		// Mapping from VPot Function Regular (Param Regular) to function for encoder touch
		private readonly Dictionary<int, PressSwitchAssignerFunction> m_vPotTouchFunctions = new Dictionary<int, PressSwitchAssignerFunction>();

		// Mapping from VPot Function Regular (Param Regular) to parameter control for switch function.
		private readonly Dictionary<int, AutoEventAssignerControl> m_parameterModeToggleControls = new Dictionary<int, AutoEventAssignerControl>();

		public VPotTouchParamActivatorFunctions(int layer)
		{
			m_layerRegular = layer;
			m_firstPortInLayer = LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayer(m_layerRegular).First();

			CreateVPotTouchFunctions();
			CreateParameterSelectionControls();
			// Created after the other functions and starts at False; the first update always sends
			// because the comparison also fires when nothing has been displayed yet.
			m_anyVpotTouchedFunction = new ReadonlyBoolAssignerFunction("AnyChanViewParamVPotTouched", AssignerRegularity.LayerToDawCompleteNameAndValue, m_layerRegular, 0, BoolValueEventArgs.False);
		}

		private void CreateVPotTouchFunctions()
		{
			// Create Vpot touch functions for all channels in controlled range
			foreach (var chanRegular in RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(m_firstPortInLayer))
			{
				// Channels whose folded regular is 6 or 7 have no encoder name and get no touch
				// function.
				var paramRegular = ChannelViewNameEx.MapDawChannelToParamRegular(chanRegular);
				if (ChannelViewNameEx.TryGetChannelViewParamNameForEncoderRegular(paramRegular, out var paramName))
				{
					var vPotTouchFunction = new PressSwitchAssignerFunction("ChanViewVPotTouch" + paramName, AssignerRegularity.LayerToDawCompleteNameAndValue, m_layerRegular);
					vPotTouchFunction.IsPressedChanged += VPotIsPressedChanged;
					m_vPotTouchFunctions.Add(paramRegular, vPotTouchFunction);
				}
			}
		}

		private void CreateParameterSelectionControls()
		{
			// Add control to switch parameter mode to a particular parameter when a VPot is pressed
			foreach (var paramRegularAndName in ChannelViewNameEx.AllDawParamSelectionFunctionStripRegularsAndNames)
			{
				// Create a control to switch to the parameter
				var paramRegular = paramRegularAndName.Key;
				var funcName = paramRegularAndName.Value;
				// One automatic control per selection regular; it is only ever driven from code,
				// never by a physical control.
				var paramModeToggleControl = new AutoEventAssignerControl("Automatic", AssignerRegularity.LayerToPanning, 0);
				m_parameterModeToggleControls.Add(paramRegular, paramModeToggleControl);

				// Assign the control to the parameter selection function
				var paramModeSwitchFunc = new NetworkFunctionId("PressRelease." + funcName, AssignerRegularity.FirstSelectedChannel, m_firstPortInLayer);
				Assigner.TheAssigner.AssignById(paramModeToggleControl, paramModeSwitchFunc);
			}
		}

		private void VPotIsPressedChanged(object sender, EventArgs e)
		{
			if (sender is PressSwitchAssignerFunction vPotFunction)
			{
				var isPressed = vPotFunction.IsPressedByControl;
				// Recounts all pressed VPots on every change rather than tracking the sender
				// alone, so the result reflects every concurrent touch.
				var allPressedVPots = m_vPotTouchFunctions.Where(kvp => kvp.Value.IsPressedByControl).ToList();
				s_trace.TraceEvent(TraceEventType.Information, 0, $"VPotIsPressedChanged: '{vPotFunction.Name}' IsPressed={isPressed}! num pressed = {allPressedVPots.Count}");

				UpdateAnyVPotTouchedStatus(allPressedVPots.Count);

				// Two or more touches change nothing. Example: touch SendB alone and SendB is
				// selected; add Pan and the count is 2, so nothing happens; release SendB and Pan
				// is the only touch, so Pan is selected; release Pan and the count is 0, which
				// resets the last regular.
				switch (allPressedVPots.Count)
				{
					case 1:
						s_trace.TraceEvent(TraceEventType.Information, 0, "VPotIsPressedChanged: '" + allPressedVPots[0].Value.Name + "' is only pressed function");
						SetNewParameterFromPressedVPotRegular(allPressedVPots[0].Key);
						break;
					case 0:
						// Clearing the last regular lets the next touch of the same VPot select
						// its parameter again.
						m_lastTouchedVPotFunctionRegular = 0;
						break;
				}
			}
		}

		private void UpdateAnyVPotTouchedStatus(int numVPotsTouched)
		{
			var setTrue = numVPotsTouched > 0;
			var lastDisplayed = m_anyVpotTouchedFunction.LastDisplayedValue as BoolValueEventArgs;

			// Sends only when the any-touched state flips, avoiding repeat sends while touches are
			// added or removed.
			if (lastDisplayed == null || lastDisplayed.BoolValue != setTrue)
			{
				s_trace.TraceEvent(TraceEventType.Information, 0, $"UpdateAnyVPotTouchedStatus {setTrue}");
				m_anyVpotTouchedFunction.SendValue(setTrue);
			}
		}

		private void SetNewParameterFromPressedVPotRegular(int vPotRegular)
		{
			// Selecting the same parameter twice in a row without all VPots being released is
			// suppressed.
			if (vPotRegular != m_lastTouchedVPotFunctionRegular)
			{
				m_lastTouchedVPotFunctionRegular = vPotRegular;
				if (m_parameterModeToggleControls.TryGetValue(m_lastTouchedVPotFunctionRegular, out var control))
				{
					s_trace.TraceEvent(TraceEventType.Information, 0, $"SetNewParameterFromPressedVPotRegular: {vPotRegular} is new only pressed function regular! Pressing {control.Name}");
					// A press immediately followed by a release gives the selection function one
					// complete switch action.
					control.Send(SwitchValueEventArgs.Press);
					control.Send(SwitchValueEventArgs.Release);
				}
			}
		}
	}
}
