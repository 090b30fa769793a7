/*
 * Builds a tree of send-active groups, with one branch per layer and, inside each layer, one per
 * virtual MIDI port that the layer maps to. Each port group holds a select-assign entry and a
 * child strip group with two entries for each channel of that port. The control tree and the
 * function tree are built the same way with different entry names, so SendActive.SelectAssign
 * matches SelectAssignMode, SendActive.VPotLeds matches VPot and SendActive.TrackLabel matches
 * PathLabel. ControlRoomGroupCreator.AssignGroups pairs the two parent ids.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    public class SendActiveGroups : GroupBuilder
    {
        protected override void BuildControlGroups()
        {
            var parent = new ControlGroup(ParentControlGroupId);
            
            foreach (var layerRegular in AssignerRegularity.Layer.AllRegulars())
            {
                var layerGroup = new ControlGroup("LayerSendActiveControls", AssignerRegularity.Layer, layerRegular);
                parent.AddControlGroup(layerGroup);
            
                // The port range comes from the layer, so different layers can hold different
                // numbers of port groups.
                foreach (var portRegular in LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForDaw(layerRegular))
                {
                    BuildSendActiveControlGroup(layerGroup, portRegular);
                }
            }
        }

        protected override void BuildFunctionGroups()
        {
            var parent = new FunctionGroup(ParentFunctionGroupId);
            
            foreach (var layerRegular in AssignerRegularity.Layer.AllRegulars())
            {
                var layerGroup = new FunctionGroup("LayerSendActiveFunctions", AssignerRegularity.Layer, layerRegular);
                parent.AddFunctionGroup(layerGroup);

                foreach (var portRegular in LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForDaw(layerRegular))
                {
                    BuildSendActiveFunctionGroup(layerGroup, portRegular);
                }
            }
        }

        private void BuildSendActiveControlGroup(ControlGroup layerGroup, int portRegular)
        {
            // The port group and its strip group share the DawControlMidiPort regularity and the
            // same port regular; only their names tell them apart.
            var portGroup = new ControlGroup("PortSendActiveControls", AssignerRegularity.DawControlMidiPort, portRegular);
            layerGroup.AddControlGroup(portGroup);
            
            portGroup.AddControl("SendActive.SelectAssign");
            
            var stripGroup = new ControlGroup("PortSendActiveStripControls", AssignerRegularity.DawControlMidiPort, portRegular);
            portGroup.AddControlGroup(stripGroup);

            // The strips are the channel regulars that belong to this port, and each one is added
            // under Channel regularity rather than under the port's regularity.
            foreach (var stripRegular in portRegular.GetPerDawChanRegularsForDawControlMidiPort())
            {
                stripGroup.AddControl("SendActive.VPotLeds", AssignerRegularity.Channel, stripRegular);
                stripGroup.AddControl("SendActive.TrackLabel", AssignerRegularity.Channel, stripRegular);
            }
        }
        
        private void BuildSendActiveFunctionGroup(FunctionGroup layerGroup, int portRegular)
        {
            var portGroup = new FunctionGroup("PortSendActiveFunctions", AssignerRegularity.DawControlMidiPort, portRegular);
            layerGroup.AddFunctionGroup(portGroup);
            
            portGroup.AddFunction("SelectAssignMode");
            
            var stripGroup = new FunctionGroup("PortSendActiveStripFunctions", AssignerRegularity.DawControlMidiPort, portRegular);
            portGroup.AddFunctionGroup(stripGroup);

            // These are the same channel regulars as on the control side, so each strip's VPot and
            // PathLabel line up with its VPotLeds and TrackLabel controls.
            foreach (var stripRegular in portRegular.GetPerDawChanRegularsForDawControlMidiPort())
            {
                stripGroup.AddFunction("VPot", AssignerRegularity.Channel, stripRegular);
                stripGroup.AddFunction("PathLabel", AssignerRegularity.Channel, stripRegular);
            }
        }
        
        public static ControlGroupId ParentControlGroupId { get; } = new ControlGroupId("SendActiveControlsParent");
        public static FunctionGroupId ParentFunctionGroupId { get; } = new FunctionGroupId("SendActiveFunctionsParent");
    }
}
