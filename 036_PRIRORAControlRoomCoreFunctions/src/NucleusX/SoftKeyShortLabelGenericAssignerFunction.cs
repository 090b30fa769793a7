/*
 * Replaces the plain text output of the short-label assigner with the effective label. It runs the
 * display value through the owning SoftKeyShortLabelFunction's GetLabelToUse, so an empty user
 * label shows the current default instead.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Functions.NucleusX
{
    internal class SoftKeyShortLabelGenericAssignerFunction : TextGenericAssignerFunction
    {
        private readonly SoftKeyShortLabelFunction m_shortLabelFunction;

        public SoftKeyShortLabelGenericAssignerFunction(FunctionId functionId, string[] legends, SoftKeyShortLabelFunction shortLabelFunc)
            : base(functionId, legends, shortLabelFunc)
        {
            m_shortLabelFunction = shortLabelFunc;
        }

        public override ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal)
        {
            // Only the display value is used; the ungrouped and current values are ignored.
            string labelToUse = m_shortLabelFunction.GetLabelToUse(currentDisplayVal);

            return new TextValueEventArgs(labelToUse);
        }
    }
}
