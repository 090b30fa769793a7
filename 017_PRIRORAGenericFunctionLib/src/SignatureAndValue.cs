/*
 * Immutable signature and value pair returned by MigrateData and merged by the migration manager.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib {
    public class SignatureAndValue {
        public SignatureAndValue(string sig, ValueEventArgs val) {
            Signature = sig;
            Value = val;
        }
        public string Signature { get; }
        public ValueEventArgs Value { get; }
    }
}
