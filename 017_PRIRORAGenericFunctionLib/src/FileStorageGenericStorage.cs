/*
 * Keeps generic function values in a separate file written with DataContractSerializer instead of
 * the showfile. Each subclass supplies a FileStorage through GetFileStorage. That object holds the
 * list of storages added to it, applies values read from the file by matching each record's
 * NameKey to a storage's signature string, and writes all listed values back. A store only flags
 * the item as pending; a one-shot 5 second timer, restarted on every flag, runs the save on a
 * background task under a lock. When shutdown begins, the FileStorage waits up to about 15 seconds
 * for pending saves, then blocks any further writes.
 */
namespace PRIRORA.GenericFunctionLib
{
    using PRIRORA.AssignerLib;
    using PRIRORA.NetworkTypes;
    using PRIRORA.Severity;
    using PRIRORA.TalbeVik.RobustFile;
    using PRIRORA.UtilsLib;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Xml;

    /// <summary>
    ///
    ///
    /// Storage for generic function values that are not stored in the showfile, but in a file format designed
    /// to solve casting issuse, associated with storing against the generic function type.
    ///
    /// </summary>
    public abstract class FileStorageGenericStorage : StorageGenericStorage
    {
        /// <summary>
        /// This is the one place the the FileStorageGenericStorage class depends on the parent class.  Each subclass
        /// must provide a method to retrieve the appropriate FileStorage instance.
        /// </summary>
        /// <returns>The appropriate FileStorage instance.</returns>
        protected abstract FileStorage GetFileStorage();

        #region private data

        /// <summary>
        /// Set only once a value from the file has been applied; until then, or until the full
        /// load has run, StoreEvent does not flag this item as pending, so a save cannot overwrite
        /// a stored value that has not been read yet.
        /// </summary>
        private bool HasInitialisedFromFile { get; set; }

        /// <summary>
        /// True from a store until the next save takes its snapshot. PrepareForShutdown waits on
        /// this flag across all listed storages and logs any still set as not saved.
        /// </summary>
        private bool PendingSave { get; set; }

        #endregion

        protected FileStorageGenericStorage(GenericFunction genericFunction)
            : base(genericFunction)
        {
        }

        /// <summary>
        /// Reads the whole file but applies only the record whose NameKey matches this storage, so
        /// one item can be initialised before the full load has run.
        /// </summary>
        public void ForceLoad()
        {
            GetFileStorage().LoadValuesFromFile(this);
        }

        /// <summary>
        /// The new value and origin are not used here; the current value is read from the generic
        /// function when the save actually runs.
        /// </summary>
        public override void StoreEvent(ValueEventArgs ungroupedVal, FunctionNewValueOrigin valueOrigin)
        {
            GetFileStorage().MarkAsRequiringSave(this);
        }

        /// <summary>
        /// Key that ties this storage to its record in the file. Matching is ordinal, so any change
        /// to the signature string leaves the old record unmatched.
        /// </summary>
        internal string SignatureString()
        {
            return GenericFunction.GenericAssignerFunction.Id.SignatureString();
        }

        /// <summary>
        /// Placeholder the resolver substitutes for value types it cannot resolve, so one unknown
        /// entry does not stop the whole list from deserialising. LoadValuesFromFile skips entries
        /// of this type and logs them.
        /// </summary>
        [DataContract]
        private class UnresolvedTypeValueEventArgs : ValueEventArgs
        {
        }

        /// <summary>
        /// Used only when reading; WriteFuncStoresToStream builds its serializer without a
        /// resolver.
        /// </summary>
        private class FileStorageDataContractResolver : DataContractResolver
        {
            private readonly SeverityTraceSource m_trace;

            public FileStorageDataContractResolver(SeverityTraceSource trace)
            {
                m_trace = trace;
            }

            [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
            public override Type ResolveName(string typeName, string typeNamespace, Type declaredType, DataContractResolver knownTypeResolver)
            {
                // Try to get the type and warn if it's one we don't have
                Type retVal = knownTypeResolver.ResolveName(typeName, typeNamespace, declaredType, null);
                // Only unresolved names containing "ValueEventArgs" are replaced; any other
                // unresolved type is returned as null and left for the serializer to handle.
                if (retVal == null && typeName.Contains("ValueEventArgs"))
                {
                    m_trace.TraceEvent(TraceEventType.Warning, 0, "FileStorageDataContractResolver replacing type {0} with UnresolvedTypeValueEventArgs", typeName);
                    retVal = typeof(UnresolvedTypeValueEventArgs);
                }

                return retVal;
            }

            [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
            public override bool TryResolveType(Type type, Type declaredType, DataContractResolver knownTypeResolver, out XmlDictionaryString typeName, out XmlDictionaryString typeNamespace)
            {
                // Delegates unchanged, so the type names written are the same as without this
                // resolver.
                return knownTypeResolver.TryResolveType(type, declaredType, null, out typeName, out typeNamespace);
            }
        }

        #region FileStorage class

        /// <summary>
        /// Shared file store: owns the storage list, the save timer and the save lock, and stays
        /// subscribed to the shutdown event until disposed.
        /// </summary>
        protected class FileStorage : IDisposable
        {
            #region private data

            private readonly SeverityTraceSource m_trace;

            private const int MaxNumCopies = 2;
            /// <summary>
            /// Debounce delay: each flag after the full load resets the timer, so with stores at 0,
            /// 3 and 6 seconds a single write happens at about 11 seconds.
            /// </summary>
            private const int SaveDelayMs = 5000;
            private Timer m_saveFileTimer;
            private readonly List<FileStorageGenericStorage> m_storage = new List<FileStorageGenericStorage>();
            private readonly string m_fileName;
            private readonly object m_saveLock = new object();
            /// <summary>
            /// Set by the full load. Until then stores never start the timer and only flag items
            /// that already read their file value.
            /// </summary>
            private bool m_initialisedAllFromFile;
            /// <summary>
            /// Set as soon as shutdown begins; from then on MarkAsRequiringSave refuses every
            /// request.
            /// </summary>
            private bool m_preparingForShutdown;
            /// <summary>
            /// Set once nothing is pending or the wait has run out. SaveValuesToFile checks it
            /// under the lock and writes nothing afterwards.
            /// </summary>
            private bool m_shuttingDown;
            private bool m_disposed;

            #endregion

            public FileStorage(SeverityTraceSource trace, string fileName)
            {
                m_trace = trace;
                m_fileName = fileName;
                // The handler stays attached until Dispose removes it.
                LifetimeManagement.OnBeginShutDown += PrepareForShutdown;
            }

            public void Add(FileStorageGenericStorage fsgs)
            {
                // Null is ignored. Adding the same storage twice is not checked, and it would then
                // appear twice in every written file.
                if (fsgs != null)
                {
                    m_storage.Add(fsgs);
                }
            }

            public void MarkAsRequiringSave(FileStorageGenericStorage fsgs)
            {
                // Once shutdown begins a new save could not be relied on to finish before writes
                // stop, so the request is refused and logged.
                if (m_preparingForShutdown)
                {
                    m_trace.TraceEvent(TraceEventType.Error, "Unable to mark \"" + fsgs.SignatureString() + "\" for save during shutdown.");
                    return;
                }
                // Example: before the full load, an item loaded through ForceLoad is flagged here
                // but no timer starts; the later full load sees the flag and starts it.
                if (fsgs != null && (fsgs.HasInitialisedFromFile || m_initialisedAllFromFile))
                {
                    fsgs.PendingSave = true;
                }

                // A save writes every listed storage, so the timer waits until all of them have
                // had the chance to read the file.
                if (m_initialisedAllFromFile)
                {
                    StartSaveTimer();
                }
            }

            public void PrepareForShutdown()
            {
                m_preparingForShutdown = true;
                const int WaitTime = 15000; // milliseconds to wait for save to complete

                // Polls every 100 ms. The counter adds only sleep time, so the limit is 150 polls:
                // about 15 seconds plus any time spent waiting for the lock.
                int counter = 0;
                while (m_shuttingDown == false && counter < WaitTime)
                {
                    lock (m_saveLock)
                    {
                        // Checked under the save lock, so a save that is writing finishes first
                        // and its cleared flags count as saved.
                        if (m_storage.Any((fsgs) => fsgs.PendingSave) == false)
                        {
                            m_shuttingDown = true;
                        }
                    }

                    if (m_shuttingDown == false)
                    {
                        Thread.Sleep(100);
                        counter += 100;
                    }
                }

                // Set unconditionally so a save started after the timeout writes nothing; items
                // still pending are then logged as failures.
                m_shuttingDown = true;
                foreach (var csgs in m_storage.Where((csgs) => csgs.PendingSave))
                {
                    m_trace.TraceEvent(TraceEventType.Error, "FileStorageGenericStorage failed to save \"{0}\" before shutting down", csgs.SignatureString());
                }
            }

            #region private methods

            private void PrepareForShutdown(object sender, EventArgs e)
            {
                // Registers one progress reporter for this wait. It is completed with 100 only if
                // the wait returns without an exception.
                int progressCombinerId = LifetimeManagement.OnBeginShutDownProgressCombiner.RegisterProgressReporter(1);
                // The wait can sleep for about 15 seconds, so it runs on a task rather than on the
                // thread raising the event.
                Task.Run(() =>
                {
                    try
                    {
                        ThreadManager.AddAndSetDebugName("FileStorageGenericStorage.PrepareForShutdown");

                        PrepareForShutdown();

                        LifetimeManagement.OnBeginShutDownProgressCombiner.UpdateProgress(progressCombinerId, 100);
                    }
                    // ReSharper disable once RedundantCatchClause
                    catch (Exception ex)
                    {
                        m_trace.TraceEvent(TraceEventType.Error, 0, "PrepareForShutdown: Exception: {0}", ex);

                        // Rethrow if property set - necessary to let unit tests catch assertion failures in tasks.
                        if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                        {
                            // Rethrown so tests can observe failures inside the task; otherwise
                            // the exception is only logged.
                            throw;
                        }
                    }
                    finally
                    {
                        ThreadManager.ClearDebugName();
                    }
                });
            }

            public void LoadValuesFromFile(FileStorageGenericStorage genericStorageToLoad = null)
            {
                PriroraAssert.Assert(m_fileName != null, "The filename for FileStorageGenericStorage must be set before the first load from the file.");

                bool readSuccessful = false;
                List<FuncStore> importedValues = new List<FuncStore>();

                try
                {
                    // A missing file is not an error: readSuccessful stays false, nothing is
                    // applied, and a full load schedules a write to create it.
                    if (RobustFile.Exists(m_fileName))
                    {
                        // Any read or deserialisation failure is logged and leaves readSuccessful
                        // false, so no values are applied.
                        importedValues = RobustFile.ReadData(m_fileName, ReadFuncStoresFromStream);
                        readSuccessful = true;
                    }
                }
                catch (Exception e)
                {
                    m_trace.TraceEvent(TraceEventType.Error, 0, "Could not load values from file with: {0}", e);
                }

                // Null means a full load over every listed storage; otherwise only the record for
                // the given storage is applied.
                bool loadingAll = genericStorageToLoad == null;

                // load all the values

                if (readSuccessful)
                {
                    try
                    {
                        foreach (FuncStore storeItem in importedValues)
                        {
                            // Find returns the first storage with an equal signature, so if two
                            // share one, only the first receives the value.
                            FileStorageGenericStorage fileStorage = loadingAll ?
                                    m_storage.Find(g => g.SignatureString().Equals(storeItem.NameKey, StringComparison.Ordinal))
                                    : (genericStorageToLoad.SignatureString().Equals(storeItem.NameKey, StringComparison.Ordinal) ? genericStorageToLoad : null);

                            // A value is applied at most once per storage, so a full load after
                            // ForceLoad does not replace what that item already holds.
                            if (fileStorage != null && (fileStorage.HasInitialisedFromFile == false))
                            {
                                ValueEventArgs value = storeItem.FuncVal;

                                if (value.GetType() == typeof(UnresolvedTypeValueEventArgs))
                                {
                                    m_trace.TraceEvent(TraceEventType.Error, 0, "Failed to load value for function {0} as it's an unknown type",
                                        storeItem.NameKey);
                                    continue;
                                }
                                try
                                {
                                    // Loading is reset in finally so a failing SetUngroupedValue
                                    // cannot leave it set; HasInitialisedFromFile then stays false
                                    // for that item.
                                    fileStorage.Loading = true;
                                    fileStorage.GenericFunction.SetUngroupedValue(value, false, FunctionNewValueOrigin.Unknown); // Not assignable from file, so none of these arguments are valid after loading
                                    fileStorage.HasInitialisedFromFile = true;
                                }
                                finally
                                {
                                    fileStorage.Loading = false;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // An exception here stops the remaining records from being applied; items
                        // already set keep their values.
                        m_trace.TraceEvent(TraceEventType.Error, 0, "Could not set values with: {0}", e);
                    }
                }

                // Even after a failed or absent read the full load counts as done, so later stores
                // start the timer.
                if (loadingAll)
                {
                    m_initialisedAllFromFile = true;

                    // if the file could not be read, or has not already been written to, then overwrite it with current values
                    if ((RobustFile.Exists(m_fileName) == false) || m_storage.Any(fsgs => fsgs.PendingSave))
                    {
                        m_trace.TraceEvent(TraceEventType.Information, 0, "Storage file '{0}' not detected. Creating.", m_fileName);
                        // Also reached when items were flagged by earlier partial loads; their
                        // values are written by this save.
                        StartSaveTimer();
                    }
                }
            }

            private List<FuncStore> ReadFuncStoresFromStream(Stream stream)
            {
                var settings = new DataContractSerializerSettings
                {
                    DataContractResolver = new FileStorageDataContractResolver(m_trace)
                };
                // The resolver is what lets entries of unknown value types become placeholders
                // instead of failing the whole read.
                var serializer = new DataContractSerializer(typeof(List<FuncStore>), settings as DataContractSerializerSettings);
                return (List<FuncStore>)serializer.ReadObject(stream);
            }

            /// <summary>
            /// The object parameter lets this method serve directly as the timer callback; its
            /// value is not used.
            /// </summary>
            public void SaveValuesToFile(object state = null)
            {
                Task.Run(() =>
                {
                    try
                    {
                        ThreadManager.AddAndSetDebugName("SaveValuesToFile");
                        PriroraAssert.Assert(m_fileName != null, "FileStorageGenericStorage: The file must be loaded, and a filename provided, before attempting to save the file");
                        lock (m_saveLock)
                        {
                            // Once shutdown is marked nothing is written, and the pending flags
                            // stay set so PrepareForShutdown can report them.
                            if (m_shuttingDown == false) // do NOT save while shutting down
                            {
                                foreach (var fsgs in m_storage)
                                {
                                    // Flags are cleared before the snapshot, so a store landing
                                    // after this point sets them again and is picked up by the
                                    // next save.
                                    fsgs.PendingSave = false;
                                }
                                // Every listed storage is written each time, not just the pending
                                // ones, so the file always holds the complete set.
                                List<FuncStore> funcStores = m_storage.Select(fsgs => new FuncStore()
                                {
                                    NameKey = fsgs.SignatureString(),
                                    FuncVal = fsgs.GenericFunction.CurrentUngroupedValue
                                }
                                ).ToList();
                                try
                                {
                                    // MaxNumCopies is handed to RobustFile.WriteData together with
                                    // the file name.
                                    RobustFile.WriteData(m_fileName, MaxNumCopies, (stream) => WriteFuncStoresToStream(stream, funcStores));
                                }
                                catch (Exception e)
                                {
                                    m_trace.TraceEvent(TraceEventType.Error, 0, "Could not save values to file with: {0}", e);
                                    // The flags were already cleared, so the retry relies on
                                    // restarting the timer, which tries again after another 5
                                    // seconds.
                                    StartSaveTimer();
                                }
                            }
                        }
                    }
                    // ReSharper disable once RedundantCatchClause
                    catch (Exception ex)
                    {
                        m_trace.TraceEvent(TraceEventType.Error, 0, "SaveValuesToFile: {0}", ex);

                        // Rethrow if property set - necessary to let unit tests catch assertion failures in tasks.
                        if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                        {
                            throw;
                        }
                    }
                    finally
                    {
                        ThreadManager.ClearDebugName();
                    }
                });
            }

            private static void WriteFuncStoresToStream(Stream stream, List<FuncStore> funcStores)
            {
                var serializer = new DataContractSerializer(typeof(List<FuncStore>));
                serializer.WriteObject(stream, funcStores);
            }

            private void StartSaveTimer()
            {
                // The timer is one-shot because its period is Infinite; Change restarts the
                // existing countdown rather than adding a second timer.
                if (m_saveFileTimer == null)
                {
                    m_saveFileTimer = new Timer(SaveValuesToFile, null, SaveDelayMs, Timeout.Infinite);
                }
                else
                {
                    m_saveFileTimer.Change(SaveDelayMs, Timeout.Infinite);
                }
            }

            #endregion

            #region dispose

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            protected virtual void Dispose(bool canDisposeManagedObjects)
            {
                // Guarded so repeated calls do nothing. Pending values are not written here.
                if (canDisposeManagedObjects && !m_disposed)
                {
                    if (m_saveFileTimer != null)
                    {
                        m_saveFileTimer.Dispose();
                        m_saveFileTimer = null;
                    }

                    // Unhooks the shutdown handler so the event no longer references this
                    // instance.
                    LifetimeManagement.OnBeginShutDown -= PrepareForShutdown;

                    m_disposed = true;
                }
            }

            #endregion

        }

        #endregion

    }
}
