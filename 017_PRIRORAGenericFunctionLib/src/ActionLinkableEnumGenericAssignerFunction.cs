/*
 * Enum assigner function that, after the base action has computed a new value, pushes that same
 * value into its linked partner's generic function.
 */
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib
{
    public class ActionLinkableEnumGenericAssignerFunction<TEnum> : EnumGenericAssignerFunction<TEnum>, IActionLinkable where TEnum : struct
    {
        public ActionLinkableEnumGenericAssignerFunction(FunctionId functionId, string[] legends, EnumGenericFunction<TEnum> genFunc, DisplayAs displayAs = DisplayAs.EnumList)
            : base(functionId, legends, genFunc, displayAs)
        {
        }

        public GenericAssignerFunction LinkedPartner { get; set; }

        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            var newVal = base.AssignerAction(currentDisplayValue, currentUngroupedValue, linkedRawInputVal, out ignoreAction);
            // The partner is updated only when the base did not set ignoreAction; the value
            // returned is the same either way.
            if (!ignoreAction)
            {
                // Read once into a local so that the null check and the SetValue call see the same
                // partner even if LinkedPartner is reassigned meanwhile.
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
