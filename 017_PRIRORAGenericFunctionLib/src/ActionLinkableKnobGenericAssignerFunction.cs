/*
 * Knob assigner function that takes part in action linking. Its constructor forwards to the knob
 * base with double.NaN for the two arguments between scale and travelMultiplier and with
 * LinkBehaviour.Auto fixed. Its AssignerAction copies each result the base does not ignore into
 * the partner's generic function.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    public class ActionLinkableKnobGenericAssignerFunction : KnobGenericAssignerFunction, IActionLinkable
    {
        public ActionLinkableKnobGenericAssignerFunction(FunctionId functionId, DisplayAs displayAs, string[] legends, RealGenericFunction genFunc, bool inverted = false, ScaleType scale = ScaleType.Linear, double travelMultiplier = 1.0, DisplayUnits displayUnits = DisplayUnits.None)
            : base(functionId, displayAs, legends, genFunc, inverted, scale, double.NaN, double.NaN, travelMultiplier, displayUnits, LinkBehaviour.Auto)
        {
        }

        public GenericAssignerFunction LinkedPartner { get; set; }

        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            var newVal = base.AssignerAction(currentDisplayValue, currentUngroupedValue, linkedRawInputVal, out ignoreAction);
            if (!ignoreAction)
            {
                var linked = LinkedPartner;
                if (linked != null)
                {
                    // The partner's generic function gets the value after this knob's own
                    // processing, through SetValue rather than through the partner's
                    // AssignerAction.
                    linked.GenericFunction.SetValue(newVal);
                }
            }
            return newVal;
        }
    }
}
