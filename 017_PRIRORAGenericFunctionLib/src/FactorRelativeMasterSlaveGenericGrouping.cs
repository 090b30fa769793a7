using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    public class FactorRelativeMasterSlaveGenericGrouping : RealRelativeMasterSlaveGenericGrouping
    {
        /// <summary>
        /// Factor based relative master/slave grouping (GFnMasterSlaveProportional)
        /// </summary>
        /// <param name="realGenericFunction">The function(s) that will be controlled</param>
        /// <param name="masterLevelGroupLockout">Optional Master Lockout functionality</param>
        public FactorRelativeMasterSlaveGenericGrouping(RealGenericFunction realGenericFunction, MasterLevelGroupLockout masterLevelGroupLockout = null)
            : base(realGenericFunction, masterLevelGroupLockout)
        { }

        /// <summary>
        /// Example: slave 2, master now 6 and 3 when grouped gives factor 2, so the result is 4.
        /// </summary>
        protected override double ApplyRelativeGrouping(double ungroupedSlave, double currentMaster, double masterWhenGrouped)
        {
            // Scaling factor new:ungrouped master.  Should usually be ~1
            var factor = currentMaster / masterWhenGrouped;

            // Apply factor to the result.
            return ungroupedSlave * factor;
        }

        /// <summary>
        /// The inverse of ApplyRelativeGrouping: 4 with factor 2 gives back 2.
        /// </summary>
        protected override double RemoveRelativeGrouping(double groupedSlave, double currentMaster, double masterWhenGrouped)
        {
            // Scaling factor new:ungrouped master.  Should usually be ~1
            var factor = currentMaster / masterWhenGrouped;

            // Apply factor to the result.
            return groupedSlave / factor;
        }
    }
}
