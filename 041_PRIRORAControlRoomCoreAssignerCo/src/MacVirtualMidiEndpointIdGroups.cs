/*
 * Declares one source entry and one destination entry for each MIDI port regular, as both controls
 * and functions. They sit under the parent ids that ControlRoomGroupCreator builds and pairs only
 * on macOS.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    /// <summary>
    /// Used on macs to request a fixed virtual midi port name
    /// </summary>
    public class MacVirtualMidiEndpointIdGroups : GroupBuilder
    {
        /// <summary>
        /// The control parent id carries Global regularity, while the function parent id is created
        /// from its name alone.
        /// </summary>
        public static ControlGroupId ParentControlGroupId { get; } = new ControlGroupId("MacVirtualMidiEndpointIdControlsParent", AssignerRegularity.Global);
        public static FunctionGroupId ParentFunctionGroupId { get; } = new FunctionGroupId("MacVirtualMidiEndpointIdFunctionsParent");


        protected override void BuildControlGroups()
        {
            var group = new ControlGroup(ParentControlGroupId);
            // Both loops walk the same MidiPort regulars and use the same two names, so the
            // control group and the function group hold matching entries. With n port regulars,
            // each group gets 2n entries.
            foreach (var regular in AssignerRegularity.MidiPort.AllRegulars())
            {
                group.AddControl(new ControlId("MidiEndpointId.Source", AssignerRegularity.MidiPort, regular));
                group.AddControl(new ControlId("MidiEndpointId.Destination", AssignerRegularity.MidiPort, regular));
            }
        }
        
        protected override void BuildFunctionGroups()
        {
            var group = new FunctionGroup(ParentFunctionGroupId);
            foreach (var regular in AssignerRegularity.MidiPort.AllRegulars())
            {
                group.AddFunction(new FunctionId("MidiEndpointId.Source", AssignerRegularity.MidiPort, regular));
                group.AddFunction(new FunctionId("MidiEndpointId.Destination", AssignerRegularity.MidiPort, regular));
            }
        }
    }
}
