/*
 * Makes a slave function follow a single master. While not suspended, the slave displays the
 * master's display value, and any value set on the slave is sent to the master instead of to
 * itself. The slave then updates when the master does. When the slave is suspended or has no
 * master, it displays and sets its own pre-grouping value.
 */
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib
{
    public class LinkToMasterSlaveGenericGrouping : MasterSlaveGenericGrouping
    {
        public LinkToMasterSlaveGenericGrouping(GenericFunction genericFunction)
            : base(genericFunction, false, true) { }

        /// <summary>
        /// Desired display values pass through unchanged, because this slave copies the master's
        /// display rather than scaling against it.
        /// </summary>
        protected override ValueEventArgs GetUngroupedValue
        (
            ValueEventArgs masterDisplayVal,
            ValueEventArgs masterDisplayValWhenGrouped,
            ValueEventArgs desiredDisplayVal,
            bool respectLockout
        ) { return desiredDisplayVal; }

        protected override ValueEventArgs GetDisplayValue
        (
            ValueEventArgs masterDisplayVal,
            ValueEventArgs masterDisplayValWhenGrouped,
            ValueEventArgs preGroupingVal
        )
        {
            // Example: the master shows 0.8 and the slave's own value is 0.3. The slave displays
            // 0.8 while linked and 0.3 while suspended.
            return !SuspendAsSlave ? masterDisplayVal : preGroupingVal;
        }

        public override GenericFunction[] AdditionalFunctionsForSetValue(out bool setSelf)
        {
            GenericFunction[] additionalFunctionsForSetVal = null;
            var masterFunctions = GetMasterFunctions();
            // With more than one master, only the assert reports it, and every master would still
            // be returned and set.
            PriroraAssert.Assert(masterFunctions.Count <= 1, "LinkToMasterSlaveGenericGrouping.AdditionalFunctionsForSetValue: Link to groups don't support multiple masters...");

            if (masterFunctions.Count > 0 && !SuspendAsSlave)
            {
                additionalFunctionsForSetVal = masterFunctions.ToArray();
                setSelf = false;    // No need to set self - it's updated anyway as part of the call to set master directly with the same linked value as SetMaster will receive
            }
            else
            {
                setSelf = true;     // Only use this function to set itself
            }
            return additionalFunctionsForSetVal;
        }
    }
}
