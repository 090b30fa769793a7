/*
 * Describes the AAX_Native channel-strip plugin as two parallel groups: a control group whose
 * entries are full data paths under one mixer slot, and a function group whose entries are bare
 * function names under one plugin number. Both builders add 55 entries in the same order, so entry
 * N of one lines up with entry N of the other. Most names match, while the host track and meter
 * entries are named differently on each side. The Regularity used in the paths, the function group
 * and the swap point is the inherited property, and the constructor hands AAX_Native to the base.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;


namespace PRIRORA.ControlRoomCore.AssignerConfig.PluginMixerGui.GroupBuilders {
	public class NativeChannelStripPluginGroupBuilder : ChannelStripPluginGroupBuilder {
		/// <summary>
		/// Uses the same AAX_Native value as the key under which ChannelStripPluginGroupBuilders
		/// registers this builder.
		/// </summary>
		public NativeChannelStripPluginGroupBuilder() : base(AssignerRegularity.AAX_Native) { }


		/// <summary>
		/// Builds a new group on each call; slotRegular sets both the group's slot number and the
		/// slot segment of every control path, and the sub-slot is fixed at 0.
		/// </summary>
		public override ControlGroup BuildControlGroup(int slotRegular) {
			// The group is tagged G4_Storage rather than the plugin's Regularity and placed at
			// AssignedGlobal, so the plugin regularity appears only inside each path.
			var controlGroup = new ControlGroup(
				groupName: "NativeChannelStripPluginControlGroup",
				groupRegularity: AssignerRegularity.G4_Storage,
				groupSlotRegular: slotRegular,
				groupSlotSubRegular: 0,
				controlLocation: AssignerControlLocation.AssignedGlobal);

			// Example: slotRegular 3 with Regularity AAX_Native gives
			// "DataRoot.PluginMixer.ChannelStripSlot.3.AAX_Native.", so the first control becomes
			// "DataRoot.PluginMixer.ChannelStripSlot.3.AAX_Native.IsSelected"; the trailing dot
			// lets each name be appended directly.
			string prefix = $"DataRoot.PluginMixer.ChannelStripSlot.{slotRegular}.{Regularity}.";

			controlGroup.AddControl(prefix + "IsSelected");
			controlGroup.AddControl(prefix + "Bypass");
			controlGroup.AddControl(prefix + "UseExternalKey");
			controlGroup.AddControl(prefix + "Routing");
			// The name itself holds a dot, so this path has one more segment than its neighbours,
			// ending in "AAX_Native.Next.ScrollRouting".
			controlGroup.AddControl(prefix + "Next.ScrollRouting");
			controlGroup.AddControl(prefix + "InputTrim");
			controlGroup.AddControl(prefix + "PhaseInvert");
			controlGroup.AddControl(prefix + "LowPassFreq");
			controlGroup.AddControl(prefix + "HighPassFreq");

			controlGroup.AddControl(prefix + "EqIn");
			controlGroup.AddControl(prefix + "EqE");

			controlGroup.AddControl(prefix + "LowEqBell");
			controlGroup.AddControl(prefix + "LowEqFreq");
			controlGroup.AddControl(prefix + "LowEqGain");

			controlGroup.AddControl(prefix + "LowMidEqFreq");
			controlGroup.AddControl(prefix + "LowMidEqGain");
			controlGroup.AddControl(prefix + "LowMidEqQ");

			controlGroup.AddControl(prefix + "HighMidEqFreq");
			controlGroup.AddControl(prefix + "HighMidEqGain");
			controlGroup.AddControl(prefix + "HighMidEqQ");

			controlGroup.AddControl(prefix + "HighEqBell");
			controlGroup.AddControl(prefix + "HighEqFreq");
			controlGroup.AddControl(prefix + "HighEqGain");

			controlGroup.AddControl(prefix + "DynamicsIn");
			controlGroup.AddControl(prefix + "CompPeak");
			controlGroup.AddControl(prefix + "CompFastAttack");
			controlGroup.AddControl(prefix + "CompRatio");
			controlGroup.AddControl(prefix + "CompThreshold");
			controlGroup.AddControl(prefix + "CompRelease");

			controlGroup.AddControl(prefix + "GateExpander");
			controlGroup.AddControl(prefix + "GateFastAttack");
			controlGroup.AddControl(prefix + "GateHold");
			controlGroup.AddControl(prefix + "GateThreshold");
			controlGroup.AddControl(prefix + "GateRange");
			controlGroup.AddControl(prefix + "GateRelease");

			controlGroup.AddControl(prefix + "FiltersToInput");
			controlGroup.AddControl(prefix + "DynamicsPreEq");
			controlGroup.AddControl(prefix + "FiltersToSidechain");
			controlGroup.AddControl(prefix + "EqToSidechain");
			controlGroup.AddControl(prefix + "SidechainListen");

			controlGroup.AddControl(prefix + "OutputTrim");

			controlGroup.AddControl(prefix + "Cut");
			controlGroup.AddControl(prefix + "ExternalCut");
			controlGroup.AddControl(prefix + "Solo");
			controlGroup.AddControl(prefix + "SoloSafe");
			controlGroup.AddControl(prefix + "SoloClear");

			// These two sit at the same positions as DisplayedSlotIndex and DisplayTrackName in
			// BuildFunctionGroup, the only non-meter entries whose names differ between the two
			// groups.
			controlGroup.AddControl(prefix + "HostTrackIndex");
			controlGroup.AddControl(prefix + "HostTrackName");

			// Each meter entry lines up with a function of the same stem without the
			// "Configuration" suffix, for example InputMeterConfiguration with InputMeter;
			// MeterDataSlot keeps the same name on both sides.
			controlGroup.AddControl(prefix + "MeterDataSlot");
			controlGroup.AddControl(prefix + "InputMeterConfiguration");
			controlGroup.AddControl(prefix + "InputRmsMeterConfiguration");
			controlGroup.AddControl(prefix + "OutputMeterConfiguration");
			controlGroup.AddControl(prefix + "OutputRmsMeterConfiguration");
			controlGroup.AddControl(prefix + "CompGainMeterConfiguration");
			controlGroup.AddControl(prefix + "GateGainMeterConfiguration");

			return controlGroup;
		}


		/// <summary>
		/// Unlike the control group, this group takes the plugin's own Regularity and a plugin
		/// number rather than a mixer slot, and function names carry no path prefix; the sub-slot
		/// is again 0.
		/// </summary>
		public override FunctionGroup BuildFunctionGroup(int pluginRegular) {
			var functionGroup = new FunctionGroup(
				groupName: "NativeChannelStripPluginFunctionGroup",
				groupRegularity: Regularity,
				groupSlotRegular: pluginRegular,
				groupSlotSubRegular: 0);

			// Entries follow the same order and count as the control list, so an insertion or
			// removal on only one side would shift every later position match between the two
			// groups.
			functionGroup.AddFunction(functionName: "IsSelected");
			functionGroup.AddFunction(functionName: "Bypass");
			functionGroup.AddFunction(functionName: "UseExternalKey");
			functionGroup.AddFunction(functionName: "Routing");
			functionGroup.AddFunction(functionName: "Next.ScrollRouting");
			functionGroup.AddFunction(functionName: "InputTrim");
			functionGroup.AddFunction(functionName: "PhaseInvert");
			functionGroup.AddFunction(functionName: "LowPassFreq");
			functionGroup.AddFunction(functionName: "HighPassFreq");

			functionGroup.AddFunction(functionName: "EqIn");
			functionGroup.AddFunction(functionName: "EqE");

			functionGroup.AddFunction(functionName: "LowEqBell");
			functionGroup.AddFunction(functionName: "LowEqFreq");
			functionGroup.AddFunction(functionName: "LowEqGain");

			functionGroup.AddFunction(functionName: "LowMidEqFreq");
			functionGroup.AddFunction(functionName: "LowMidEqGain");
			functionGroup.AddFunction(functionName: "LowMidEqQ");

			functionGroup.AddFunction(functionName: "HighMidEqFreq");
			functionGroup.AddFunction(functionName: "HighMidEqGain");
			functionGroup.AddFunction(functionName: "HighMidEqQ");

			functionGroup.AddFunction(functionName: "HighEqBell");
			functionGroup.AddFunction(functionName: "HighEqFreq");
			functionGroup.AddFunction(functionName: "HighEqGain");

			functionGroup.AddFunction(functionName: "DynamicsIn");
			functionGroup.AddFunction(functionName: "CompPeak");
			functionGroup.AddFunction(functionName: "CompFastAttack");
			functionGroup.AddFunction(functionName: "CompRatio");
			functionGroup.AddFunction(functionName: "CompThreshold");
			functionGroup.AddFunction(functionName: "CompRelease");

			functionGroup.AddFunction(functionName: "GateExpander");
			functionGroup.AddFunction(functionName: "GateFastAttack");
			functionGroup.AddFunction(functionName: "GateHold");
			functionGroup.AddFunction(functionName: "GateThreshold");
			functionGroup.AddFunction(functionName: "GateRange");
			functionGroup.AddFunction(functionName: "GateRelease");

			functionGroup.AddFunction(functionName: "FiltersToInput");
			functionGroup.AddFunction(functionName: "DynamicsPreEq");
			functionGroup.AddFunction(functionName: "FiltersToSidechain");
			functionGroup.AddFunction(functionName: "EqToSidechain");
			functionGroup.AddFunction(functionName: "SidechainListen");

			functionGroup.AddFunction(functionName: "OutputTrim");

			functionGroup.AddFunction(functionName: "Cut");
			functionGroup.AddFunction(functionName: "ExternalCut");
			functionGroup.AddFunction(functionName: "Solo");
			functionGroup.AddFunction(functionName: "SoloSafe");
			functionGroup.AddFunction(functionName: "SoloClear");

			functionGroup.AddFunction(functionName: "DisplayedSlotIndex");
			functionGroup.AddFunction(functionName: "DisplayTrackName");

			functionGroup.AddFunction(functionName: "MeterDataSlot");
			functionGroup.AddFunction(functionName: "InputMeter");
			functionGroup.AddFunction(functionName: "InputRmsMeter");
			functionGroup.AddFunction(functionName: "OutputMeter");
			functionGroup.AddFunction(functionName: "OutputRmsMeter");
			functionGroup.AddFunction(functionName: "CompGainMeter");
			functionGroup.AddFunction(functionName: "GateGainMeter");

			return functionGroup;
		}


		/// <summary>
		/// With Regularity AAX_Native this returns "AAX_NativeSwapPoint";
		/// ChannelStripPluginGroupBuilders.BuildSwapPoint reaches it through the registered
		/// instance.
		/// </summary>
		public override string BuildPluginRegularitySwapPoint() => $"{Regularity}SwapPoint";
	}
}
