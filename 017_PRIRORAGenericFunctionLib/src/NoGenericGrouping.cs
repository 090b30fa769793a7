using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib {

   /// <summary>
   /// Specialised Function grouping for a function without grouping.
   /// </summary>
   public class NoGenericGrouping : GenericGrouping {
      public NoGenericGrouping(GenericFunction genericFunction)
          : base(genericFunction) {
      }

      /// <summary>
      /// Always returns the desired value
      /// </summary>
      /// <param name="desiredDisplayVal"></param>
      /// <param name="respectLockout"></param>
      /// <returns></returns>
      public override ValueEventArgs FindUngroupedVal(ValueEventArgs desiredDisplayVal, bool respectLockout = true) {
         // Without grouping, the desired display value is also the ungrouped value.
         return desiredDisplayVal;
      }

      /// <summary>
      /// Does nothing but update the GF with what it is given.
      /// </summary>
      /// <param name="ungroupedVal"></param>
      public override void ProcessGrouping(ValueEventArgs ungroupedVal) {
         // The ungrouped value is sent straight out as the output, so there are no slaves to
         // update.
         this.GenericFunction.Modify(ungroupedVal);
      }

      /// <summary>
      /// Does nothing, returns displayVal
      /// </summary>
      /// <param name="displayVal"></param>
      /// <returns></returns>
      public override ValueEventArgs ApplyUndisplayedVcaGrouping(ValueEventArgs displayVal) {
         return displayVal;
      }
   }
}
