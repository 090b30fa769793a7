/*
 * Makes the short label's outputs show the resolved label instead of the raw custom text, by
 * passing the display value through GetLabelToUse.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Functions.Common
{
    internal class SoftKeyShortLabelGenericAssignerFunction : TextGenericAssignerFunction
    {
        private readonly SoftKeyShortLabelFunction m_shortLabelFunction;

        public SoftKeyShortLabelGenericAssignerFunction(FunctionId functionId, string[] legends,
            SoftKeyShortLabelFunction shortLabelFunc) : base(functionId, legends, shortLabelFunc)
        {
            m_shortLabelFunction = shortLabelFunc;
        }

        /// <summary>
        /// Only the display value is used; an empty custom text on display comes out as the current
        /// default label.
        /// </summary>
        public override ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal,
            ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal)
        {
            return new TextValueEventArgs(m_shortLabelFunction.GetLabelToUse(currentDisplayVal));
        }
    }
}
