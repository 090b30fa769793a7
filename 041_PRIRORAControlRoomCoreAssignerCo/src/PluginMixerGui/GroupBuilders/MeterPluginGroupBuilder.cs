using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AssignerConfig.PluginMixerGui.GroupBuilders
{
    /// <summary>
    /// Builds <see cref="ControlGroup"/> and <see cref="FunctionGroup"/>s that are used to select meter
    /// plugins in the Plugin Mixer GUI.
    /// </summary>
    public class MeterPluginGroupBuilder
    {
        /// <summary>
        /// Build a <see cref="ControlGroup"/> that would enable the mixer GUI control a meter plugin.
        /// </summary>
        /// <param name="slotRegular">Regular value that indexes the plugin container.</param>
        /// <param name="regularityPrefix">
        /// Namespace prefix to the selected meter plugin container.
        /// </param>
        public ControlGroup BuildControlGroup(int slotRegular, string regularityPrefix = "MeterPluginSlot")
        {
            var gg = new ControlGroup(regularityPrefix + "PluginControlGroup", AssignerRegularity.MeterPluginSlot, slotRegular);
            // Every control path takes the form "DataRoot.PluginMixer.<prefix>.<slot>.<name>";
            // with the default prefix and slot 2 the first one is
            // "DataRoot.PluginMixer.MeterPluginSlot.2.PluginType".
            string stringPrefix = $"DataRoot.PluginMixer.{regularityPrefix}.{slotRegular}.";
            // The order of controls here matches the order of functions in BuildFunctionGroup one
            // for one, so adding, removing or moving an entry in one list needs the same change in
            // the other.
            gg.AddControl(stringPrefix + "PluginType");
            gg.AddControl(stringPrefix + "Bypass");
            gg.AddControl(stringPrefix + "IsSelected");
            gg.AddControl(stringPrefix + "HostTrackName");
            gg.AddControl(stringPrefix + "GlobalDelay");
            gg.AddControl(stringPrefix + "SelectedView");
            gg.AddControl(stringPrefix + "DigitalMetersPeakHold");
            gg.AddControl(stringPrefix + "DigitalMetersTruePeak");
            gg.AddControl(stringPrefix + "DigitalMetersRmsIntegrationTime");
            gg.AddControl(stringPrefix + "DigitalMetersType");
            gg.AddControl(stringPrefix + "AnalogueMetersMode");
            gg.AddControl(stringPrefix + "AnalogueMetersRefLevel");
            gg.AddControl(stringPrefix + "AnalogueMetersVUOffset");
            gg.AddControl(stringPrefix + "AnalogueMetersPeakHold");
            gg.AddControl(stringPrefix + "AnalogueMetersDualFormat");
            gg.AddControl(stringPrefix + "LissajousFadeTime");
            gg.AddControl(stringPrefix + "RtaPeakHold");
            gg.AddControl(stringPrefix + "RtaSource");
            gg.AddControl(stringPrefix + "RtaWeighting");
            gg.AddControl(stringPrefix + "RtaAveraging");
            gg.AddControl(stringPrefix + "RtaScaleTop");
            gg.AddControl(stringPrefix + "RtaScaleBottom");
            gg.AddControl(stringPrefix + "RtaSelectedBand");
            gg.AddControl(stringPrefix + "GlobalResetPeakHoldsAndOverloads");

            // MeterDataSlot sits between the reset control and the meter configurations in both
            // lists, and its position counts as much as its name.
            gg.AddControl(stringPrefix + "MeterDataSlot");

            // Each "...Configuration" control lines up with the function of the same stem, without
            // the suffix, in BuildFunctionGroup.
            gg.AddControl(stringPrefix + "VuPpmConfiguration");
            gg.AddControl(stringPrefix + "TextVuPpmConfiguration");
            gg.AddControl(stringPrefix + "BarPeakConfiguration");
            gg.AddControl(stringPrefix + "BarRmsConfiguration");
            gg.AddControl(stringPrefix + "TextPeakConfiguration");
            gg.AddControl(stringPrefix + "TextRmsConfiguration");
            gg.AddControl(stringPrefix + "CorrelationConfiguration");
            gg.AddControl(stringPrefix + "StereoBalanceConfiguration");

            return gg;
        }

        /// <summary>
        /// Build <see cref="FunctionGroup"/> that represent the selected meter plugin. This group should mirror
        /// all the controls in <see cref="BuildControlGroup"/> that would control the selected plugin.
        /// </summary>
        /// <param name="pluginRegularity">
        /// Regularity that represents the type of plugin.
        /// </param>
        /// <param name="pluginRegular">
        /// Instance value to index the plugin grouping by.
        /// </param>
        public FunctionGroup BuildFunctionGroup(AssignerRegularity pluginRegularity, int pluginRegular)
        {
            var fg = new FunctionGroup("MeterPluginFunctionGroup", pluginRegularity, pluginRegular);
            // Only the PerPriroraMeterPlugin regularity gets a real per-plugin function in the
            // first position; any other regularity gets the no-function id there, so the remaining
            // functions keep their positions against the PluginType control.
            if (pluginRegularity == AssignerRegularity.PerPriroraMeterPlugin)
                fg.AddFunction("PerPriroraMeterPlugin", AssignerRegularity.PlugInAddon, 0, 0); // Per plugin in this case
            else
                fg.AddFunction(GroupBuilder.NoFunctionId);
            fg.AddFunction("Bypass");
            fg.AddFunction("IsSelected");
            fg.AddFunction("HostTrackName");
            fg.AddFunction("GlobalDelay");
            // The function name differs from the "SelectedView" control at the same position; the
            // two are paired by position, not by name.
            fg.AddFunction("360SelectedView");
            fg.AddFunction("DigitalMetersPeakHold");
            fg.AddFunction("DigitalMetersTruePeak");
            fg.AddFunction("DigitalMetersRmsIntegrationTime");
            fg.AddFunction("DigitalMetersType");
            fg.AddFunction("AnalogueMetersMode");
            fg.AddFunction("AnalogueMetersRefLevel");
            fg.AddFunction("AnalogueMetersVUOffset");
            fg.AddFunction("AnalogueMetersPeakHold");
            fg.AddFunction("AnalogueMetersDualFormat");
            fg.AddFunction("LissajousFadeTime");
            fg.AddFunction("RtaPeakHold");
            fg.AddFunction("RtaSource");
            fg.AddFunction("RtaWeighting");
            fg.AddFunction("RtaAveraging");
            fg.AddFunction("RtaScaleTop");
            fg.AddFunction("RtaScaleBottom");
            fg.AddFunction("RtaSelectedBand");
            fg.AddFunction("GlobalResetPeakHoldsAndOverloads");

            fg.AddFunction("MeterDataSlot");

            // These meter functions drop the "Configuration" suffix that their matching controls
            // carry.
            fg.AddFunction("VuPpm");
            fg.AddFunction("TextVuPpm");
            fg.AddFunction("BarPeak");
            fg.AddFunction("BarRms");
            fg.AddFunction("TextPeak");
            fg.AddFunction("TextRms");
            fg.AddFunction("Correlation");
            fg.AddFunction("StereoBalance");

            return fg;
        }

        /// <summary>
        /// Build the swap point for instantiating meter plugin <see cref="FunctionGroup"/>s.
        /// </summary>
        public static string BuildSwapPoint()
        {
            return "MeterPluginSwapPoint";
        }
    }
}
