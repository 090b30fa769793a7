/*
 * Builds the selection-mode part of the assigner configuration as two parallel trees, one of
 * controls and one of functions. BuildControlGroups and BuildFunctionGroups each create a
 * top-level manager group from the static ids at the end of the class and pass it to three
 * builders in turn. Each builder loops over the layer specifiers from
 * GroupBuilder.GetControlGroupSpecifiers and adds one group per layer under the manager group.
 * Within that group it adds entries or subgroups for each virtual MIDI port that
 * LayerToVirtualMidiPortMapper gives for the layer. The function side follows the same
 * layer-then-port nesting as the control side, so a change to the shape of one tree usually needs
 * the same change in the other. The builders share no state beyond the parent group they are
 * given.
 */
using PRIRORA.AssignerGroups;
using NetworkTypes = PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes;
using utils = PRIRORA.UtilsLib;
using assigner=PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.ControlRoomCore.Constants;
using System;
using DCA = PRIRORA.DawControlAssigner;


namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    public partial class NucleusTileGroups : GroupBuilder
    {
    }
}

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    public class SelectionModeGroups : GroupBuilder
    {
        protected override void BuildControlGroups()
        {
            // Every per-layer group built below is attached to this one group, whose id is the
            // static ManagerControlGroupId with AssignerSingleton regularity.
            ControlGroup managerControlGroup = new ControlGroup(ManagerControlGroupId);

            BuildSelectionManagerControlGroups(managerControlGroup);
            BuildSelectionSwitchListenerControlGroups(managerControlGroup);
            BuildAutomationModeSyncControlGroups(managerControlGroup);

        }

        private void BuildSelectionManagerControlGroups(ControlGroup parent)
        {

            // One pass per layer specifier; specifier.Regular is used as the layer number when
            // LayerToVirtualMidiPortMapper is asked for that layer's ports.
            foreach (var specifier in GroupBuilder.GetControlGroupSpecifiers(AssignerRegularity.Layer, null, null, 0, null))
            {
                // The id copies the specifier's regularity, regular and index, so the groups for
                // different layers share the name PerUf8LayerSelectionModeControls and differ only
                // in those layer values.
                var perLayerSelectionModeControlFunctions = new ControlGroup(new ControlGroupId("PerUf8LayerSelectionModeControls", specifier.Regularity, specifier.Regular, specifier.Index));
                parent.AddControlGroup(perLayerSelectionModeControlFunctions);

                // Layer selection

                perLayerSelectionModeControlFunctions.AddControl("SelectionSwitchesSelectionModeControl");
                perLayerSelectionModeControlFunctions.AddControl("SelectionManagerLayerOptionControl");
                perLayerSelectionModeControlFunctions.AddControl("SelectionManagerHuiChannelViewActiveControl");
                perLayerSelectionModeControlFunctions.AddControl("SelectionManagerHuiPluginActiveControl");
                perLayerSelectionModeControlFunctions.AddControl("SelectionManagerHuiSendsPanActiveControl");
                perLayerSelectionModeControlFunctions.AddControl("SelectionManagerSelectionModeControl");
                // The six controls above are added by name alone, while each control added in this
                // loop is given SinglePort regularity and the port number.
                foreach (var virtualMidiPort in LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayer(specifier.Regular))
                {
                    // One SelectionSwitchesPortIsPluginControl per port sits directly in the layer
                    // group, not in a port subgroup.
                    perLayerSelectionModeControlFunctions.AddControl("SelectionSwitchesPortIsPluginControl", AssignerRegularity.SinglePort, virtualMidiPort, 0);
                }

            }
        }

        private void BuildSelectionSwitchListenerControlGroups(ControlGroup parent)
        {
            foreach (var specifier in GroupBuilder.GetControlGroupSpecifiers(AssignerRegularity.Layer, null, null, 0, null))
            {
                // This builder uses the string-name constructor rather than an explicit
                // ControlGroupId, with the same layer values as the manager builder.
                var selectionModeInputListenerControlGroup = new ControlGroup("LayerSelectedRegularControls", specifier.Regularity, specifier.Regular, specifier.Index);
                parent.AddControlGroup(selectionModeInputListenerControlGroup);

                foreach (var virtualMidiPort in LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayer(specifier.Regular))
                {
                    // A SinglePort subgroup per port holds that port's listeners.
                    var lpcGroup = new ControlGroup("SelectionStateListeners", AssignerRegularity.SinglePort, virtualMidiPort, 0);
                    selectionModeInputListenerControlGroup.AddControlGroup(lpcGroup);

                    // One SelectionStateListener is added for each DAW channel that
                    // RegularityUtils maps to this port, each with PerDawChan regularity; a port
                    // with no mapped channels is left with an empty subgroup.
                    foreach (var id in RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(virtualMidiPort))
                    {
                        lpcGroup.AddControl("SelectionStateListener", AssignerRegularity.PerDawChan, id, 0);
                    }


                }
            }
        }

        private void BuildAutomationModeSyncControlGroups(ControlGroup parent)
        {
            foreach (var specifier in GroupBuilder.GetControlGroupSpecifiers(AssignerRegularity.Layer, null, null, 0, null))
            {
                var automationModeSyncControlGroup = new ControlGroup("LayerAutomationModeSyncControls", specifier.Regularity, specifier.Regular, specifier.Index);
                parent.AddControlGroup(automationModeSyncControlGroup);

                foreach (var virtualMidiPort in LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayer(specifier.Regular))
                {
                    // The nesting is four deep per port: the layer group, then
                    // PortLayerAutomationModeControls, AutomationModeControls and AutomationSync,
                    // where each of the inner three carries SinglePort regularity and the same
                    // port number.
                    var portControlGroup = new ControlGroup("PortLayerAutomationModeControls", AssignerRegularity.SinglePort, virtualMidiPort, 0);
                    automationModeSyncControlGroup.AddControlGroup(portControlGroup);

                    var portAutomationModeControlGroup = new ControlGroup("AutomationModeControls", AssignerRegularity.SinglePort, virtualMidiPort, 0);
                    portControlGroup.AddControlGroup(portAutomationModeControlGroup);

                    var portAutomationModeSyncControlGroup = new ControlGroup("AutomationSync", AssignerRegularity.SinglePort, virtualMidiPort, 0);
                    portAutomationModeControlGroup.AddControlGroup(portAutomationModeSyncControlGroup);

                    // This is the only leaf control in the chain, and it is added by name alone to
                    // the innermost group.
                    portAutomationModeSyncControlGroup.AddControl("AutomationMode.SelectedChannels");
                }
            }
        }

        protected override void BuildFunctionGroups()
        {
            // This mirrors BuildControlGroups, but the top-level id is ManagerFunctionGroupId,
            // which uses Global rather than AssignerSingleton regularity.
            var managerFunctionGroup = new FunctionGroup(ManagerFunctionGroupId);

            BuildSelectionManagerFunctionGroups(managerFunctionGroup);
            BuildSelectionSwitchListenerFunctionGroups(managerFunctionGroup);
            BuildAutomationModeSyncFunctionGroups(managerFunctionGroup);

        }

        private void BuildSelectionManagerFunctionGroups(FunctionGroup parent)
        {
            foreach (var specifier in GroupBuilder.GetControlGroupSpecifiers(AssignerRegularity.Layer, null, null, 0, null))
            {
                // Unlike the control side, this id fixes the regularity to Layer and the index to
                // 0 instead of copying them from the specifier; only specifier.Regular is carried
                // over.
                var perLayerSelectionModeFunctionGroup = new FunctionGroup(new FunctionGroupId("PerUf8LayerSelectionModeFunctions", AssignerRegularity.Layer, specifier.Regular, 0));
                parent.AddFunctionGroup(perLayerSelectionModeFunctionGroup);

                // Layer selection
                perLayerSelectionModeFunctionGroup.AddFunction("LayerSelectionMode");
                perLayerSelectionModeFunctionGroup.AddFunction("LayerOptionSelection");
                perLayerSelectionModeFunctionGroup.AddFunction("HuiChannelMode");
                perLayerSelectionModeFunctionGroup.AddFunction("HuiPluginMode");
                perLayerSelectionModeFunctionGroup.AddFunction("HuiSendMode");
                perLayerSelectionModeFunctionGroup.AddFunction("LayerSelectionMode");
                foreach (var virtualMidiPort in LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayer(specifier.Regular))
                {
                    // One HuiPluginControlEnabled function per port, with SinglePort regularity,
                    // sits beside the per-port SelectionSwitchesPortIsPluginControl entries on the
                    // control side.
                    perLayerSelectionModeFunctionGroup.AddFunction("HuiPluginControlEnabled", AssignerRegularity.SinglePort, virtualMidiPort, 0);
                }

            }

        }

        private void BuildSelectionSwitchListenerFunctionGroups(FunctionGroup parent)
        {
            foreach (var specifier in GroupBuilder.GetControlGroupSpecifiers(AssignerRegularity.Layer, null, null, 0, null))
            {
                var selectionModeInputListenerFunctionGroup = new FunctionGroup("LayerSelectionStateListenerFunctions", specifier.Regularity, specifier.Regular, specifier.Index);
                parent.AddFunctionGroup(selectionModeInputListenerFunctionGroup);

                foreach (var virtualMidiPort in LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayer(specifier.Regular))
                {
                    var lpcFunctionGroup = new FunctionGroup("SelectionStateListenerFunctions", AssignerRegularity.SinglePort, virtualMidiPort, 0);
                    selectionModeInputListenerFunctionGroup.AddFunctionGroup(lpcFunctionGroup);

                    foreach (var regularFunction in RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(virtualMidiPort))
                    {
                        // Each DawSel function is keyed to the same PerDawChan regulars as the
                        // SelectionStateListener controls, so the two trees line up channel by
                        // channel for this port.
                        lpcFunctionGroup.AddFunction("DawSel", AssignerRegularity.PerDawChan, regularFunction, 0);
                    }


                }
            }
        }

        private void BuildAutomationModeSyncFunctionGroups(FunctionGroup parent)
        {
            foreach (var specifier in GroupBuilder.GetControlGroupSpecifiers(AssignerRegularity.Layer, null, null, 0, null))
            {
                var automationModeSyncFunctionGroup = new FunctionGroup("LayerAutomationModeSyncFunctions", specifier.Regularity, specifier.Regular, specifier.Index);
                parent.AddFunctionGroup(automationModeSyncFunctionGroup);
                foreach (var virtualMidiPort in LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayer(specifier.Regular))
                {
                    var portFunctionGroup = new FunctionGroup("PortAutomationModeSyncFunctions", AssignerRegularity.SinglePort, virtualMidiPort, 0);
                    automationModeSyncFunctionGroup.AddFunctionGroup(portFunctionGroup);

                    // The port group receives a blank group named SelectionMode through
                    // AddBlankFunctionGroup.
                    portFunctionGroup.AddBlankFunctionGroup("SelectionMode");

                    var autoModeOnGroup = new FunctionGroup("AutomodeOnFunctions", AssignerRegularity.SinglePort, virtualMidiPort, 0);
                    var selectionStateToAutoStateGroup = new FunctionGroup("SelectionStateToAutoStateFunctions", AssignerRegularity.SinglePort, virtualMidiPort, 0);
                    // The on branch nests SelectionStateToAutoStateFunctions inside
                    // AutomodeOnFunctions, and that inner group holds PortSelectedChannels.
                    autoModeOnGroup.AddFunctionGroup(selectionStateToAutoStateGroup);

                    selectionStateToAutoStateGroup.AddFunction("PortSelectedChannels");

                    var autoModeOffGroup = new FunctionGroup("AutomodeOffFunctions", AssignerRegularity.SinglePort, virtualMidiPort, 0);
                    var selectionStateInverseToAutoStateGroup = new FunctionGroup("BlankSelectionStateToAutoStateFunctions", AssignerRegularity.SinglePort, virtualMidiPort, 0);
                    autoModeOffGroup.AddFunctionGroup(selectionStateInverseToAutoStateGroup);

                    // The off branch has the same two-level shape, but its inner group holds
                    // NoFunctionId rather than a named function.
                    selectionStateInverseToAutoStateGroup.AddFunction(NoFunctionId);
                }

            }
        }

        /// <summary>
        /// Both ids are static and built once, so every instance uses the same top-level control
        /// and function group ids.
        /// </summary>
        public static ControlGroupId ManagerControlGroupId { get; } = new ControlGroupId("SelectionManagerControls", AssignerRegularity.AssignerSingleton, 0, 0);
        public static FunctionGroupId ManagerFunctionGroupId { get; } = new FunctionGroupId("SelectionManagerFunctions", AssignerRegularity.Global, 0, 0);
    }
}
