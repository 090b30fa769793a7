/*
 * Switch assigner function that takes part in action linking. Each value its base action produces,
 * unless ignored, is also set on the linked partner's generic function.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    public class ActionLinkableSwitchGenericAssignerFunction : SwitchGenericAssignerFunction, IActionLinkable
    {
        public ActionLinkableSwitchGenericAssignerFunction(FunctionId functionId, string[] legends, GenericFunction genFunc)
            : base(functionId, legends, genFunc)
        {
        }

        public GenericAssignerFunction LinkedPartner { get; set; }

        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            // The base result is returned unchanged; when ignoreAction is true the partner is left
            // untouched.
            var newVal = base.AssignerAction(currentDisplayValue, currentUngroupedValue, linkedRawInputVal, out ignoreAction);
            if (!ignoreAction)
            {
                var linked = LinkedPartner;
                if (linked != null)
                {
                    linked.GenericFunction.SetValue(newVal);
                }
            }
            return newVal;
        }
    }
}
