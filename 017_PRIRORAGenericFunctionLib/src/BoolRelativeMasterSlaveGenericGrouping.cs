/*
 * Combines a boolean slave with its master by ORing them for display: the slave shows its own
 * pre-grouping state ORed with the master's state. A true master therefore shows the slave as
 * true, and a false master leaves the slave's own state visible. A desired display value is kept
 * unchanged as the ungrouped value, so what the user sets is stored as-is.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    public class BoolRelativeMasterSlaveGenericGrouping : MasterSlaveGenericGrouping
    {
        /// <summary>
        /// Bool GFnMasterSlaveProportional.  Subclass can implement
        /// GetDisplayValue and GetUngroupedValue to use different algorithm
        /// </summary>
        /// <param name="boolGenericFunction"></param>
        public BoolRelativeMasterSlaveGenericGrouping(BoolGenericFunction boolGenericFunction)
            : base(boolGenericFunction, true) { }

        protected override ValueEventArgs GetUngroupedValue
        (
            ValueEventArgs masterDisplayVal,
            ValueEventArgs masterDisplayValWhenGrouped,
            ValueEventArgs desiredDisplayVal,
            bool respectLockout
        )
        {
            // Master state and lockout are ignored here, because the OR is applied only on the
            // display side.
            return desiredDisplayVal;
        }

        protected override ValueEventArgs GetDisplayValue
        (
            ValueEventArgs masterDisplayVal,
            ValueEventArgs masterDisplayValWhenGrouped,
            ValueEventArgs preGroupingVal
        )
        {
            // Both master and pre-grouping values must be BoolValueEventArgs, or the as-cast
            // yields null and BoolValue throws. For example, pre false with master true displays
            // true, and pre true with master false displays true.
            var masterBoolValue = (masterDisplayVal as BoolValueEventArgs).BoolValue;

            // If master is false the state will not change.
            return BoolValueEventArgs.GetBoolValueEventArgs((preGroupingVal as BoolValueEventArgs).BoolValue | masterBoolValue);
        }
    }
}
