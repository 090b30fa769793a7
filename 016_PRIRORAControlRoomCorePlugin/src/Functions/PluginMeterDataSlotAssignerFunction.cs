/*
 * An assigner function that stands for a meter data slot: the regular number passed to the
 * constructor is kept as the slot. Any input is rejected through an assertion, and SendValue
 * pushes the slot number to the attached displays as an integer value.
 */
using PRIRORA.UtilsLib;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Plugin.Functions
{
    public class PluginMeterDataSlotAssignerFunction : AssignerFunction
    {
        public int AssignedMeterDataSlot { get; }

        protected PluginMeterDataSlotAssignerFunction(string name, AssignerRegularity regularity,
            int regular, int index, DisplayAs displayAs = DisplayAs.Unknown, OutputValidity outputValid = OutputValidity.Always) 
            : base(name, regularity, regular, index, displayAs, null, InputValidity.Always, outputValid)
        {
            AssignedMeterDataSlot = regular;
        }

        protected internal override void Input(ValueEventArgs e)
        {
            PriroraAssert.Assert(false,"PluginMeterDataSlotAssignerFunction received unexpected input.");
        }

        public void SendValue()
        {
            SendToDisplays(new IntValueEventArgs(AssignedMeterDataSlot));
        }
    }
}
