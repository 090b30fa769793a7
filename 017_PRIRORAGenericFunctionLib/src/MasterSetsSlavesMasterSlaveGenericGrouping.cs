/*
 * Groups functions so that the master pushes values to its slaves. Setting a value on this
 * function also calls SetValue on each slave with the same desired display value. Display and
 * ungrouped values pass through unchanged, so the grouping never alters what this function itself
 * shows.
 */
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    public class MasterSetsSlavesMasterSlaveGenericGrouping : MasterSlaveGenericGrouping
    {
        public MasterSetsSlavesMasterSlaveGenericGrouping
        (
            GenericFunction genericFunction,
            bool allowMultipleMasters = true,
            bool linkUngroupedToMaster = false
        )
            : base(genericFunction, allowMultipleMasters, linkUngroupedToMaster) { }

        protected override ValueEventArgs GetUngroupedValue
        (
            ValueEventArgs masterDisplayVal,
            ValueEventArgs masterDisplayValWhenGrouped,
            ValueEventArgs desiredDisplayVal,
            bool respectLockout
        )
        {
            return desiredDisplayVal;
        }

        protected override ValueEventArgs GetDisplayValue
        (
            ValueEventArgs masterDisplayVal,
            ValueEventArgs masterDisplayValWhenGrouped,
            ValueEventArgs preGroupingVal
        )
        {
            return preGroupingVal;
        }

        public override GenericFunction[] AdditionalFunctionsForSetValue(out bool setSelf)
        {
            // GenericFunction.SetValue sets these slaves first and then sets this function itself.
            setSelf = true;
            var slaveFunctions = GetSlaveFunctions();
            // Returning null when there are no slaves leaves only this function to be set.
            return slaveFunctions.Count > 0 ? slaveFunctions.ToArray() : null;
        }
    }
}
