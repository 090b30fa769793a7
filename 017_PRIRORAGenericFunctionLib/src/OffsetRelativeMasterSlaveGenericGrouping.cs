/*
 * Makes a real-valued slave follow each master by the amount the master has moved since grouping.
 * Moving the master from -10 to -4 adds 6 to the slave's displayed value.
 */
using System.Diagnostics;

namespace PRIRORA.GenericFunctionLib {
   using NetworkTypes;

   /// <summary>
   /// Simple GenericGroup that has masters and may be a master for others.
   /// Uses relative grouping.
   /// </summary>
   public class OffsetRelativeMasterSlaveGenericGrouping : RealRelativeMasterSlaveGenericGrouping {
      public OffsetRelativeMasterSlaveGenericGrouping(RealGenericFunction realGenericFunction, MasterLevelGroupLockout masterLevelGroupLockout = null)
          : base(realGenericFunction, masterLevelGroupLockout) {
      }

      protected override double ApplyRelativeGrouping(double ungroupedSlave, double currentMaster, double masterWhenGrouped) {
         // For example, an ungrouped slave of 2 with the master at -4, grouped at -10, displays 8.
         double masterOffsetFromStart = currentMaster - masterWhenGrouped;
         return ungroupedSlave + masterOffsetFromStart;
      }

      protected override double RemoveRelativeGrouping(double groupedSlave, double currentMaster, double masterWhenGrouped) {
         double masterOffsetFromStart = currentMaster - masterWhenGrouped;
         // An infinite offset would make the subtraction meaningless. In that case the master's
         // value at grouping time is returned in place of a slave value.
         if (double.IsInfinity(masterOffsetFromStart)) {
            s_trace.TraceEvent(TraceEventType.Warning, 0, "OffsetRelativeMasterSlaveGenericGrouping.RemoveRelativeGrouping trapped infinity value for {0}.", this.GenericFunction.GenericAssignerFunction.Id);
            return masterWhenGrouped;
         }

         // This is the inverse of ApplyRelativeGrouping: a displayed 8 with an offset of 6 gives
         // back 2.
         return groupedSlave - masterOffsetFromStart;
      }
   }
}
