/*
 * Gathers storage instances that share one file id and category, collects their current values for
 * saving keyed by function signature, and routes loaded values back to the instance with the same
 * signature. Saved values that match no instance are passed to the migration manager, which may
 * map them onto instances that got no value of their own. The signature lookup is built once, on
 * the first load, from whatever is registered then. When any instance reports a stored value,
 * ValueChanged is raised so the whole file is marked for saving. m_lock guards the instance list
 * and the lookup.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib {
    public class MementoFileStorage {
        /// <summary>
        /// Verbose messages are built only after a ShouldTrace check, so string formatting costs
        /// nothing at the default Information level.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MementoFileStorage", SourceLevels.Information);

        /// <summary>
        /// Raised with the reporting storage instance as sender, from inside m_lock, so handlers
        /// run while the lock is held.
        /// </summary>
        public event EventHandler ValueChanged;

        /// <summary>
        /// Kept in registration order; saving, clearing and change checks all walk this list.
        /// </summary>
        private readonly List<MementoFileStorageGenericStorage> m_registeredStorageInstances = new List<MementoFileStorageGenericStorage>();
        /// <summary>
        /// Filled once by BuildStorageInstancesDictionary on the first ApplyLoadDataFromMemento and
        /// never rebuilt, so an instance registered after the first load is not found by later
        /// loads.
        /// </summary>
        private readonly Dictionary<string, MementoFileStorageGenericStorage> m_signaturesToStorageLookup = new Dictionary<string, MementoFileStorageGenericStorage>();

        private readonly object m_lock = new object();
        private FileStorageFileId m_fileId;
        private FileStorageCategory m_category;

        private readonly ObsoleteDataMigrationManager m_dataMigrationManager = new ObsoleteDataMigrationManager();


        private string DebugStr { get { return $"{m_fileId}.{m_category}"; } }


        public MementoFileStorage(FileStorageFileId fileId, FileStorageCategory category) {
            m_fileId = fileId;
            m_category = category;
        }


        /// <summary>
        /// Duplicates are not checked here; two instances with the same signature are caught only
        /// when the lookup is built.
        /// </summary>
        public void RegisterMementoFileStorageGenericStorage(MementoFileStorageGenericStorage storage) {
            lock (m_lock) {
                m_registeredStorageInstances.Add(storage);
            }
        }


        /// <summary>
        /// Schemes are added without taking m_lock and are consulted in registration order during a
        /// load.
        /// </summary>
        public void RegisterMigrationScheme(MigrationScheme migrationScheme) {
            m_dataMigrationManager.RegisterMigrationScheme(migrationScheme);
        }


        /// <summary>
        /// Requires an empty lookup. Keys are the function id's SignatureString, and Dictionary.Add
        /// throws on a duplicate key if the assert does not stop first.
        /// </summary>
        private void BuildStorageInstancesDictionary() {
            PriroraAssert.Assert(m_signaturesToStorageLookup.Count == 0);
            foreach (MementoFileStorageGenericStorage storage in m_registeredStorageInstances) {
                string signature = storage.GenericFunction.GenericAssignerFunction.Id.SignatureString();
                PriroraAssert.Assert(!m_signaturesToStorageLookup.ContainsKey(signature), DebugStr + " Duplicate function signatures found! (" + signature + ")");
                m_signaturesToStorageLookup.Add(signature, storage);
            }
        }


        // This instance has noted a change, so the whole file needs to be dirtied so the memento system will save.
        public void StorageInstanceValueChanged(MementoFileStorageGenericStorage storageInstance) {
            // Reporting is skipped by clear-only instances in their StoreEvent, so only storing
            // instances dirty the file.
            lock (m_lock) {
                if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose)) {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, DebugStr + " StorageInstanceValueChanged for " + storageInstance.FunctionSignature);
                }
                OnValueChanged(storageInstance);
            }
        }


        /// <summary>
        /// Computed on each read, with no cached flag: true when any instance's current value
        /// differs from the value it last saved or loaded.
        /// </summary>
        public bool ValuesChanged {
            get {
                lock (m_lock) {
                    return m_registeredStorageInstances.Any(i => i.FunctionValueChanged);
                }
            }
        }


        /// <summary>
        /// Direct matches are applied first, and the leftovers go to migration. For example, with
        /// saved {A, B, X} and registered A, B, C, the values for A and B are applied and X becomes
        /// an orphan. The manager sees X and the unassigned list [C]. If it returns a value for C,
        /// all three count as loaded; otherwise 2 &lt; 3 and it warns "1/3".
        /// </summary>
        public void ApplyLoadDataFromMemento(Dictionary<string, ValueEventArgs> signaturesAndValues, int mementoVersion, int currentFileVersion) {
            lock (m_lock) {
                if (m_signaturesToStorageLookup.Count == 0) {
                    BuildStorageInstancesDictionary();
                }

                s_trace.TraceEvent(TraceEventType.Verbose, 0, $"{DebugStr} ApplyLoadDataFromMemento Memento func count {signaturesAndValues.Count}, registered func count {m_registeredStorageInstances.Count}.");

                // Get a list of the values from the incoming data that we don't have a storage function for.
                var orphanData = new Dictionary<string, ValueEventArgs>();
                var successfullyLoadedSignatures = new List<string>();
                foreach (KeyValuePair<string, ValueEventArgs> kvp in signaturesAndValues) {
                    if (m_signaturesToStorageLookup.TryGetValue(kvp.Key, out MementoFileStorageGenericStorage storage)) {
                        // Found a storage with this signature.
                        storage.ApplyLoadedMementoValue(kvp.Value);
                        successfullyLoadedSignatures.Add(kvp.Key);
                    } else {
                        // No storage found with matching signature, add to list to migrate.
                        orphanData.Add(kvp.Key, kvp.Value);
                    }
                }

                // Now see if we can "migrate" any outdated saved data into new functions.

                if (orphanData.Count > 0) {
                    // Only signatures that have not yet received a saved value are offered as
                    // targets, so migration never overwrites a value loaded directly.
                    Dictionary<string, ValueEventArgs> migratedData = m_dataMigrationManager.GetMigratedMementoData(orphanData, m_signaturesToStorageLookup.Keys.Except(successfullyLoadedSignatures).ToList(), mementoVersion, currentFileVersion);
                    if (migratedData != null) {
                        foreach (KeyValuePair<string, ValueEventArgs> data in migratedData) {
                            if (m_signaturesToStorageLookup.TryGetValue(data.Key, out MementoFileStorageGenericStorage storage)) {
                                // Found a storage with this signature.
                                storage.ApplyLoadedMementoValue(data.Value);
                                // Migrated entries whose signature has no registered instance are
                                // skipped without a count.
                                successfullyLoadedSignatures.Add(data.Key);
                            }
                        }
                    }

                    // Warn of any legacy data that didn't find a new function, as this may be intentional, but might be a problem.
                    if (successfullyLoadedSignatures.Count < signaturesAndValues.Count) {
                        int numMissed = signaturesAndValues.Count - successfullyLoadedSignatures.Count;
                        s_trace.TraceEvent(TraceEventType.Warning, 0, $"{DebugStr} ApplyLoadDataFromMemento Can't find functions for {numMissed}/{signaturesAndValues.Count} of the incoming load memento values when applying data to {m_signaturesToStorageLookup.Count} functions.");
                    }
                }
                s_trace.TraceEvent(TraceEventType.Verbose, 0, DebugStr + " ApplyLoadDataFromMemento finished.");
            }
        }

        // This is a fairly brutal mechanism for a new showfile. We basically want to preclude any loaded functions from storing their
        // values dirtying the new show, which might get saved if the user made an unrelated change.
        /// <summary>
        /// Clears our internal storage values without dirtying anything. Presumably we've been cleared by the showfile, etc.
        /// </summary>
        public void ClearData() {
            // Each function is reset to its InitValue, and that value is recorded as last applied,
            // so ValuesChanged reads false afterwards. Clear-only instances are included.
            lock (m_lock) {
                foreach (MementoFileStorageGenericStorage storage in m_registeredStorageInstances) {
                    storage.ClearFunctionValue();
                }
            }
        }


        /// <summary>
        /// Clear-only instances are left out. Every included value is also recorded as last
        /// applied, so this call itself marks them as saved and ValuesChanged stays false until a
        /// function changes again.
        /// </summary>
        public Dictionary<string, ValueEventArgs> GetValuesForMemento() {
            lock (m_lock) {
                Dictionary<string, ValueEventArgs> signaturesAndValues = new Dictionary<string, ValueEventArgs>();

                foreach (MementoFileStorageGenericStorage storage in m_registeredStorageInstances) {
                    if (!storage.IsClearOnly) {
                        ValueEventArgs value = storage.GetValueForMemento();
                        storage.SetLastStorageAppliedValue(value);
                        // Add throws if two registered instances share a signature.
                        signaturesAndValues.Add(storage.FunctionSignature, value);
                    }
                }
                return signaturesAndValues;
            }
        }


        private void OnValueChanged(object sender) {
            // The null-conditional call makes raising the event a no-op when there are no
            // subscribers.
            ValueChanged?.Invoke(sender, EventArgs.Empty);
        }

        public void Show(string preamble) {
            Console.WriteLine(preamble + ToString());
            // Each changed instance is listed with its function id and its current and stored
            // values.
            if (ValuesChanged) {
                Console.WriteLine(preamble + "Changed functions:");
                foreach (MementoFileStorageGenericStorage mementoFileStorageGenericStorage in m_registeredStorageInstances) {
                    if (mementoFileStorageGenericStorage.FunctionValueChanged) {
                        Console.WriteLine($"{preamble}{DebugStr} {mementoFileStorageGenericStorage.GenericFunction.GenericAssignerFunction.Id} {mementoFileStorageGenericStorage}");
                    }
                }
            }
        }


        public void ShowAllFunctions(string preamble) {
            foreach (MementoFileStorageGenericStorage mementoFileStorageGenericStorage in m_registeredStorageInstances) {
                Console.WriteLine($"{preamble}{DebugStr} {mementoFileStorageGenericStorage.GenericFunction.GenericAssignerFunction.Id} {mementoFileStorageGenericStorage}");
            }
        }


        public override string ToString() {
            // Reading ValuesChanged takes m_lock.
            return DebugStr + " " + $" Changed Data={ValuesChanged}";
        }
    }
}
