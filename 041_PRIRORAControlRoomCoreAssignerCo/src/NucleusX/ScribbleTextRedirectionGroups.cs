/*
 * Builds two trees of assigner groups with the same layout, one of controls and one of functions,
 * for redirecting scribble-strip labels. Each tree has one root, a group for every layer regular,
 * and under each layer a group for every virtual MIDI port that the mapper assigns to that layer.
 * Each port group holds ten per-port entries plus a nested strip group with four entries for every
 * DAW channel on that port. BuildControlGroups and BuildFunctionGroups walk the same layers and
 * ports, so both trees keep the same shape; only the entry names differ.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.ControlRoomCore.Daw;

namespace PRIRORA.ControlRoomCore.AssignerConfig.NucleusX
{
    public class ScribbleTextRedirectionGroups : GroupBuilder
    {
        /// <summary>
        /// Static, so other code can reach the two root groups by id without an instance of this
        /// builder.
        /// </summary>
        public static ControlGroupId ParentControlGroupId { get; } = new ControlGroupId("ScribbleRedirectionControls", AssignerRegularity.Unspecified);
        public static FunctionGroupId ParentFunctionGroupId { get; } = new FunctionGroupId("ScribbleRedirectionFunctions", AssignerRegularity.Unspecified);
        protected override void BuildControlGroups()
        {
            var parentGroup = new ControlGroup(ParentControlGroupId);

            // Every layer regular gets its own group, even when the mapper returns no ports for
            // that layer.
            foreach (var layer in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Layer))
            {
                var dawGroup = new ControlGroup("LayerScribbleRedirectionControls", AssignerRegularity.Layer, layer, 0);
                parentGroup.AddControlGroup(dawGroup);
                // The ports come from the layer mapper, so how many port groups a layer gets
                // depends entirely on the range it returns for that layer.
                foreach (var port in LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayer(layer))
                {
                    BuildRoutingStatusControlGroup(dawGroup, port);
                }
            }
        }

        protected override void BuildFunctionGroups()
        {
            var parentGroup = new FunctionGroup(ParentFunctionGroupId);

            // Walks the same layers and ports as BuildControlGroups, so the function tree matches
            // the control tree group for group.
            foreach (var layer in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Layer))
            {
                var dawGroup = new FunctionGroup("LayerScribbleRedirectionFunctions", AssignerRegularity.Layer, layer, 0);
                parentGroup.AddFunctionGroup(dawGroup, null);
                foreach (var port in LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayer(layer))
                {
                    BuildRoutingStatusFunctionGroup(dawGroup, port);
                }
            }
        }

        void BuildRoutingStatusControlGroup(ControlGroup layerGroup, int portRegular)
        {
            // Each port group is tagged with the port regular, so the same names repeat once per
            // port without clashing.
            var controlGroup = new ControlGroup("LabelRedirectionControls", AssignerRegularity.DawControlPort, portRegular, 0);
            layerGroup.AddControlGroup(controlGroup);
            // These ten controls have no regularity or index, so each port group gets exactly one
            // of each.
            controlGroup.AddControl("LabelRedirect.SendA", null, null, null);
            controlGroup.AddControl("LabelRedirect.SendB", null, null, null);
            controlGroup.AddControl("LabelRedirect.SendC", null, null, null);
            controlGroup.AddControl("LabelRedirect.SendD", null, null, null);
            controlGroup.AddControl("LabelRedirect.SendE", null, null, null);
            controlGroup.AddControl("LabelRedirect.Monitor", null, null, null);
            controlGroup.AddControl("LabelRedirect.AutoMode", null, null, null);
            controlGroup.AddControl("LabelRedirect.Groups", null, null, null);
            controlGroup.AddControl("LabelRedirect.Alt", null, null, null);
            controlGroup.AddControl("LabelRedirect.SelAssign", null, null, null);


            // The strip group takes the same port regularity and regular as its parent, while its
            // controls below are indexed by channel.
            var channelGroup = new ControlGroup("LabelRedirectionStripControls", AssignerRegularity.DawControlPort, portRegular, 0);
            controlGroup.AddControlGroup(channelGroup);
            // Four controls per channel: if the port yields eight channel regulars, this group
            // ends up with 32 controls.
            foreach (var chan in RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(portRegular))
            {
                channelGroup.AddControl("LabelRedirect.TrackLabel", AssignerRegularity.DawControlChan, chan,  0);
                channelGroup.AddControl("LabelRedirect.VPotLeds", AssignerRegularity.DawControlChan, chan,  0);
                channelGroup.AddControl("LabelRedirect.AutoStatus", AssignerRegularity.DawControlChan, chan,  0);
                channelGroup.AddControl("LabelRedirect.VSelect", AssignerRegularity.DawControlChan, chan,  0);
            }
        }

        void BuildRoutingStatusFunctionGroup(FunctionGroup layerGroup, int portRegular)
        {
            var functionGroup = new FunctionGroup("LabelRedirectionFunctions", AssignerRegularity.DawControlPort, portRegular, 0);
            layerGroup.AddFunctionGroup(functionGroup, null);
            // The ten per-port functions appear in the same order as the ten per-port controls in
            // BuildRoutingStatusControlGroup.
            functionGroup.AddFunction("SendA", null, null, null);
            functionGroup.AddFunction("SendB", null, null, null);
            functionGroup.AddFunction("SendC", null, null, null);
            functionGroup.AddFunction("SendD", null, null, null);
            functionGroup.AddFunction("SendE", null, null, null);
            functionGroup.AddFunction("GroupMonitor", null, null, null);
            functionGroup.AddFunction("AutoStatus", null, null, null);
            functionGroup.AddFunction("GroupStatus", null, null, null);
            functionGroup.AddFunction("EdAlt", null, null, null);
            functionGroup.AddFunction("SelectAssignMode", null, null, null);

            var channelGroup = new FunctionGroup("LabelRedirectionStripFunctions", AssignerRegularity.DawControlPort, portRegular, 0);
            functionGroup.AddFunctionGroup(channelGroup, null);
            // The same channel regulars as the control strip group, so each channel gets four
            // functions to match its four controls.
            foreach (var chan in RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(portRegular))
            {
                channelGroup.AddFunction("PathLabel", AssignerRegularity.DawControlChan, chan, 0);
                channelGroup.AddFunction("VPot", AssignerRegularity.DawControlChan, chan, 0);
                channelGroup.AddFunction("AutoSw", AssignerRegularity.DawControlChan, chan, 0);
                channelGroup.AddFunction("VSel", AssignerRegularity.DawControlChan, chan, 0);
            }
        }
    }
}
