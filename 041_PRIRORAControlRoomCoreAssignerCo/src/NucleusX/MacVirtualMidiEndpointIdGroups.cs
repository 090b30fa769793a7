/*
 * Builds the control and function groups for virtual MIDI endpoint ids. For every regular that
 * AssignerRegularityHelper.AllRegulars returns for the MacVirtualMidiInput regularity, a Source id
 * and a Destination id are added. The same two ids go in once as controls and once as functions,
 * with matching names, regularity and regular, so the two lists pair up entry for entry.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AssignerConfig.NucleusX
{
    public class MacVirtualMidiEndpointIdGroups : GroupBuilder
    {
        /// <summary>
        /// The parent ids use the Unique regularity with regular 0 and index 0. Each child id
        /// instead carries the MacVirtualMidiInput regularity and its own regular.
        /// </summary>
        public static ControlGroupId ParentControlGroupId { get; } = new ControlGroupId("MacVirtualMidiEndpointIdControlsParent", AssignerRegularity.UniqueMacVirtualMidiAssignerRegular, 0, 0);
        public static FunctionGroupId ParentFunctionGroupId { get; } = new FunctionGroupId("MacVirtualMidiEndpointIdFunctionsParent", AssignerRegularity.UniqueMacVirtualMidiAssignerRegular, 0, 0);

        protected override void BuildControlGroups()
        {
            ControlGroup parentControlGroup = new ControlGroup(ParentControlGroupId);

            // Two entries are added per regular, so N regulars give 2N controls, in the order
            // Source then Destination for each regular.
            foreach (int macVirtualMidiInputAssignerRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.MacVirtualMidiInputAssignerRegular))
            {
                parentControlGroup.AddControl(new ControlId("MidiEndpointId.Source", AssignerRegularity.MacVirtualMidiInputAssignerRegular, macVirtualMidiInputAssignerRegular, 0));
                parentControlGroup.AddControl(new ControlId("MidiEndpointId.Destination", AssignerRegularity.MacVirtualMidiInputAssignerRegular, macVirtualMidiInputAssignerRegular, 0));
            }
        }

        protected override void BuildFunctionGroups()
        {
            FunctionGroup parentFunctionGroup = new FunctionGroup(ParentFunctionGroupId);

            foreach (int macVirtualMidiInputAssignerRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.MacVirtualMidiInputAssignerRegular))
            {
                parentFunctionGroup.AddFunction(new FunctionId("MidiEndpointId.Source", AssignerRegularity.MacVirtualMidiInputAssignerRegular, macVirtualMidiInputAssignerRegular, 0));
                parentFunctionGroup.AddFunction(new FunctionId("MidiEndpointId.Destination", AssignerRegularity.MacVirtualMidiInputAssignerRegular, macVirtualMidiInputAssignerRegular, 0));
            }
        }
    }
}
