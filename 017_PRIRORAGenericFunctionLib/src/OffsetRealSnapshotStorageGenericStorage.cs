using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib {
    public class OffsetRealSnapshotStorageGenericStorage : ScalableRealSnapshotStorageGenericStorage {
        public OffsetRealSnapshotStorageGenericStorage(RealGenericFunction genericFunction, AutoSection autoSection, bool? dynamicallyAutomateValue = null)
            : base(genericFunction, autoSection, dynamicallyAutomateValue) {
        }


        // Scaling don't make sense for offset functions, but it seems to barf without this being there. Crossfades or something.
        public override double ScaleValue(double originalStartValue, double originalEndValue, double scaleFraction = 1, double? newStartValue = null) {
            return (newStartValue ?? originalStartValue) + (originalEndValue - originalStartValue) * scaleFraction;
        }
    }
}
