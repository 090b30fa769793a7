using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib {

   /// <summary>
   /// A MasterSlaveGenericGrouping that has no effect on the function.  Useful for link group fields.
   /// </summary>
   public class NoGroupingMasterSlaveGenericGrouping : MasterSlaveGenericGrouping {
      /// <summary>
      /// Several masters are allowed and nothing is linked, so only membership is tracked while
      /// values pass through unchanged.
      /// </summary>
      public NoGroupingMasterSlaveGenericGrouping(GenericFunction genericFunction)
          : base(genericFunction, true, false) {
      }

      protected override ValueEventArgs GetUngroupedValue(ValueEventArgs masterDisplayVal, ValueEventArgs masterDisplayValWhenGrouped, ValueEventArgs desiredDisplayVal, bool respectLockout) {
         return desiredDisplayVal;
      }

      protected override ValueEventArgs GetDisplayValue(ValueEventArgs masterDisplayVal, ValueEventArgs masterDisplayValWhenGrouped, ValueEventArgs preGroupingVal) {
         return preGroupingVal;
      }
   }
}
