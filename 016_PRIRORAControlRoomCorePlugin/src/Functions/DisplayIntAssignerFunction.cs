/*
 * An int function that takes any int value and passes every input straight to its displays as
 * single-line text, valid for input and output from the start.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Plugin.Functions
{
    public class DisplayIntAssignerFunction : IntAssignerFunction
    {
        public DisplayIntAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
                                          IntValueEventArgs initVal = null)
            : base(name, regularity, regular, index, DisplayAs.SingleLineText, initVal, int.MinValue, int.MaxValue,
                   InputValidity.Valid, OutputValidity.Valid)
        {
        }

        protected override void IntInput(IntValueEventArgs e)
        {
            SendToDisplays(e);
        }
    }
}
