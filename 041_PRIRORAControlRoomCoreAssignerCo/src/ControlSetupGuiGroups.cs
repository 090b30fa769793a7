/*
 * Declares the Fake-regularity control and function group IDs for the Control setup page and fills
 * one group of each. BuildControlGroups adds controls by DataRoot path and BuildFunctionGroups
 * adds functions by name, both in the same order: the page toggler, one DAW entry per layer, the
 * three transport setups, the timecode display mode and global brightness. Both methods get their
 * per-layer entries by iterating every regular of LayerToVirtualMidiPortMapper.LayersRegularity,
 * so the two lists always hold the same number of layer entries.
 */
namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    using System.Linq;

    /// <summary>
    /// Assigner groups for Control setup page GUI functionality that doesn't fit elsewhere.
    /// </summary>
    public class ControlSetupGuiGroups : PRIRORA.AssignerGroups.GroupBuilder
    {
        #region GroupIDs
        /// <summary>
        /// The Control setup page GUI control group ID
        /// </summary>
        public static readonly PRIRORA.NetworkTypes.ControlGroupId ControlSetupGuiControlGroupId
            = new PRIRORA.NetworkTypes.ControlGroupId("ControlSetupGuiControls", PRIRORA.NetworkTypes.AssignerRegularity.Fake, 0, 0);

        /// <summary>
        /// The Control setup page GUI function group id
        /// </summary>
        public static readonly PRIRORA.NetworkTypes.FunctionGroupId ControlSetupGuiFunctionGroupId
            = new PRIRORA.NetworkTypes.FunctionGroupId("ControlSetupGuiFunctions", PRIRORA.NetworkTypes.AssignerRegularity.Fake, 0, 0);

        #endregion

        private static readonly PRIRORA.Severity.SeverityTraceSource s_trace = new PRIRORA.Severity.SeverityTraceSource(nameof(ControlSetupGuiGroups), System.Diagnostics.SourceLevels.Information);

        /// <summary>
        /// Builds the control groups.
        /// </summary>
        protected override void BuildControlGroups()
        {
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, "BuildControlGroups called.");
            var controlGroup = new PRIRORA.AssignerGroups.ControlGroup(ControlSetupGuiControlGroupId);

            controlGroup.AddControl("DataRoot.ControlSetupPage.OpenAppOnControlSetupTab");
                       
            foreach (var layer in PRIRORA.NetworkTypes.AssignerRegularityHelper.AllRegulars(PRIRORA.ControlRoomCore.Daw.LayerToVirtualMidiPortMapper.LayersRegularity))
            {
                // Converts the layer to its position within the regularity, and that position
                // becomes the array index in the control path; for example, the layer at index 2
                // gives DawConfigurationSelection[2].
                var dawConfigRegularIndex = PRIRORA.NetworkTypes.AssignerRegularityHelper.ToIndex(PRIRORA.ControlRoomCore.Daw.LayerToVirtualMidiPortMapper.LayersRegularity, layer);
                
                controlGroup.AddControl(
                    $"DataRoot.ControlSetupPage.DawConfigurationSelection[{dawConfigRegularIndex}]");
            }

            controlGroup.AddControl("DataRoot.ControlSetupPage.PluginMixerTransportSetup");
            controlGroup.AddControl("DataRoot.ControlSetupPage.Prirora12TransportSetup");
            controlGroup.AddControl("DataRoot.ControlSetupPage.MidiCcTransportSetup");
            controlGroup.AddControl("DataRoot.ControlSetupPage.TileTimecodeDisplayMode");

            controlGroup.AddControl("DataRoot.ControlSetupPage.GlobalBrightnessType");
        }
                
        /// <summary>
        /// Builds the function groups.
        /// </summary>
        protected override void BuildFunctionGroups()
        {
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, "BuildFunctionGroups called.");
            var functionGroup = new PRIRORA.AssignerGroups.FunctionGroup(ControlSetupGuiFunctionGroupId);

            functionGroup.AddFunction("Select Control Setup Page GUI Toggler", 
                                      PRIRORA.NetworkTypes.AssignerRegularity.GuiPage, 0, 0);

            foreach (var layer in PRIRORA.NetworkTypes.AssignerRegularityHelper.AllRegulars(PRIRORA.ControlRoomCore.Daw.LayerToVirtualMidiPortMapper.LayersRegularity))
            {
                // Each layer's protocol function is keyed by the first port in that layer's
                // virtual MIDI port range, not by the layer index used for the controls; First
                // throws InvalidOperationException if a layer's range is empty.
                var virtualMidiPortNumber = PRIRORA.ControlRoomCore.Daw.LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayer(layer).First();

                // Passing the port number as the Regular4 regular gives each layer its own
                // DawPortConfiguredProtocol instance under a single function name.
                functionGroup.AddFunction(
                    "DawPortConfiguredProtocol",
                    PRIRORA.NetworkTypes.AssignerRegularity.Regular4,
                    virtualMidiPortNumber, 
                    0);
            }

            functionGroup.AddFunction("PluginMixerSelectedTransportDaw");
            functionGroup.AddFunction("Prirora12SelectedTransportDaw");
            functionGroup.AddFunction("MidiCcSelectedTransportDaw");
            functionGroup.AddFunction("TileTimecodeDisplayMode");

            // Global brightness, like the four names above it, is added with AddFunction's default
            // arguments.
            functionGroup.AddFunction("GlobalBrightness");
        }
    }
}
