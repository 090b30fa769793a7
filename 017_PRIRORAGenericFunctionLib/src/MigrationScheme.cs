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
        public abstract List<SignatureAndValue> MigrateData(Dictionary<string, ValueEventArgs> orphanMementoSignaturesAndVals, IReadOnlyList<string> unassignedFunctionSignatures);
    }
}
