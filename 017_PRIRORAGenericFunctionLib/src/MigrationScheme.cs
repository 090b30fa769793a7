using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.GenericFunctionLib {
    /// <summary>
    /// For a given scheme, holds the data for the memento save signatures that are now obsolete, the expected new function signatures that might contain
    /// migrated values, and the range of file version numbers this scheme is suited to migrate from.
    /// </summary>
    public abstract class MigrationScheme {
        /// <summary>
        /// Defines one rename case: which old saved signatures it can read, which new functions it
        /// fills, and the inclusive range of memento versions it accepts.
        /// </summary>
        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MigrationScheme", SourceLevels.Information);

        public IReadOnlyList<string> ObsoleteMementoDataSignatures { get; protected set; }
        public IReadOnlyList<string> ExpectedNewFunctionSignatures { get; protected set; }

        public int LowestMementoVersion { get; protected set; }
        public int HighestMementoVersion { get; protected set; }

        public abstract string Name { get; }

        /// <summary>
        /// Obsolete saved signature to the function that takes its value; null for schemes that
        /// write their own MigrateData.
        /// </summary>
        private readonly Dictionary<string, FunctionId> m_migrationScheme;

        protected MigrationScheme() {
        }

        /// <summary>
        /// A scheme given as old signature to new function: the old signatures are the obsolete
        /// ones, the new functions' signatures the expected ones, and MigrateData passes each value
        /// through UpgradeValue.
        /// </summary>
        protected MigrationScheme(Dictionary<string, FunctionId> migrationScheme) {
            m_migrationScheme = migrationScheme;
            ObsoleteMementoDataSignatures = migrationScheme.Keys.ToList();
            ExpectedNewFunctionSignatures = migrationScheme.Values.Select(id => id.SignatureString()).ToList();
        }

        /// <summary>
        /// Gives the value the new function takes for an old one; false leaves the new function
        /// without a migrated value.
        /// </summary>
        public virtual bool UpgradeValue(ValueEventArgs oldValue, FunctionId newFuncId, out ValueEventArgs newValue) {
            newValue = oldValue;
            return true;
        }

        /// <summary>
        /// Both bounds are inclusive; for example, with Lowest 2 and Highest 4, versions 2, 3 and 4
        /// qualify.
        /// </summary>
        public bool DataVersionValidForMigration(int mementoVersion) {
            if (mementoVersion >= LowestMementoVersion && mementoVersion <= HighestMementoVersion) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when the saved data holds at least one of this scheme's obsolete signatures and at
        /// least one of the new functions it fills has had no value loaded yet.
        /// </summary>
        public bool CheckForValidSignatures(Dictionary<string, ValueEventArgs> orphanMementoSignaturesAndVals, IReadOnlyList<string> unassignedFunctionSignatures) {
            return ObsoleteMementoDataSignatures.Any(orphanMementoSignaturesAndVals.ContainsKey)
                && ExpectedNewFunctionSignatures.Any(unassignedFunctionSignatures.Contains);
        }

        /// <summary>
        /// This is the meat of the matter - the actual implementation of any additional migration criteria for the scheme, and any
        /// code to migrate the data and return a list of the new function signatures and their corresponding values to be updated.
        /// </summary>
        public virtual List<SignatureAndValue> MigrateData(Dictionary<string, ValueEventArgs> orphanMementoSignaturesAndVals, IReadOnlyList<string> unassignedFunctionSignatures) {
            var migratedData = new List<SignatureAndValue>();
            // Only old values that were saved go to new functions that have had no value loaded.
            foreach (KeyValuePair<string, FunctionId> oldSignatureAndNewId in m_migrationScheme) {
                string newSignature = oldSignatureAndNewId.Value.SignatureString();
                if (orphanMementoSignaturesAndVals.TryGetValue(oldSignatureAndNewId.Key, out ValueEventArgs oldValue)
                    && unassignedFunctionSignatures.Contains(newSignature)
                    && UpgradeValue(oldValue, oldSignatureAndNewId.Value, out ValueEventArgs newValue)) {
                    migratedData.Add(new SignatureAndValue(newSignature, newValue));
                }
            }
            return migratedData;
        }
    }
}
