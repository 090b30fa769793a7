/*
 * Turns the value objects that the master/slave grouping passes around into doubles and hands them
 * to the derived class's ApplyRelativeGrouping and RemoveRelativeGrouping. It also applies an
 * optional lockout that can refuse slave moves at certain master levels.
 */
using PRIRORA.NetworkTypes;
namespace PRIRORA.GenericFunctionLib {
   /// <summary>
   /// Shared class of network types in 'Real' domain, ie. double
   /// </summary> 
   public abstract class RealRelativeMasterSlaveGenericGrouping : MasterSlaveGenericGrouping, IHasMasterLevelGroupLockout {
      /// <summary>
      /// May be null, in which case slave moves are never blocked.
      /// </summary>
      private readonly MasterLevelGroupLockout m_masterLevelGroupLockout;

      public MasterLevelGroupLockout MasterLevelGroupLockout { get { return m_masterLevelGroupLockout; } }

      protected RealRelativeMasterSlaveGenericGrouping(RealGenericFunction realGenericFunction, MasterLevelGroupLockout masterLevelGroupLockout)
          : base(realGenericFunction, true, false) {
         m_masterLevelGroupLockout = masterLevelGroupLockout;
      }

      protected abstract double ApplyRelativeGrouping(double ungroupedSlave, double currentMaster, double masterWhenGrouped);

      protected abstract double RemoveRelativeGrouping(double groupedSlave, double currentMaster, double masterWhenGrouped);

      protected override ValueEventArgs GetUngroupedValue(ValueEventArgs masterDisplayVal, ValueEventArgs masterDisplayValWhenGrouped, ValueEventArgs desiredDisplayVal, bool respectLockout) {
         double currentMaster = ((RealValueEventArgs)masterDisplayVal).RealValue;
         // Returns null when the lockout blocks moves at the master's current level.
         // FindUngroupedVal then stops at this master and returns null, which rejects the request.
         // When respectLockout is false, as in the auto-null path of ProcessGrouping, the lockout
         // is ignored.
         return (respectLockout && m_masterLevelGroupLockout != null && m_masterLevelGroupLockout.MasterLevelBlocksSlaveMoves(currentMaster)
             ? null
             : new RealValueEventArgs(RemoveRelativeGrouping(((RealValueEventArgs)desiredDisplayVal).RealValue, currentMaster,
                 ((RealValueEventArgs)masterDisplayValWhenGrouped).RealValue)));
      }

      protected override ValueEventArgs GetDisplayValue(ValueEventArgs masterDisplayVal, ValueEventArgs masterDisplayValWhenGrouped, ValueEventArgs preGroupingVal) {
         // The casts assume that every value passed in is a RealValueEventArgs. Any other type
         // throws InvalidCastException.
         return new RealValueEventArgs(ApplyRelativeGrouping(((RealValueEventArgs)preGroupingVal).RealValue,
             ((RealValueEventArgs)masterDisplayVal).RealValue, ((RealValueEventArgs)masterDisplayValWhenGrouped).RealValue));
      }
   }
}
