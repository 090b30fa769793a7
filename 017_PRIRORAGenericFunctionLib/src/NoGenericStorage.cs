/*
 * Storage that keeps nothing: the constructor ignores its function and StoreEvent discards values.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib {
    public class NoGenericStorage : GenericStorage {
        public NoGenericStorage(GenericFunction genericFunction) {
        }

        public override void StoreEvent(ValueEventArgs ungroupedVal, FunctionNewValueOrigin valueOrigin) {
        }
    }
}
