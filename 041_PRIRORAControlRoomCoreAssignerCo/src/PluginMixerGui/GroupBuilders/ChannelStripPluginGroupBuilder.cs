/*
 * Builds the assigner groups for one plugin-mixer channel strip slot. A ControlGroup lists every
 * control path of a numbered slot. A FunctionGroup lists the functions for one plugin regularity
 * and plugin regular. Both lists have 93 entries in the same order. Where the plugin regularity
 * lacks a feature, the function builder adds GroupBuilder.NoFunctionId in that place, so the
 * function list keeps the same length and order as the control list. A change to one builder's
 * order or count must therefore be made to the other at the same position.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.ControlRoomCore.Plugin.PluginManagement;

namespace PRIRORA.ControlRoomCore.AssignerConfig.PluginMixerGui.GroupBuilders
{
    /// <summary>
    /// Keeps no state, so one instance can build groups for any number of slots and plugins, in any
    /// order.
    /// </summary>
    public class ChannelStripPluginGroupBuilder
    {
        /// <summary>
        /// Returns a new ControlGroup for slot slotRegular. It uses the regularity
        /// PerPluginMixerChannelStripSlot and adds 93 control paths: 72 fixed names, then 16 send
        /// paths from two loops, then 5 more fixed names. The slot number is not range-checked
        /// here; it is only placed into the group and into each path.
        /// </summary>
        public ControlGroup BuildControlGroup(int slotRegular)
        {
            var result = new ControlGroup("NativeChannelStripPluginControlGroup",
                                          AssignerRegularity.PerPluginMixerChannelStripSlot,
                                          slotRegular);

            // The trailing dot lets each name be appended directly. For example, slotRegular 3
            // gives "DataRoot.PluginMixer.ChannelStripSlot.3." and a first control of
            // "DataRoot.PluginMixer.ChannelStripSlot.3.PluginType".
            var prefix = $"DataRoot.PluginMixer.ChannelStripSlot.{slotRegular}.";

            // This first entry sits at the same position as the plugin-regularity name added first
            // in BuildFunctionGroup.
            result.AddControl($"{prefix}PluginType");
            result.AddControl($"{prefix}IsSelected");
            result.AddControl($"{prefix}IsTrackSelected");
            result.AddControl($"{prefix}Bypass");
            result.AddControl($"{prefix}UseExternalKey");
            result.AddControl($"{prefix}Routing");
            result.AddControl($"{prefix}Next.ScrollRouting");
            result.AddControl($"{prefix}InputTrim");
            result.AddControl($"{prefix}PhaseInvert");
            result.AddControl($"{prefix}LowPassFreq");
            result.AddControl($"{prefix}HighPassFreq");
            result.AddControl($"{prefix}EqIn");
            result.AddControl($"{prefix}EqE");
            result.AddControl($"{prefix}LowEqBell");
            result.AddControl($"{prefix}LowEqFreq");
            result.AddControl($"{prefix}LowEqGain");
            result.AddControl($"{prefix}LowMidEqFreq");
            result.AddControl($"{prefix}LowMidEqGain");
            result.AddControl($"{prefix}LowMidEqQ");
            result.AddControl($"{prefix}HighMidEqFreq");
            result.AddControl($"{prefix}HighMidEqGain");
            result.AddControl($"{prefix}HighMidEqQ");
            result.AddControl($"{prefix}HighEqBell");
            result.AddControl($"{prefix}HighEqFreq");
            result.AddControl($"{prefix}HighEqGain");
            result.AddControl($"{prefix}DynamicsIn");
            result.AddControl($"{prefix}CompPeak");
            result.AddControl($"{prefix}CompFastAttack");
            result.AddControl($"{prefix}CompRatio");
            result.AddControl($"{prefix}CompThreshold");
            result.AddControl($"{prefix}CompRelease");
            result.AddControl($"{prefix}GateExpander");
            result.AddControl($"{prefix}GateFastAttack");
            result.AddControl($"{prefix}GateHold");
            result.AddControl($"{prefix}GateThreshold");
            result.AddControl($"{prefix}GateRange");
            result.AddControl($"{prefix}GateRelease");
            result.AddControl($"{prefix}FiltersToInput");
            result.AddControl($"{prefix}DynamicsPreEq");
            result.AddControl($"{prefix}FiltersToSidechain");
            result.AddControl($"{prefix}EqToSidechain");
            result.AddControl($"{prefix}SidechainListen");
            result.AddControl($"{prefix}OutputTrim");
            result.AddControl($"{prefix}Cut");
            result.AddControl($"{prefix}ExternalCut");
            result.AddControl($"{prefix}Solo");
            result.AddControl($"{prefix}SoloSafe");
            result.AddControl($"{prefix}SoloClear");
            result.AddControl($"{prefix}HostTrackIndex");
            result.AddControl($"{prefix}HostTrackName");
            result.AddControl($"{prefix}Width");
            result.AddControl($"{prefix}Pan");
            result.AddControl($"{prefix}FaderLevel");
            result.AddControl($"{prefix}CompMix");
            result.AddControl($"{prefix}SaturationIn");
            result.AddControl($"{prefix}SaturationAmount");
            result.AddControl($"{prefix}EqColour");
            result.AddControl($"{prefix}StateASelected");
            result.AddControl($"{prefix}Undo");
            result.AddControl($"{prefix}Redo");
            result.AddControl($"{prefix}HighQuality");
            result.AddControl($"{prefix}FiltersIn");
            result.AddControl($"{prefix}MeterDataSlot");
            result.AddControl($"{prefix}InputMeterConfiguration");
            result.AddControl($"{prefix}InputRmsMeterConfiguration");
            result.AddControl($"{prefix}OutputMeterConfiguration");
            result.AddControl($"{prefix}OutputRmsMeterConfiguration");
            result.AddControl($"{prefix}CompGainMeterConfiguration");
            result.AddControl($"{prefix}GateGainMeterConfiguration");
            result.AddControl($"{prefix}Uf1SelectedPlugin");
            result.AddControl($"{prefix}PluginRegularityRegular");
            result.AddControl($"{prefix}HostTrackColour");
            // Adds all eight DawSendOn paths (1 to 8) before any DawSendLevel path. This is the
            // same order as the two loops in BuildFunctionGroup.
            for (int ctl = 1; ctl <= 8; ctl++)
            {
                result.AddControl($"{prefix}DawSendOn{ctl}");
            }
            for (int ctl = 1; ctl <= 8; ctl++)
            {
                result.AddControl($"{prefix}DawSendLevel{ctl}");
            }
            // These five controls follow the 16 send entries in both builders. They are the last
            // entries of the list.
            result.AddControl($"{prefix}WidthMode");
            result.AddControl($"{prefix}WidthFreq");
            result.AddControl($"{prefix}CompAutoMakeUp");
            result.AddControl($"{prefix}CompAutoMakeUpCompensation");
            result.AddControl($"{prefix}AnalogueVca");

            return result;
        }



        /// <summary>
        /// Returns a FunctionGroup holding 93 function names for the given plugin regularity and
        /// regular. It asks ChannelStripPathRegularityConfig about each optional feature. If the
        /// feature is absent, it adds NoFunctionId; if present, it adds the function name. For four
        /// features it instead chooses a "Real."-prefixed name.
        /// </summary>
        public FunctionGroup BuildFunctionGroup(AssignerRegularity pluginRegularity, int pluginRegular)
        {
            var result = new FunctionGroup("ChannelStripPluginFunctionGroup", pluginRegularity, pluginRegular);
            // Turns the regularity into the name of the first function. An empty or null result
            // means this builder has no mapping for that regularity, which the assert below
            // reports.
            var pluginRegularityName = ChannelStripPathRegularityConfig.PluginRegularityAsName(pluginRegularity);

            // The condition must hold before the first function is added, because that function's
            // name is the value being checked.
            PriroraAssert.Assert(!string.IsNullOrEmpty(pluginRegularityName),
                             $"Unknown plugin regularity. If you are seeing this message, " +
                             $"then please add the correct functions for the plugin {pluginRegularity} to this group.");

            // This call and the one for Uf1TileSelectedPlugin.ChannelStrip are the only ones here
            // that pass RegularityPluginMixer and two zeros. Every other function uses the
            // single-argument AddFunction.
            result.AddFunction(pluginRegularityName, AssignerRegularity.RegularityPluginMixer, 0, 0);
            result.AddFunction("IsSelected");
            result.AddFunction("IsTrackSelected");
            result.AddFunction("Bypass");
            result.AddFunction("UseExternalKey");
            result.AddFunction("Routing");
            result.AddFunction("Next.ScrollRouting");
            result.AddFunction("InputTrim");
            result.AddFunction("PhaseInvert");
            result.AddFunction("LowPassFreq");
            result.AddFunction("HighPassFreq");
            result.AddFunction("EqIn");
            // Both branches add exactly one entry. This keeps every later function at the same
            // index as its control, whether or not the plugin has EqE.
            if (ChannelStripPathRegularityConfig.HasEqE(pluginRegularity))
            {
                result.AddFunction("EqE");
            }
            else
            {
                result.AddFunction(GroupBuilder.NoFunctionId);
            }
            result.AddFunction("LowEqBell");
            result.AddFunction("LowEqFreq");
            result.AddFunction("LowEqGain");
            result.AddFunction("LowMidEqFreq");
            result.AddFunction("LowMidEqGain");
            result.AddFunction("LowMidEqQ");
            result.AddFunction("HighMidEqFreq");
            result.AddFunction("HighMidEqGain");
            result.AddFunction("HighMidEqQ");
            result.AddFunction("HighEqBell");
            result.AddFunction("HighEqFreq");
            result.AddFunction("HighEqGain");
            result.AddFunction("DynamicsIn");
            if (ChannelStripPathRegularityConfig.HasCompPeak(pluginRegularity))
            {
                result.AddFunction("CompPeak");
            }
            else
            {
                result.AddFunction(GroupBuilder.NoFunctionId);
            }
            if (ChannelStripPathRegularityConfig.HasCompFastAttack(pluginRegularity))
            {
                result.AddFunction("CompFastAttack");
            }
            else
            {
                result.AddFunction(GroupBuilder.NoFunctionId);
            }

            // Picks the function name from the regularity. A plugin with discrete ratio steps gets
            // "Real.CompRatio", and any other gets "CompRatio". Either way it is one entry, at the
            // CompRatio control's position.
            result.AddFunction($"{(ChannelStripPathRegularityConfig.HasDiscreteCompRatio(pluginRegularity) ? "Real." : "")}CompRatio");
            result.AddFunction("CompThreshold");
            result.AddFunction($"{(ChannelStripPathRegularityConfig.HasDiscreteCompRelease(pluginRegularity) ? "Real." : "")}CompRelease");
            result.AddFunction("GateExpander");
            if (ChannelStripPathRegularityConfig.HasFastAttack(pluginRegularity))
            {
                result.AddFunction("GateFastAttack");
            }
            else
            {
                result.AddFunction(GroupBuilder.NoFunctionId);
            }
            if (ChannelStripPathRegularityConfig.HasGateHold(pluginRegularity))
            {
                result.AddFunction("GateHold");
            }
            else
            {
                result.AddFunction(GroupBuilder.NoFunctionId);
            }
            result.AddFunction("GateThreshold");
            result.AddFunction("GateRange");
            // Uses the same prefix rule as CompRatio and CompRelease, based on
            // HasDiscreteGateRelease.
            result.AddFunction($"{(ChannelStripPathRegularityConfig.HasDiscreteGateRelease(pluginRegularity) ? "Real." : "")}GateRelease");
            result.AddFunction("FiltersToInput");
            result.AddFunction("DynamicsPreEq");
            result.AddFunction("FiltersToSidechain");
            result.AddFunction("EqToSidechain");
            result.AddFunction("SidechainListen");
            result.AddFunction("OutputTrim");
            // Function names need not match control names. This "Cut2" entry sits where the
            // control list has "Cut", and "Solo2", "SoloSafe2", "DisplayedSlotIndex" and
            // "DisplayTrackName" likewise stand opposite Solo, SoloSafe, HostTrackIndex and
            // HostTrackName.
            result.AddFunction("Cut2");
            result.AddFunction("ExternalCut");
            result.AddFunction("Solo2");
            result.AddFunction("SoloSafe2");
            result.AddFunction("SoloClear");
            result.AddFunction("DisplayedSlotIndex");
            result.AddFunction("DisplayTrackName");
            result.AddFunction("Width");
            // These two entries fill the Pan and FaderLevel positions of the control list.
            result.AddFunction("DawPanOrPluginPan");
            result.AddFunction("DawFaderLevelOrPluginFaderLevel");
            result.AddFunction("CompMix");
            // Saturation covers two control positions, SaturationIn and SaturationAmount. The else
            // branch therefore adds two placeholders, not one.
            if (ChannelStripPathRegularityConfig.HasSaturation(pluginRegularity))
            {
                result.AddFunction("SaturationIn");
                result.AddFunction("SaturationAmount");
            }
            else
            {
                result.AddFunction(GroupBuilder.NoFunctionId);
                result.AddFunction(GroupBuilder.NoFunctionId);
            }

            // HasEqBrownBlackOrange decides the single EqColour position. It adds the function if
            // the check is true and a placeholder otherwise.
            if (ChannelStripPathRegularityConfig.HasEqBrownBlackOrange(pluginRegularity))
            {
                result.AddFunction("EqColour");
            }
            else
            {
                result.AddFunction(GroupBuilder.NoFunctionId);
            }

            result.AddFunction("StateASelected");
            result.AddFunction("Undo");
            result.AddFunction("Redo");
            result.AddFunction("HighQuality");
            result.AddFunction("FiltersIn");
            result.AddFunction("MeterDataSlot");
            // The six meter functions drop the "Configuration" suffix that their matching control
            // paths carry, but keep the same order.
            result.AddFunction("InputMeter");
            result.AddFunction("InputRmsMeter");
            result.AddFunction("OutputMeter");
            result.AddFunction("OutputRmsMeter");
            result.AddFunction("CompGainMeter");
            result.AddFunction("GateGainMeter");

            // Fills the Uf1SelectedPlugin control's position, using the same explicit regularity
            // and zero arguments as the first function.
            result.AddFunction("Uf1TileSelectedPlugin.ChannelStrip", AssignerRegularity.RegularityPluginMixer, 0, 0);
            result.AddFunction("PluginRegularAndRegularity");

            result.AddFunction("HostTrackColour");
            // The loop bounds and the On-then-Level order must stay equal to those in
            // BuildControlGroup, or every later entry shifts by the difference.
            for (int ctl = 1; ctl <= 8; ctl++)
            {
                result.AddFunction($"DawSendOn{ctl}");
            }
            for (int ctl = 1; ctl <= 8; ctl++)
            {
                result.AddFunction($"DawSendLevel{ctl}");
            }
            result.AddFunction("WidthMode");
            result.AddFunction("WidthFreq");
            result.AddFunction("CompAutoMakeUp");
            result.AddFunction("CompAutoMakeUpCompensation");
            // AnalogueVca is the last entry. The else branch keeps the function count at 93, which
            // is the control count.
            if (ChannelStripPathRegularityConfig.HasAnalogueVca(pluginRegularity))
            {
                result.AddFunction("AnalogueVca");
            }
            else
            {
                result.AddFunction(GroupBuilder.NoFunctionId);
            }

            return result;
        }

        /// <summary>
        /// Returns a fixed name and needs no instance, unlike the two group builders.
        /// </summary>
        public static string BuildSwapPoint()
        {
            return "ChannelStripSwapPoint";
        }


    }
}
