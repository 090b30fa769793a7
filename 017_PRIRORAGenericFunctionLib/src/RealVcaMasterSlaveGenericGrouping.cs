/*
 * VCA-style grouping of real values, in which a master adds its display value to a slave. In
 * show-offset mode, the slave's display already includes the master, so the grouping adds and
 * removes the offset. Otherwise the display is left alone and AddUndisplayedVcaOffset adds the
 * master later, through ApplyUndisplayedVcaGrouping. Masters marked DisabledAsVcaMaster have their
 * offset cancelled. AutoNullMasterAssignments adjusts the slave's ungrouped value when a master is
 * added or removed.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.GenericFunctionLib {
   /// <summary>
   /// Shared class of network types in 'Real' domain, ie. double
   /// </summary> 
   public class RealVcaMasterSlaveGenericGrouping : MasterSlaveGenericGrouping, IHasMasterLevelGroupLockout {
      private readonly MasterLevelGroupLockout m_masterLevelGroupLockout;

      /// <summary>
      /// Read only by SlaveUngroupedValueRequiredByGroupChange, so it takes effect at the next
      /// AddMaster with preserveValue, or at the next RemoveMaster.
      /// </summary>
      public bool AutoNullMasterAssignments { get; set; } // Indicates this RealVcaMasterSlaveGenericGrouping will attempt to AutoNull Slave values to keep the the Slave from moving

      public MasterLevelGroupLockout MasterLevelGroupLockout { get { return m_masterLevelGroupLockout; } }

      private bool m_slaveShowsMasterOffset = false;
      private bool m_disabledAsVcaMaster = false;
      public bool DisabledAsVcaMaster { get { return m_disabledAsVcaMaster; } }

      public RealVcaMasterSlaveGenericGrouping(RealGenericFunction realGenericFunction, bool slaveShowsMasterOffsetMode, MasterLevelGroupLockout masterLevelGroupLockout = null)
          : base(realGenericFunction, true, false) {
         m_disabledAsVcaMaster = false;
         m_masterLevelGroupLockout = masterLevelGroupLockout;
         m_slaveShowsMasterOffset = slaveShowsMasterOffsetMode;
      }

      /// <summary>
      /// When refreshDisplayValue is false, outputs keep the old mode until something else
      /// refreshes them.
      /// </summary>
      public void SetSlaveShowsMasterOffsetMode(bool slaveShowsMasterOffset, bool refreshDisplayValue = true) {
         m_slaveShowsMasterOffset = slaveShowsMasterOffset;
         if (refreshDisplayValue) {
            GenericFunction.RefreshOutputs();
         }
      }

      public void SetDisabledAsVcaMaster(bool disabledAsVcaMaster) {
         m_disabledAsVcaMaster = disabledAsVcaMaster;
         GenericFunction.RefreshOutputs();
      }

      protected override ValueEventArgs GetUngroupedValue(ValueEventArgs masterDisplayVal,
          ValueEventArgs masterDisplayValWhenGrouped, ValueEventArgs desiredDisplayVal, bool respectLockout) {

         RealValueEventArgs currentMaster = (RealValueEventArgs)masterDisplayVal;
         RealValueEventArgs currentSlave = (RealValueEventArgs)desiredDisplayVal;

         // In show-offset mode, a desired display of 3 with the master at -5 is stored as an
         // ungrouped value of 8. The lockout can refuse this by returning null.
         if (m_slaveShowsMasterOffset) {
            return (respectLockout && m_masterLevelGroupLockout != null && m_masterLevelGroupLockout.MasterLevelBlocksSlaveMoves(currentMaster.RealValue)
                ? null
                : new RealValueEventArgs(currentSlave.RealValue - currentMaster.RealValue));
         } else {
            return currentSlave;
         }
      }

      protected override ValueEventArgs GetDisplayValue(ValueEventArgs masterDisplayVal, ValueEventArgs masterDisplayValWhenGrouped, ValueEventArgs preGroupingVal) {
         RealValueEventArgs masterVcaVal = (RealValueEventArgs)masterDisplayVal;
         RealValueEventArgs preGroupingRVEA = (RealValueEventArgs)preGroupingVal;

         // This is the inverse of GetUngroupedValue: an ungrouped 8 with the master at -5 displays
         // 3.
         if (m_slaveShowsMasterOffset) {
            return AddVcaOffset(masterVcaVal, preGroupingRVEA);
         } else {
            return preGroupingVal;
         }
      }

      private RealValueEventArgs AddVcaOffset(RealValueEventArgs masterDisplayVal, RealValueEventArgs displayVal) {
         return new RealValueEventArgs(displayVal.RealValue + masterDisplayVal.RealValue);
      }

      protected override ValueEventArgs AddUndisplayedVcaOffset(GenericFunction masterGenericFunction, ValueEventArgs displayVal) {
         RealValueEventArgs realDisplayVal = (RealValueEventArgs)displayVal;
         ValueEventArgs masterAddedValEa;

         // A disabled master's undisplayed effect is cancelled. In show-offset mode, the master's
         // own ungrouped value is subtracted.
         if (masterGenericFunction.GenericGrouping is RealVcaMasterSlaveGenericGrouping vcaGrouping && vcaGrouping.DisabledAsVcaMaster) {
            if (m_slaveShowsMasterOffset) {
               // This will cancel out the undisplayed VCA Grouping effects coming from the master group
               RealValueEventArgs masterOffset = (RealValueEventArgs)masterGenericFunction.CurrentUngroupedValue;
               masterAddedValEa = AddVcaOffset(new RealValueEventArgs(masterOffset.RealValue * -1), realDisplayVal);
            } else {
               // In this case we are unchanged - the offset has been added to return this inputs anticipated output 'as if' it was grouped
               masterAddedValEa = realDisplayVal;
            }
         } else {
            // This branch handles a master that is still enabled. In show-offset mode the master
            // is already part of the display, so the value passes unchanged. Otherwise the
            // master's display value is added here.
            if (m_slaveShowsMasterOffset) {
               // The display value has already had the master offset removed (to record the ungrouped value). Therefore we need nothing done.
               masterAddedValEa = displayVal;
            } else {
               RealValueEventArgs masterDisplayVal = (RealValueEventArgs)masterGenericFunction.CurrentDisplayValue;
               // Add the display value of the Master
               masterAddedValEa = AddVcaOffset(masterDisplayVal, realDisplayVal);
            }
         }

         return masterAddedValEa;
      }

      protected override ValueEventArgs SlaveUngroupedValueRequiredByGroupChange(GroupingAction action, ValueEventArgs masterVal, ValueEventArgs slaveUngroupedVal) {
         // With auto-null on, adding a master at -6 to a slave whose ungrouped value is 0 stores
         // 6, so the slave does not move. Removing that master adds -6 back, returning the value
         // to 0. With auto-null off, this returns null and nothing is stored.
         return AutoNullMasterAssignments
                    ? new RealValueEventArgs
                      (((RealValueEventArgs)slaveUngroupedVal).RealValue
                       - (double)(action == GroupingAction.Add ? ((RealValueEventArgs)masterVal).RealValue : -((RealValueEventArgs)masterVal).RealValue))
                    : null;
      }
   }
}
