/*
 * Builds the control groups and function groups that let the plugin mixer GUI drive a native bus
 * compressor, in a full form and a thumbnail form. Control groups are keyed by GUI slot and
 * address paths under DataRoot.PluginMixer; function groups are keyed per plugin instance under
 * PerNativeBusCompPlugin. Each control group lists its entries in the same order as its matching
 * function group, so the nth control lines up with the nth function.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AssignerConfig.PluginMixerGui.GroupBuilders
{
    public class NativeBusCompPluginGroupBuilder : BusCompPluginGroupBuilder
    {
        /// <summary>
        /// Passes PerNativeBusCompPlugin to the base; BuildPluginRegularitySwapPoint later formats
        /// the inherited Regularity.
        /// </summary>
        public NativeBusCompPluginGroupBuilder() : base(AssignerRegularity.PerNativeBusCompPlugin) { }

        public override ControlGroup BuildPluginControlGroup(int busCompSlotRegular)
        {
            var gg = new ControlGroup("BusCompPluginControlGroup", AssignerRegularity.BusCompSlot, busCompSlotRegular);
            // For slot 3 the prefix is DataRoot.PluginMixer.BusCompSlot.3., giving paths such as
            // DataRoot.PluginMixer.BusCompSlot.3.Threshold.
            string regularityPrefix = $"DataRoot.PluginMixer.BusCompSlot.{busCompSlotRegular}.";
            // PluginType comes first to pair with the per-plugin function that heads
            // BuildPluginFunctionGroup, and the rest must stay in step with that list.
            gg.AddControl(regularityPrefix + "PluginType");
            gg.AddControl(regularityPrefix + "UseExternalKey");
            gg.AddControl(regularityPrefix + "Threshold");
            gg.AddControl(regularityPrefix + "MakeupGain");
            gg.AddControl(regularityPrefix + "Attack");
            gg.AddControl(regularityPrefix + "Release");
            gg.AddControl(regularityPrefix + "Ratio");
            gg.AddControl(regularityPrefix + "SidechainHPF");
            gg.AddControl(regularityPrefix + "DryWetMix");
            gg.AddControl(regularityPrefix + "MixLock");
            gg.AddControl(regularityPrefix + "CompBypass");
            // HostTrackIndex and HostTrackName pair with DisplayedSlotIndex and DisplayTrackName
            // in the function group, so the names differ on the two sides.
            gg.AddControl(regularityPrefix + "HostTrackIndex");
            gg.AddControl(regularityPrefix + "HostTrackName");
            gg.AddControl(regularityPrefix + "MeterDataSlot");
            gg.AddControl(regularityPrefix + "GainReductionMeterConfiguration");

            return gg;
        }

        public override ControlGroup BuildPluginThumbnailControlGroup(int busCompThumbnailSlotRegular)
        {
            var gg = new ControlGroup("BusCompPluginThumbnailControlGroup", AssignerRegularity.BusCompThumbnailSlot, busCompThumbnailSlotRegular);
            // Same path scheme but under BusCompThumbnailSlot, e.g. slot 0 gives
            // DataRoot.PluginMixer.BusCompThumbnailSlot.0.IsSelected; only seven entries.
            string regularityPrefix = $"DataRoot.PluginMixer.BusCompThumbnailSlot.{busCompThumbnailSlotRegular}.";
            gg.AddControl(regularityPrefix + "PluginType");
            gg.AddControl(regularityPrefix + "IsSelected");
            gg.AddControl(regularityPrefix + "HostTrackIndex");
            gg.AddControl(regularityPrefix + "HostTrackName");
            gg.AddControl(regularityPrefix + "CompBypass");
            gg.AddControl(regularityPrefix + "MeterDataSlot");
            gg.AddControl(regularityPrefix + "GainReductionMeterConfiguration");
            return gg;
        }

        public override FunctionGroup BuildPluginFunctionGroup(int busCompPluginRegular)
        {
            // Keyed by plugin instance under PerNativeBusCompPlugin rather than by GUI slot.
            var fg = new FunctionGroup("BusCompPluginFunctionGroup", AssignerRegularity.PerNativeBusCompPlugin, busCompPluginRegular);
            fg.AddFunction("PerNativeBusCompPlugin", AssignerRegularity.PlugInAddon, 0, 0); // Per plugin in this case
            fg.AddFunction("UseExternalKey");
            fg.AddFunction("Threshold");
            fg.AddFunction("MakeupGain");
            // Attack, Release and Ratio bind to functions prefixed Real., while their controls
            // carry the bare names.
            fg.AddFunction("Real.Attack");
            fg.AddFunction("Real.Release");
            fg.AddFunction("Real.Ratio");
            fg.AddFunction("SidechainHPF");
            fg.AddFunction("DryWetMix");
            fg.AddFunction("MixLock");
            fg.AddFunction("CompBypass");
            fg.AddFunction("DisplayedSlotIndex");
            fg.AddFunction("DisplayTrackName");
            fg.AddFunction("MeterDataSlot");
            fg.AddFunction("GainReductionMeter");
            return fg;
        }

        public override FunctionGroup BuildPluginThumbnailFunctionGroup(int busCompPluginRegular)
        {
            // Same regularity and per-plugin first entry as the full group, but a distinct group
            // name and only the seven functions matching the thumbnail controls in order.
            var fg = new FunctionGroup("BusCompThumbnailPluginFunctionGroup", AssignerRegularity.PerNativeBusCompPlugin, busCompPluginRegular);
            fg.AddFunction("PerNativeBusCompPlugin", AssignerRegularity.PlugInAddon, 0, 0); // Per plugin in this case
            fg.AddFunction("IsSelected");
            fg.AddFunction("DisplayedSlotIndex");
            fg.AddFunction("DisplayTrackName");
            fg.AddFunction("CompBypass");
            fg.AddFunction("MeterDataSlot");
            fg.AddFunction("GainReductionMeter");
            return fg;
        }

        public override string BuildPluginRegularitySwapPoint()
        {
            // Appends SwapPoint to the text form of the inherited Regularity.
            return $"{Regularity}SwapPoint";
        }
    }
}
