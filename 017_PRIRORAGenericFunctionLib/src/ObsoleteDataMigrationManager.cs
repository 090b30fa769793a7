using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib {
    /// <summary>
    /// This manages the process of migrating "obsolete" memento data to the new system, for any legacy general data in the system, which would normally be lost, or end up
    /// orphaned.
    /// At its base it contains a number of MigrationSchemes. These are for certain specific scenarios of moving data. To add a new
    /// scheme, implement the abstract MigrationScheme class and register it with RegisterMigrationScheme.
    /// </summary>
    public class ObsoleteDataMigrationManager {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("ObsoleteDataMigrationManager", SourceLevels.Information);

        private readonly List<MigrationScheme> m_registeredMigrationSchemes = new List<MigrationScheme>();


        /// <summary>
        /// Schemes run in registration order and each one sees the same orphan data.
        /// </summary>
        public void RegisterMigrationScheme(MigrationScheme migrationScheme) {
            m_registeredMigrationSchemes.Add(migrationScheme);
        }


        /// <summary>
        /// Run for each File that has released functions or memento data, checks to see if any loaded data should be migrated to a new function.
        /// </summary>
        /// <param name="orphanMementoSignaturesAndValues">Orphan memento save signatures and values.</param>
        /// <param name="unassignedFunctionSignatures">Unassigned function signatures.</param>
        /// <returns>Signatures and values that should be loaded into new functions</returns>
        public Dictionary<string, ValueEventArgs> GetMigratedMementoData(Dictionary<string, ValueEventArgs> orphanMementoSignaturesAndValues, IReadOnlyList<string> unassignedFunctionSignatures, int mementoVersion, int currentFileVersion) {
            // Every scheme whose version range and signature check pass contributes its results to
            // the returned dictionary.
            Dictionary<string, ValueEventArgs> migratedFunctionsData = new Dictionary<string, ValueEventArgs>();
            s_trace.TraceEvent(TraceEventType.Verbose, $"GetMigratedMementoData called for saved ver={mementoVersion} our ver={currentFileVersion}");

            foreach (MigrationScheme scheme in m_registeredMigrationSchemes) {
                if(!scheme.DataVersionValidForMigration(mementoVersion)) {
                    continue;
                }
                // The signature check runs before MigrateData, so a scheme only migrates when its
                // expected old and new signatures are present.
                if (scheme.CheckForValidSignatures(orphanMementoSignaturesAndValues, unassignedFunctionSignatures)) {
                    s_trace.TraceEvent(TraceEventType.Information, $"GetMigratedMementoData triggered scheme \"{scheme.Name}\"");
                    List<SignatureAndValue> migratedData = scheme.MigrateData(orphanMementoSignaturesAndValues, unassignedFunctionSignatures);
                    if (migratedData != null) {
                        foreach (SignatureAndValue signatureAndValue in migratedData) {
                            // Add throws if two schemes produce the same target signature, which
                            // aborts the whole load for this file.
                            migratedFunctionsData.Add(signatureAndValue.Signature, signatureAndValue.Value);
                        }
                    }
                }
            }
            if (migratedFunctionsData.Count > 0) {
                s_trace.TraceEvent(TraceEventType.Information, "GetMigratedMementoData returning signatures: \"" + migratedFunctionsData.Keys.AsString() + "\"");
            }
            // Never returns null; an empty dictionary means nothing was migrated.
            return migratedFunctionsData;
        }
    }
}
