/*
 * Registers the UF1 surface's helper functions with the assigner: most constructor calls here
 * create a function or adaptor named by a string, a regularity and an index, and later entries
 * reach earlier ones by id. Most entries are forwarding functions. A selector's value, turned into
 * an index by ValueEventArgsToIndex, picks one entry from a target array, so chaining them gives
 * multi-stage choices. Work runs from global and per-DAW items, through shared and tile builders,
 * to a large block for each channel layer. That block also stores mode-name strings that a display
 * event updates after setup.
 */
using System.Collections.Generic;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.ControlRoomCore.AssignerConfig.TileControlAdaptors;
using PRIRORA.ControlRoomCore.AssignerConfig.Functions;
using PRIRORA.ControlRoomCore.AssignerConfig.Uf1;
using PRIRORA.ControlRoomCore.Daw;
using LedColourType = PRIRORA.NetworkTypes.LedColourType;


namespace PRIRORA.ControlRoomCore.AssignerConfig;

public partial class Uf1TileGroups : GroupBuilder
{
	/// <summary>
	/// Objects are built for their side effects and mostly not kept. The exception is each layer's
	/// mode-name string, stored in m_proToolsModeStringFunctions so the DisplayChanged handler can
	/// write to it after setup.
	/// </summary>
	protected override void BuildHelperFunctions()
	{
		// Master fader colours
		new SoftKeyColourAdapter("Uf1MainFaderColourAdapter", AssignerRegularity.P1, 1, 0);
		// Each P9 layer gets its own soft key colour adapter under the same name, told apart only
		// by the layer index.
		foreach (int layer in AssignerRegularityHelper.AllRegulars(AssignerRegularity.P9))
		{
			new SoftKeyColourAdapter("Uf1SoftKeyColourAdapter", AssignerRegularity.P9, layer, 0);
		}

		// The loop variable only numbers the six adapter names; all six share P1 and
		// Uf1TileRegular.
		for (int i = 1; i <= 6; i++)
		{
			new SoftKeyColourAdapter($"Uf1SecondaryTransportColourAdapter{i}", AssignerRegularity.P1, Uf1TileRegular, 0);
		}

		// For each DAW layer, walk its virtual MIDI ports and each port's per-DAW channel
		// regulars, so every channel that the layer's ports control gets its own auto-mode
		// forwarder.
		foreach (int layer in AssignerRegularityHelper.AllRegulars(AssignerRegularity.P5))
		{
			new FunctionId(
				"CubaseActiveOnDaw",
				AssignerRegularity.P5,
				layer,
				0);

			foreach (int midiPort in LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForDaw(layer))
			{
				foreach (int chanLayers in RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(midiPort))
				{
					// On a P8 channel, the port's ShowAutoState picks between the global
					// DawAutoModeNone and that channel's AutoMode. Index 0 gives the none state
					// and index 1 the real mode.
					new FunctionForwardingAssignerFunction<LedValueEventArgs>(
						new FunctionId(
							"Uf1ShowIfEnabled.AutoMode",
							AssignerRegularity.P8,
							chanLayers,
							0),
						new FunctionId(
							"ShowAutoState",
							AssignerRegularity.P7,
							LayerToVirtualMidiPortMapper.GetLayerForVirtualMidiPort(midiPort),
							0),
						FunctionForwardingAssignerFunction.ValueEventArgsToIndex,
						new[]
						{
							new FunctionId("DawAutoModeNone", AssignerRegularity.Global, 0, 0),
							new FunctionId("AutoMode", AssignerRegularity.P8, chanLayers, 0),
						});
				}
			}
		}

		// Global helpers are built with the tile's own regular, the same one the secondary
		// transport adapters use.
		BuildGlobalHelperFunctions(Uf1TileRegular);

		// Shared
		UfSharedDawFunctionBuilder.EnsureConstantHelperFunctionsBuilt();
		// The constant helpers are requested first and then the other shared DAW helpers, before
		// the tile helpers and the enum-to-switch adaptors below.
		UfSharedDawFunctionBuilder.EnsureHelperFunctionsBuilt();

		// Tile stuff
		BuildTileHelperFunctions();
		BuildEnumToSwitchAdaptors();
		// Other

		UfSharedDawFunctionBuilder.EnsureMcuLabelAdaptorsBuilt();

		// Soft keys
		for (int id = 1; id <= 10; id++)
		{
			// Ten fixed page labels, so SoftKeyPage3String holds "3/10" and SoftKeyPage10String
			// holds "10/10".
			new ReadonlyStringAssignerFunction(
				$"SoftKeyPage{id}String",
				AssignerRegularity.Global,
				0,
				0,
				$"{id}/10");
		}

		// These five fixed strings match the ChannelEncoderMode values offered by the HUI and MCU
		// choosers further down: Channel, FaderSelect, Focus, Nudge and SystemVolume.
		new ReadonlyStringAssignerFunction(
			"ChannelEncoderMode.String.Channel",
			AssignerRegularity.Global,
			0,
			0,
			"< >");

		new ReadonlyStringAssignerFunction(
			"ChannelEncoderMode.String.FaderSelect",
			AssignerRegularity.Global,
			0,
			0,
			"FADER SEL");

		new ReadonlyStringAssignerFunction(
			"ChannelEncoderMode.String.Focus",
			AssignerRegularity.Global,
			0,
			0,
			"FOCUS");

		new ReadonlyStringAssignerFunction(
			"ChannelEncoderMode.String.Nudge",
			AssignerRegularity.Global,
			0,
			0,
			"NUDGE");

		new ReadonlyStringAssignerFunction(
			"ChannelEncoderMode.String.SystemVolume",
			AssignerRegularity.Global,
			0,
			0,
			"VOLUME");

		// Short fixed texts for the plugin and fader mode segment display and the channel slot
		// labels.
		new ReadonlyStringAssignerFunction(
			"PluginModeSegmentString",
			AssignerRegularity.Global,
			0,
			0,
			"PLUG");

		new ReadonlyStringAssignerFunction(
			"FaderModeSegmentString",
			AssignerRegularity.Global,
			0,
			0,
			"FADR");

		new ReadonlyStringAssignerFunction(
			"PluginModeChanSlotText",
			AssignerRegularity.Global,
			0,
			0,
			"1");

		new ReadonlyStringAssignerFunction(
			"McuMasterFaderChanSlotText",
			AssignerRegularity.Global,
			0,
			0,
			"M");

		// For each DAW, two forwarders are chained. TcShuttle picks TcScrub or TcShuttle as
		// TcScrubOrTcShuttleActive. That result then picks NavModeEncoder or JogWheel, so the
		// shuttle state decides both outputs.
		foreach (int daw in AssignerRegularityHelper.AllRegulars(AssignerRegularity.P6))
		{
			new FunctionForwardingAssignerFunction<LedValueEventArgs>(
				new FunctionId(
					"TcScrubOrTcShuttleActive",
					AssignerRegularity.P6,
					daw,
					0),
				new FunctionId("TcShuttle", AssignerRegularity.P6, daw, 0),
				AssignerFunctionLocation.CompactGroupDiscrete,
				FunctionForwardingAssignerFunction.ValueEventArgsToIndex,
				AssignerFunctionLocation.CompactGroupDiscrete,
				new[]
				{
					new FunctionId("TcScrub", AssignerRegularity.P6, daw, 0),
					new FunctionId("TcShuttle", AssignerRegularity.P6, daw, 0),
				});

			// Its selector is the forwarder built just above, so this one depends on that id
			// existing.
			new FunctionForwardingAssignerFunction<LedValueEventArgs>(
				new FunctionId(
					"NavModeEncoderOrJogWheel",
					AssignerRegularity.P6,
					daw,
					0),
				new FunctionId("TcScrubOrTcShuttleActive", AssignerRegularity.P6, daw, 0),
				AssignerFunctionLocation.CompactGroupDiscrete,
				FunctionForwardingAssignerFunction.ValueEventArgsToIndex,
				AssignerFunctionLocation.CompactGroupDiscrete,
				new[]
				{
					new FunctionId("NavModeEncoder", AssignerRegularity.P6, daw, 0),
					new FunctionId("JogWheel", AssignerRegularity.P6, daw, 0),
				});
		}

		// now "loop over" the Daw Layers
		foreach (int nLayer in AssignerRegularityHelper.AllRegulars(AssignerRegularity.P5))
		{
			// The lowest channel regular for this DAW layer, found from the channel base of its
			// first virtual MIDI port.
			int dawFirstPortForLayer =
				LayerToVirtualMidiPortMapper.GetDawsFirstChanPerPort(
					LayerToVirtualMidiPortMapper.GetFirstVirtualMidiPortForDaw(nLayer));

			// The range covers 2 × Max(P9) consecutive channel regulars from the first one. If
			// Max(P9) were 4 and the first channel 1, the loop would run over channels 1 to 8.
			for (int layer = dawFirstPortForLayer;
			     layer <= dawFirstPortForLayer +
			     ((AssignerRegularityHelper.Max(AssignerRegularity.P9) * 2) - 1);
			     layer++)
			{

				// The layer-wide DefaultVSelect switch picks, for each channel, between plain VSel
				// and VSelSetDefault.
				new FunctionForwardingAssignerFunction<LedValueEventArgs>(
					new FunctionId(
						"VSelOrVSelSetDefault",
						AssignerRegularity.P8,
						layer,
						0),
					new FunctionId("DefaultVSelect", AssignerRegularity.P5, nLayer, 0),
					AssignerFunctionLocation.CompactGroupDiscrete,
					FunctionForwardingAssignerFunction.ValueEventArgsToIndex,
					AssignerFunctionLocation.CompactGroupDiscrete,
					new[]
					{
						new FunctionId(
							"VSel",
							AssignerRegularity.P8,
							layer,
							0),
						new FunctionId(
							"VSelSetDefault",
							AssignerRegularity.P8,
							layer,
							0),
					});

				// SendActive picks the low-zone display mode: bar text at index 0 or the V-Pot bar
				// at index 1.
				new FunctionForwardingAssignerFunction<LedValueEventArgs>(
					new FunctionId("Uf1HuiSendLowZoneMode", AssignerRegularity.P8, layer, 0),
					new FunctionId("SendActive", AssignerRegularity.P8, layer, 0),
					AssignerFunctionLocation.CompactGroupDiscrete,
					FunctionForwardingAssignerFunction.ValueEventArgsToIndex,
					AssignerFunctionLocation.CompactGroupDiscrete,
					new[]
						{ new FunctionId("LCDLowZoneModeBarText"), new FunctionId("LCDLowZoneModeVPotBar") });

				// This builds on the function above. When HuiTrackActive gives index 0 the low
				// zone is off; index 1 defers to the send-driven mode.
				new FunctionForwardingAssignerFunction<LedValueEventArgs>(
					new FunctionId("Uf1HuiLcdLowZoneSendVPotModeOrOff", AssignerRegularity.P8, layer, 0),
					new FunctionId("HuiTrackActive", AssignerRegularity.P8, layer, 0),
					AssignerFunctionLocation.CompactGroupDiscrete,
					FunctionForwardingAssignerFunction.ValueEventArgsToIndex,
					AssignerFunctionLocation.CompactGroupDiscrete,
					new[]
						{ new FunctionId("LCDLowZoneModeOff"), new FunctionId("Uf1HuiSendLowZoneMode", AssignerRegularity.P8, layer, 0) });
			}
		}

		// This block runs once for each channel layer and builds that layer's mode strings, colour
		// chains, mode switches, encoder choosers, plugin display lines and master strip
		// forwarders.
		foreach (int chanLayer in AssignerRegularityHelper.AllRegulars(AssignerRegularity.P7))
		{
			// Turns the 1-based layer into a 0-based array slot. Layer 1 writes to slot 0.
			int index = chanLayer - 1;
			// The first port of this layer feeds the P6 functions below. The same value is fetched
			// again as firstPort further down.
			int layer = GetFirstPortForLayer(chanLayer);
			int dawFirstPortForLayer =
				LayerToVirtualMidiPortMapper.GetDawsFirstChanPerPort(layer);

			// The mode name starts empty and changes only when the display control below raises
			// DisplayChanged.
			m_proToolsModeStringFunctions[index] = new ReadonlyStringAssignerFunction(
				"Uf1ChanModeName",
				AssignerRegularity.P7,
				chanLayer,
				0,
				string.Empty);

			// The control is created by id, then assigned below to this layer's SelectAssignMode
			// function, and its DisplayChanged event updates the stored string.
			var displayIfValidEventAssignerControl
				= new DisplayIfValidEventAssignerControl(
					new ControlId(
						"Uf1ChanModeNameControl",
						AssignerRegularity.P7,
						chanLayer,
						0));

			// index is declared inside the loop body, so each lambda captures its own copy and
			// writes only to its own layer's slot.
			displayIfValidEventAssignerControl.DisplayChanged +=
				(_, eventValue) => m_proToolsModeStringFunctions[index].SetAndGetChangedState(eventValue);

			Assigner.TheAssigner.AssignById(displayIfValidEventAssignerControl.Id,
				new FunctionId("SelectAssignMode",
					AssignerRegularity.P6, layer, 0));

			// Make background colour adapter
			new FunctionForwardingAssignerFunction<LedValueEventArgs>(
				new FunctionId(
					"MuteOrPrePostColour",
					AssignerRegularity.P7,
					chanLayer,
					0),
				new FunctionId("CsMute", AssignerRegularity.P6, layer, 0),
				FunctionForwardingAssignerFunction.ValueEventArgsToIndex,
				new[]
				{
					new FunctionId("LowBarPrePost"),
					new FunctionId("LowBarMute"),
				});

			// Make background colour adapter
			new FunctionForwardingAssignerFunction<LedValueEventArgs>(
				new FunctionId(
					"PanPrePostOrMuteColour",
					AssignerRegularity.P7,
					chanLayer,
					0),
				new FunctionId("Pan", AssignerRegularity.P6, layer, 0),
				FunctionForwardingAssignerFunction.ValueEventArgsToIndex,
				new[]
				{
					new FunctionId("MuteOrPrePostColour", AssignerRegularity.P7, chanLayer, 0),
					new FunctionId("LowBarNormal")
				});

			// This uses the same 2 × Max(P9) channel span as the DAW-layer loop, but starts from
			// the first channel of this channel layer's first port.
			for (int midiGroupChannel = dawFirstPortForLayer;
			     midiGroupChannel <= dawFirstPortForLayer + ((AssignerRegularityHelper.Max(AssignerRegularity.P9) * 2) - 1);
			     midiGroupChannel++)
			{
				new FunctionForwardingAssignerFunction<LedValueEventArgs>(
					new FunctionId(
						"VSelColour",
						AssignerRegularity.P8,
						midiGroupChannel,
						0),
					new FunctionId("VSel", AssignerRegularity.P8, midiGroupChannel, 0),
					FunctionForwardingAssignerFunction.ValueEventArgsToIndex,
					new[]
					{
						new FunctionId("LowBarNormal"),
						new FunctionId("PanPrePostOrMuteColour", AssignerRegularity.P7, chanLayer, 0),
					});
			}

			// These three are per-layer switches: a shift mode, a toggle to show the MCU master
			// fader, and a 5-8 switch that starts false.
			new TransportShiftSwitchAssignerFunction(
				new FunctionId(
					"Uf1ShiftMode",
					AssignerRegularity.P7,
					chanLayer,
					0));

			new ToggleSwitchFunction("McuShowMasterFader", AssignerRegularity.P7, chanLayer, 0);

			new SwitchBoolGenericFunction(
				functionId: new FunctionId("FiveToEightSwitch", AssignerRegularity.P7, chanLayer,
					0),
				legends: new[] { "5-8", "5-8 Switch", "Five To Eight Switch" },
				initValue: BoolValueEventArgs.False);


			int firstPort = GetFirstPortForLayer(chanLayer);

			// Layer Selector handler
			var rawLayerSelect = new NetworkFunctionId("Uf1SelectLayer" + chanLayer, AssignerRegularity.Global, 0, 0,
				AssignerFunctionLocation.CompactGroupDiscrete);
			var rawLayerSelectLight = new SwitchToLed(rawLayerSelect, "LED.Uf1SelectLayer" + chanLayer);

			// Combines the raw button and its LED into Uf1SelectLayerNIfValid. The selector comes
			// from m_layerOptionIsNoneFunctionIds, looked up by chanLayer itself rather than by
			// index.
			var layerSelectIfValid = new TwoToOneSwitch(
				rawLayerSelect,
				new NetworkFunctionId(rawLayerSelectLight.LedFunctionId),
				new FunctionId("Uf1SelectLayer" + chanLayer + "IfValid"),
				m_layerOptionIsNoneFunctionIds[chanLayer]);

			// Gives the IfValid switch an info legend built from this layer's
			// LayeringTargetSelection.Info.
			new LegendReplaceFunction("Uf1SelectLayer" + chanLayer + "IfValid.Info",
				layerSelectIfValid.CombinedSwitchFunction.Id, null, new FunctionId("LayeringTargetSelection.Info",
					AssignerRegularity.P7, chanLayer));

			// Layer HUI VPot Mode
			var layerSelectVPotMode = new FunctionId(
				"HuiLayerAssignmentMode",
				AssignerRegularity.P7, chanLayer);

			// The enum holder is created first. Each EnumToSwitch below names it by
			// layerSelectVPotMode and exposes one mode as a switch with its own base colour.
			new Functions.HuiLayerVPotAssignModeFunction(layerSelectVPotMode);

			new EnumToSwitch<Functions.HuiLayerVPotAssignMode>(
				layerSelectVPotMode,
				"HuiNormalMode",
				new[] { "DAW", "GENERAL DAW" },
				Functions.HuiLayerVPotAssignMode.Normal,
				switchFunctionBaseColour: LedColourType.BrightBlue);

			new EnumToSwitch<Functions.HuiLayerVPotAssignMode>(
				layerSelectVPotMode,
				"HuiFadersOnVPotsMode",
				new[] { "VPOT", "DAW FADERS" },
				Functions.HuiLayerVPotAssignMode.FadersOnVPots,
				switchFunctionBaseColour: LedColourType.BrightGreen);

			new EnumToSwitch<Functions.HuiLayerVPotAssignMode>(
				layerSelectVPotMode,
				"HuiPluginMode",
				new[] { "PLUG", "PLUG-IN CONTROL" },
				Functions.HuiLayerVPotAssignMode.HuiPlugin,
				switchFunctionBaseColour: LedColourType.BrightPurple);

			new EnumToSwitch<Functions.HuiLayerVPotAssignMode>(
				layerSelectVPotMode,
				"HuiMeterPluginMode",
				new[] { "MePl", "METER PLUGIN" },
				Functions.HuiLayerVPotAssignMode.MeterPlugin,
				switchFunctionBaseColour: LedColourType.BrightRed);

			// This entry cycles through the modes. The list argument is null, and the dictionary
			// gives one LED colour per mode, matching the single-mode switches above: blue, green,
			// purple, red.
			new EnumToSwitch<Functions.HuiLayerVPotAssignMode>(
				layerSelectVPotMode,
				"HuiCycleModes",
				new[] { "MODE", "HUI LAYER MODE" },
				(List<Functions.HuiLayerVPotAssignMode>)null,
				new Dictionary<Functions.HuiLayerVPotAssignMode, LedValueEventArgs>
				{
					{ Functions.HuiLayerVPotAssignMode.Normal, LedValueEventArgs.Create(LedStatus.OnDefault, LedColourType.BrightBlue) },
					{ Functions.HuiLayerVPotAssignMode.FadersOnVPots, LedValueEventArgs.Create(LedStatus.OnDefault, LedColourType.BrightGreen) },
					{ Functions.HuiLayerVPotAssignMode.HuiPlugin, LedValueEventArgs.Create(LedStatus.OnDefault, LedColourType.BrightPurple) },
					{ Functions.HuiLayerVPotAssignMode.MeterPlugin, LedValueEventArgs.Create(LedStatus.OnDefault, LedColourType.BrightRed) }
				},
				null,
				null,
				null,
				true,
				false);

			// Layer MCU VPot Mode
			var layerSelectMcuVPotMode = new FunctionId(
				"McuLayerAssignmentMode",
				AssignerRegularity.P7, chanLayer);

			// The MCU set has no plugin mode, so it has three single-mode switches and a
			// three-entry colour map in its cycle switch.
			new Functions.McuLayerVPotAssignModeFunction(layerSelectMcuVPotMode);

			new EnumToSwitch<Functions.McuLayerVPotAssignMode>(
				layerSelectMcuVPotMode,
				"McuNormalMode",
				new[] { "DAW", "GENERAL DAW" },
				Functions.McuLayerVPotAssignMode.Normal,
				switchFunctionBaseColour: LedColourType.BrightBlue);

			new EnumToSwitch<Functions.McuLayerVPotAssignMode>(
				layerSelectMcuVPotMode,
				"McuFadersOnVPotsMode",
				new[] { "VPOT", "DAW FADERS" },
				Functions.McuLayerVPotAssignMode.FadersOnVPots,
				switchFunctionBaseColour: LedColourType.BrightGreen);

			new EnumToSwitch<Functions.McuLayerVPotAssignMode>(
				layerSelectMcuVPotMode,
				"McuMeterPluginMode",
				new[] { "MePl", "METER PLUGIN" },
				Functions.McuLayerVPotAssignMode.MeterPlugin,
				switchFunctionBaseColour: LedColourType.BrightRed);

			new EnumToSwitch<Functions.McuLayerVPotAssignMode>(
				layerSelectMcuVPotMode,
				"McuCycleModes",
				new[] { "MODE", "MCU LAYER MODE" },
				(List<Functions.McuLayerVPotAssignMode>)null,
				new Dictionary<Functions.McuLayerVPotAssignMode, LedValueEventArgs>
				{
					{ Functions.McuLayerVPotAssignMode.Normal,        LedValueEventArgs.Create(LedStatus.OnDefault, LedColourType.BrightBlue) },
					{ Functions.McuLayerVPotAssignMode.FadersOnVPots, LedValueEventArgs.Create(LedStatus.OnDefault, LedColourType.BrightGreen) },
					{ Functions.McuLayerVPotAssignMode.MeterPlugin,   LedValueEventArgs.Create(LedStatus.OnDefault, LedColourType.BrightRed) }
				},
				null,
				null,
				null,
				true,
				false);

			// Meter plugin mode counts only when the layer option matches the protocol. Each AND
			// pairs LayerOptionIs* with that protocol's meter plugin switch, and the OR below
			// joins the two.
			new AndSwitchFunction(
				"McuAndMcuMeterPluginModeActive", AssignerRegularity.P7, chanLayer, 0,
				new[] { "HMPM", "Layer MCU Meter Plugin Mode" },
				new List<FunctionId>()
				{
					new("LayerOptionIsMcu", AssignerRegularity.P7, chanLayer, 0),
					new("McuMeterPluginMode", AssignerRegularity.P7, chanLayer, 0)
				});

			new AndSwitchFunction(
				"HuiAndHuiMeterPluginModeActive", AssignerRegularity.P7, chanLayer, 0,
				new[] { "MMPM", "Layer HUI Meter Plugin Mode" },
				new List<FunctionId>()
				{
					new("LayerOptionIsHui", AssignerRegularity.P7, chanLayer, 0),
					new("HuiMeterPluginMode", AssignerRegularity.P7, chanLayer, 0)
				});
			
			// InputToFirstFunction sends input on the OR switch to the first listed function, the
			// MCU AND.
			new OrSwitchFunction(
				"MeterPluginModeActiveOnDawLayer", AssignerRegularity.P7, chanLayer, 0,
				new[] { "LMPM", "DAW Layer Meter Plugin Mode" },
				new[] { new FunctionId("McuAndMcuMeterPluginModeActive", AssignerRegularity.P7, chanLayer, 0),
						new FunctionId("HuiAndHuiMeterPluginModeActive", AssignerRegularity.P7, chanLayer, 0)},
				inputBehaviour: OrSwitchFunction.SwitchInputBehaviour.InputToFirstFunction);

			// The LED is at default brightness while pressed and dim when released.
			new LightWhilstPressedSwitchAssignerFunction(
				"ShowVPotModeConfigPage", AssignerRegularity.P7, chanLayer, 0, new[] { "VPOT", "V-Pot Mode Config" },
				pressedLedStatus: LedStatus.OnDefault, releasedLedStatus: LedStatus.OnDim);


			var previewButtonFuncId =
				new FunctionId("PluginBypass", AssignerRegularity.P6, firstPort);

			var previewButtonCompareOptionFuncId =
				new FunctionId("PluginCompare", AssignerRegularity.P6, firstPort);

			// A per-layer toggle picks whether the preview button drives PluginBypass or
			// PluginCompare on the layer's first port.
			var toggleSwitchFunction
				= new ToggleSwitchFunction("HuiPluginModeShowCompare", AssignerRegularity.P7, chanLayer, 0);

			new TwoToOneSwitch(previewButtonFuncId, previewButtonCompareOptionFuncId,
				new FunctionId("HuiPluginBypassOrCompare",
					AssignerRegularity.P7, chanLayer, 0),
				toggleSwitchFunction.Id);

			// A second stage uses PluginInsertParam to choose between NoFunctionId and the
			// bypass-or-compare result. In parameter mode the button can therefore map to no
			// function.
			new TwoToOneSwitch(
				new FunctionId(NoFunctionId),
				new FunctionId(
					"HuiPluginBypassOrCompare",
					AssignerRegularity.P7, chanLayer,
					0),
				new FunctionId(
					"HuiPluginBypassOrCompareInParamMode",
					AssignerRegularity.P7, chanLayer,
					0),
				new FunctionId(
					"PluginInsertParam", AssignerRegularity.P6, firstPort,
					0));

			// HUI offers Channel, Focus, Nudge and SystemVolume, starting on Channel. MCU below
			// swaps Nudge for FaderSelect and starts on FaderSelect.
			new ChannelEncoderModeChooser(
				"HuiChannelEncoderMode",
				AssignerRegularity.P7, chanLayer,
				new List<ChannelEncoderMode>
				{
					ChannelEncoderMode.Channel,
					ChannelEncoderMode.Focus,
					ChannelEncoderMode.Nudge,
					ChannelEncoderMode.SystemVolume
				},
				ChannelEncoderMode.Channel);

			new ChannelEncoderModeChooser(
				"McuChannelEncoderMode",
				AssignerRegularity.P7, chanLayer,
				new List<ChannelEncoderMode>
				{
					ChannelEncoderMode.FaderSelect,
					ChannelEncoderMode.Channel,
					ChannelEncoderMode.Focus,
					ChannelEncoderMode.SystemVolume
				},
				ChannelEncoderMode.FaderSelect);

			// Each switch reads the chooser's CurListPos and stands for one mode. There are four
			// for MCU and four for HUI, matching each chooser's list.
			new EnumToSwitch<ChannelEncoderMode>(
				"McuChannelEncoderMode.CurListPos", AssignerRegularity.P7, chanLayer, 0,
				new FunctionId(
					"McuChannelEncoderMode.EnumSwitch.Channel",
					AssignerRegularity.P7, chanLayer,
					0),
				new[] { "ETSC", "EnumSwitch.Channel" },
				ChannelEncoderMode.Channel);

			new EnumToSwitch<ChannelEncoderMode>(
				"McuChannelEncoderMode.CurListPos", AssignerRegularity.P7, chanLayer, 0,
				new FunctionId(
					"McuChannelEncoderMode.EnumSwitch.FaderSelect",
					AssignerRegularity.P7, chanLayer,
					0),
				new[] { "ETSN", "EnumSwitch.FaderSelect" },
				ChannelEncoderMode.FaderSelect);

			new EnumToSwitch<ChannelEncoderMode>(
				"McuChannelEncoderMode.CurListPos", AssignerRegularity.P7, chanLayer, 0,
				new FunctionId(
					"McuChannelEncoderMode.EnumSwitch.Focus",
					AssignerRegularity.P7, chanLayer,
					0),
				new[] { "ETSF", "EnumSwitch.Focus" },
				ChannelEncoderMode.Focus);

			new EnumToSwitch<ChannelEncoderMode>(
				"McuChannelEncoderMode.CurListPos", AssignerRegularity.P7, chanLayer, 0,
				new FunctionId(
					"McuChannelEncoderMode.EnumSwitch.SystemVolume",
					AssignerRegularity.P7, chanLayer,
					0),
				new[] { "ETSS", "EnumSwitch.SystemVolume" },
				ChannelEncoderMode.SystemVolume);

			new EnumToSwitch<ChannelEncoderMode>(
				"HuiChannelEncoderMode.CurListPos", AssignerRegularity.P7, chanLayer, 0,
				new FunctionId(
					"HuiChannelEncoderMode.EnumSwitch.Channel",
					AssignerRegularity.P7, chanLayer,
					0),
				new[] { "ETSC", "EnumSwitch.Channel" },
				ChannelEncoderMode.Channel);

			new EnumToSwitch<ChannelEncoderMode>(
				"HuiChannelEncoderMode.CurListPos", AssignerRegularity.P7, chanLayer, 0,
				new FunctionId(
					"HuiChannelEncoderMode.EnumSwitch.Focus",
					AssignerRegularity.P7, chanLayer,
					0),
				new[] { "ETSF", "EnumSwitch.Focus" },
				ChannelEncoderMode.Focus);

			new EnumToSwitch<ChannelEncoderMode>(
				"HuiChannelEncoderMode.CurListPos", AssignerRegularity.P7, chanLayer, 0,
				new FunctionId(
					"HuiChannelEncoderMode.EnumSwitch.Nudge",
					AssignerRegularity.P7, chanLayer,
					0),
				new[] { "ESNU", "EnumSwitch.Nudge" },
				ChannelEncoderMode.Nudge);

			new EnumToSwitch<ChannelEncoderMode>(
				"HuiChannelEncoderMode.CurListPos", AssignerRegularity.P7, chanLayer, 0,
				new FunctionId(
					"HuiChannelEncoderMode.EnumSwitch.SystemVolume",
					AssignerRegularity.P7, chanLayer,
					0),
				new[] { "ETSS", "EnumSwitch.SystemVolume" },
				ChannelEncoderMode.SystemVolume);


			for (int ioLine = 1; ioLine <= 4; ioLine++)
			{
				var alternateFuncId = ioLine == 1
					? new FunctionId("LCDLowZoneModeSingleCentredText")
					: new FunctionId("LCDLowZoneModeOff");

				// These functions are keyed by the layer's first port under P6. The special
				// message text itself comes from P7 under chanLayer.
				new FunctionForwardingAssignerFunction<LedValueEventArgs>(
					new FunctionId(
						$"Uf1HuiPluginModeLcdLowZoneMode{ioLine}",
						AssignerRegularity.P6, layer),
					new FunctionId("HuiPluginIsShowingSpecialMessages", AssignerRegularity.P6, layer, 0),
					AssignerFunctionLocation.CompactGroupDiscrete,
					FunctionForwardingAssignerFunction.ValueEventArgsToIndex,
					AssignerFunctionLocation.CompactGroupDiscrete,
					new[] { new FunctionId("LCDLowZoneModeVPotBar"), alternateFuncId });

				new FunctionForwardingAssignerFunction<LedValueEventArgs>(
					new FunctionId($"Uf1HuiPluginLowZoneText{ioLine}", AssignerRegularity.P6, layer),
					new FunctionId("HuiPluginIsShowingSpecialMessages", AssignerRegularity.P6, layer, 0),
					AssignerFunctionLocation.CompactGroupDiscrete,
					FunctionForwardingAssignerFunction.ValueEventArgsToIndex,
					AssignerFunctionLocation.CompactGroupDiscrete,
					new[]
					{
						new FunctionId($"HuiPluginEditorVPotText{ioLine}", AssignerRegularity.P6, layer),
						new FunctionId($"Uf1HuiPluginEditorSpecialMessage{ioLine}", AssignerRegularity.P7, chanLayer)
					});
			}

			// The low-zone colour follows whether the currently scrolled insert is active: the
			// default colour at index 0, the sub-mode colour at index 1.
			new FunctionForwardingAssignerFunction<LedValueEventArgs>(
				new FunctionId("Uf1HuiPluginModeLowZoneColour", AssignerRegularity.P6, firstPort),
				new FunctionId("Uf1HuiPluginEditor.CurScrolledInsertIsActive", AssignerRegularity.PluginVPotAutomationControl, chanLayer, 0),
				AssignerFunctionLocation.CompactGroupDiscrete,
				FunctionForwardingAssignerFunction.ValueEventArgsToIndex,
				AssignerFunctionLocation.CompactGroupDiscrete,
				new[] { new FunctionId("LowZoneDefaultColour"), new FunctionId("LowZoneSubModeColour") });

			// LayerOptionSelection drives three master-strip forwarders. Their target arrays come
			// from helper methods, so each enum position must have a matching entry there.
			new FunctionForwardingAssignerFunction<EnumValueEventArgs<LayerOption>>(
				new FunctionId("Uf1MasterStripFollowsDawSelections", AssignerRegularity.P7, chanLayer),
				new FunctionId("LayerOptionSelection", AssignerRegularity.P7, chanLayer),
				FunctionForwardingAssignerFunction.ValueEventArgsToIndex,
				GetUf1MasterStripFollowsDawSelectionsFuncs(chanLayer));

			new FunctionForwardingAssignerFunction<EnumValueEventArgs<LayerOption>>(
				new FunctionId("Uf1MasterStripAutoSelect", AssignerRegularity.P7, chanLayer),
				new FunctionId("LayerOptionSelection", AssignerRegularity.P7, chanLayer),
				FunctionForwardingAssignerFunction.ValueEventArgsToIndex,
				GetUf1LayerOptFuncIdsForFuncName("Uf1MasterStripAutoSelect", chanLayer));

			new FunctionForwardingAssignerFunction<EnumValueEventArgs<LayerOption>>(
				new FunctionId("Uf1MasterStripChanRange", AssignerRegularity.P7, chanLayer),
				new FunctionId("LayerOptionSelection", AssignerRegularity.P7, chanLayer),
				FunctionForwardingAssignerFunction.ValueEventArgsToIndex,
				GetUf1LayerOptFuncIdsForFuncName("Uf1MasterStripChanRange", chanLayer));
		}

		// For each layer, LayeringTargetSelection opens the UF1 GUI at index 0 or the PluginMixer
		// GUI at index 1.
		foreach (int layer in AssignerRegularityHelper.AllRegulars(AssignerRegularity.P7))
		{
			// Opens the correct GUI page for the layer's target
			new FunctionForwardingAssignerFunction<EnumValueEventArgs<LayeringTarget>>(
				"Uf1OpenGuiOnCorrectPageForLayer" + layer,
				AssignerRegularity.Global,
				0,
				0,
				new FunctionId("LayeringTargetSelection", AssignerRegularity.P7, layer),
				FunctionForwardingAssignerFunction.ValueEventArgsToIndex,
				new[]
				{
					new FunctionId("Open UF1 GUI", AssignerRegularity.P3, 0, 0),
					new FunctionId("Open PluginMixer GUI", AssignerRegularity.P3, 0, 0),
				});
		}

		// This second stage chooses between layer 2 and layer 3 by the layer 2 select LED: lit
		// opens layer 2, unlit layer 3. It assumes the P7 range gives layers 1 to 3; a fourth
		// layer would not be reachable through this pair.
		new FunctionForwardingAssignerFunction<LedValueEventArgs>(
			new FunctionId("Uf1LayerSelectedIs2Or3"),
			new FunctionId("LED.Uf1SelectLayer2", AssignerRegularity.Global),
			FunctionForwardingAssignerFunction.ValueEventArgsToIndex,
			new[]
			{
				new FunctionId("Uf1OpenGuiOnCorrectPageForLayer3", AssignerRegularity.Global),
				new FunctionId("Uf1OpenGuiOnCorrectPageForLayer2", AssignerRegularity.Global),
			});

		// Final stage: a lit layer 1 select LED opens layer 1's page, and an unlit one hands over
		// to the layer 2-or-3 stage.
		new FunctionForwardingAssignerFunction<LedValueEventArgs>(
			new FunctionId("Uf1OpenGuiOnCorrectPageForLayer"),
			new FunctionId("LED.Uf1SelectLayer1", AssignerRegularity.Global),
			FunctionForwardingAssignerFunction.ValueEventArgsToIndex,
			new[]
			{
				new FunctionId("Uf1LayerSelectedIs2Or3"),
				new FunctionId("Uf1OpenGuiOnCorrectPageForLayer1", AssignerRegularity.Global),
			});
	}
}
