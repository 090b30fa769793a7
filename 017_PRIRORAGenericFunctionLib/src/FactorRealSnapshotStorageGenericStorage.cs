using PRIRORA.NetworkTypes;

using System;

namespace PRIRORA.GenericFunctionLib {
   /// <summary>
   /// A RealSnapshotStorageGenericStorage that scales by ratio (% of max/min range multiplied) instead of by adding.
   /// </summary>
   public class FactorRealSnapshotStorageGenericStorage : ScalableRealSnapshotStorageGenericStorage {
      public FactorRealSnapshotStorageGenericStorage(RealGenericFunction genericFunction, AutoSection autoSection, bool? dynamicallyAutomateValue = default(bool?))
          : base(genericFunction, autoSection, dynamicallyAutomateValue) {
      }

      public override double ScaleValue(double originalStartValue, double originalEndValue, double scaleFraction = 1.0, double? newStartValue = default(double?)) {
         // Geometric interpolation: start 1 and end 4 at fraction 0.5 gives 2. A start value of
         // zero makes the ratio infinite or NaN.
         return (newStartValue ?? originalStartValue) * Math.Pow(originalEndValue / originalStartValue, scaleFraction);
      }
   }
}
