/*
 * Keeps one named set of storage clients and runs file operations against them through one
 * operations queue. The registry starts in RegisteringClients, where clients and a memento applier
 * may be added. After SetReadyForCommands it accepts queued operations and memento work instead.
 * QueueStorageFileOperation enqueues a ClientRegistryFileOperationData, and QueueCallbackAction
 * later receives it, runs its OperationAction against this registry, reports the result through
 * the completion callback, then signals and disposes it. Actions use GenerateMementoList,
 * ApplyMementoList and ClearAllMementoData to move client state in and out of mementos, and each
 * of these resets the clients' data-changed flags.
 */
namespace PRIRORA.SettingsFileStorage
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using UtilsLib;
    using Severity;
    using Client;
    using NetworkTypes.FileAssignerArgs.Commands;

    internal class StorageClientRegistry
    {
        /// <summary>
        /// Shared by every registry instance, so each message is prefixed with the registry Name to
        /// tell registries apart.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(StorageClientRegistry), SourceLevels.Information);

        /// <summary>
        /// Receives operations from QueueClientRegistryOperation and hands queued items to
        /// QueueCallbackAction, which the constructor gives it as its callback.
        /// </summary>
        private readonly PcDataQueue<ClientRegistryOperationData> m_operationsQueue;
        private readonly PolledAutosaveProcessor m_polledAutosaveProcessor;
        private readonly EventTriggeredAutosaveProcessor m_eventAutosaveProcessor;
        private readonly FileOperationCompletedCallback m_fileOperationCompletedCallback;

        /// <summary>
        /// Holds user file operations that have been queued but whose callback has not yet started.
        /// The set is also the lock object for every read and write of it, including
        /// AnyUserOperationPending.
        /// </summary>
        private readonly System.Collections.Generic.HashSet<ClientRegistryOperationData> m_pendingUserOperationsSet =
            new System.Collections.Generic.HashSet<ClientRegistryOperationData>();

        /// <summary>
        /// Defaults to the non-ordered applier, and SetMementoDataApplier may replace it only while
        /// clients are still being registered.
        /// </summary>
        private MementoDataApplier m_mementoDataApplier = new NonOrderedMementoDataApplier();

        /// <summary>
        /// True when the pending set still holds a file operation that reports itself as a user
        /// operation. It takes the same lock as the writers, and re-entering that lock from inside
        /// it works because a C# lock is reentrant on one thread.
        /// </summary>
        private bool AnyUserOperationPending
        {
            get
            {
                lock (m_pendingUserOperationsSet)
                {
                    return m_pendingUserOperationsSet.OfType<ClientRegistryFileOperationData>()
                        .Any(op => op.IsUserFileOperation());
                }
            }
        }

        /// <summary>
        /// Users must be defined before the register call.  Implies i.e. within the Framework init.
        /// </summary>
        public enum State
        {
            RegisteringClients,
            /// <summary>
            /// Entered through SetReadyForCommands, and nothing in this class moves the state back
            /// to RegisteringClients.
            /// </summary>
            ReadyForCommands,
        }

        /// <summary>
        /// Created by the field initializer before the constructor body runs, so the autosave
        /// processors built there receive a store that already exists.
        /// </summary>
        private readonly ClientsStore m_clientsStore = new ClientsStore();

        /// <summary>
        /// Example: name "Main", autoSaveFileName "Settings" and rootDirPath "data" give
        /// AutoSaveFileName "Settings.xml" and an AutoSaveFilePath equal to Path.Combine("data",
        /// "AutoSave", "Settings.xml"). The path is only computed here, and no directory is
        /// created.
        /// </summary>
        public StorageClientRegistry(
            string name,
            string autoSaveFileName,
            string rootDirPath,
            int fileVersion,
            FileOperationCompletedCallback fileOperationCompletedCallback)
        {
            Name = name;
            // Name must already be set because it forms part of the queue's name.
            m_operationsQueue = new PcDataQueue<ClientRegistryOperationData>($"{Name} Operations Queue", s_trace, QueueCallbackAction);
            AutoSaveFileName = autoSaveFileName + ".xml";
            RootDirPath = rootDirPath;
            AutoSaveDirPath = System.IO.Path.Combine(RootDirPath, "AutoSave");
            AutoSaveFilePath = System.IO.Path.Combine(AutoSaveDirPath, AutoSaveFileName);
            FileVersion = fileVersion;
            m_fileOperationCompletedCallback = fileOperationCompletedCallback;
            m_eventAutosaveProcessor = new EventTriggeredAutosaveProcessor(Name, this, m_clientsStore);
            m_polledAutosaveProcessor = new PolledAutosaveProcessor(Name, this, m_clientsStore);
        }

        public string Name { get; }
        public int FileVersion { get; }
        public State RegistryState { get; private set; } = State.RegisteringClients;
        public string RootDirPath { get; }
        public string AutoSaveDirPath { get; }
        public string AutoSaveFileName { get; }
        public string AutoSaveFilePath { get; }

        /// <summary>
        /// Yields one memento type per registered client, in the order AllClients returns them, and
        /// duplicate types are not removed.
        /// </summary>
        public System.Collections.Generic.IEnumerable<Type> CurrentClientMementoTypes
            => m_clientsStore.AllClients.Select(client => client.ClientMementoType);

        /// <summary>
        /// A second call returns at once, so calling it more than once is harmless.
        /// </summary>
        public void SetReadyForCommands()
        {
            if (RegistryState == State.ReadyForCommands)
            {
                return;
            }

            RegistryState = State.ReadyForCommands;
        }
        // Clients are registered at startup and Needs program run to be effective.
        public void RegisterClient(StorageClient client, AutosaveType autosaveType)
        {
            // Clients are accepted only before SetReadyForCommands. Later calls are traced as
            // errors, and the client is neither stored nor subscribed.
            if (RegistryState == State.RegisteringClients)
            {
                m_clientsStore.AddClient(client, autosaveType);

                // Wires the client's DataChanged event to the processor matching its autosave
                // type. Any other AutosaveType value stores the client without a subscription, so
                // its changes start no autosave.
                if (autosaveType == AutosaveType.EventTriggered)
                {
                    client.DataChanged += m_eventAutosaveProcessor.ClientNeedToSaveChanged;
                }
                else if (autosaveType == AutosaveType.Polled)
                {
                    client.DataChanged += m_polledAutosaveProcessor.ClientNeedToSaveChanged;
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, $"{Name} RegisterClient: cannot register any more clients in mode {RegistryState}");
            }
        }

        // Public means the SettingsFileStorage Init can use this function.
        public ClientRegistryFileOperationData QueueStorageFileOperation(
            string filePath, FileOperation fileOperation)
        {
            // The as cast yields null when queueing is refused, because the base method then
            // returns null.
            return QueueClientRegistryOperation(new ClientRegistryFileOperationData(Name, fileOperation, filePath)) as ClientRegistryFileOperationData;
        }

        /// <summary>
        /// Returns the same data object when it is queued. Before ReadyForCommands it returns null,
        /// and nothing is tracked or enqueued.
        /// </summary>
        private ClientRegistryOperationData QueueClientRegistryOperation(ClientRegistryOperationData data)
        {
            if (RegistryState == State.ReadyForCommands)
            {
                // A user operation enters the pending set, and the polled processor is told one is
                // pending, before Enqueue. This way the callback's Remove can never run before the
                // Add.
                if (data.IsUserFileOperation())
                {
                    lock (m_pendingUserOperationsSet)
                    {
                        m_pendingUserOperationsSet.Add(data);
                        m_polledAutosaveProcessor.SetPendingAndInProgressStates(true);
                    }
                }

                m_operationsQueue.Enqueue(data);

                s_trace.TraceEvent(TraceEventType.Verbose, $"{Name} QueueFileStorageOperation: queued {data.OperationAction.GetType()} ID={data.Uid}");
                return data;
            }

            s_trace.TraceEvent(TraceEventType.Error, $"{Name} QueueFileStorageOperation: not allowed to queue operation in {RegistryState}");
            return null;
        }

        public void SetMementoDataApplier(MementoDataApplier mementoDataApplier)
        {
            if (RegistryState == State.RegisteringClients)
            {
                PriroraAssert.Assert(mementoDataApplier != null);
                m_mementoDataApplier = mementoDataApplier;
                return;
            }
            s_trace.TraceEvent(TraceEventType.Error, $"{Name} SetMementoDataApplier: cannot be called in mode {RegistryState}");
        }

        /// <summary>
        /// Clears each client's data-changed flag and the event-triggered processor's own flag. It
        /// does nothing before ReadyForCommands.
        /// </summary>
        private void ResetNeedToSave()
        {
            if (RegistryState == State.ReadyForCommands)
            {
                var allClients = m_clientsStore.AllClients;
                s_trace.TraceEvent(TraceEventType.Verbose, $"{Name} ResetNeedToSave called for {Name} with {allClients.Count} clients.");
                allClients.ForEach(client => client.ResetDataChanged());
                m_eventAutosaveProcessor.ResetNeedToSave();
            }
        }

        /// <summary>
        /// Returns null before ReadyForCommands.
        /// </summary>
        public ClientMementoList GenerateMementoList()
        {
            if (RegistryState == State.ReadyForCommands)
            {
                // Flags are reset before the mementos are collected, so a DataChanged raised
                // during collection leaves the flag set again.
                ResetNeedToSave();
                var allClients = m_clientsStore.AllClients;
                s_trace.TraceEvent(TraceEventType.Verbose, $"{Name} GenerateMementoList called for {Name} with {allClients.Count} clients.");
                // The list records the running assembly version and this registry's FileVersion.
                // ApplyMementoList later passes that stored version to the applier.
                ClientMementoList newClientMementoList = new ClientMementoList
                {
                    SoftwareVersion = ProcessUtil.AssemblyVersion.ToString(),
                    FileVersion = FileVersion
                };

                foreach (StorageClient client in allClients)
                {
                    ClientMemento mementoToBeSaved = client.GetSaveMemento();
                    // A client that returns null is left out, so the list can hold fewer mementos
                    // than there are clients.
                    if (mementoToBeSaved != null)
                    {
                        newClientMementoList.Mementos.Add(mementoToBeSaved);
                    }
                    else
                    {
                        // Trace only as can't throw in repaired method
                        s_trace.TraceEvent(TraceEventType.Error, 0, $"{Name} GenerateMementoList: Null client memento for {client.Name()}");
                    }
                }

                return newClientMementoList;
            }
            return null;
        }

        public void ApplyMementoList(ClientMementoList clientMementoList)
        {
            // Does nothing before ReadyForCommands.
            if (RegistryState == State.ReadyForCommands)
            {
                s_trace.TraceEvent(TraceEventType.Verbose,
                    $"{Name} ApplyMementoList called for {Name} with ClientMementoList count of {clientMementoList.Mementos.Count} for {m_clientsStore.AllClients.Count} clients.");
                System.Collections.Generic.Dictionary<StorageClient, ClientMemento> clientToMementoDataDictionary;
                // Category matching is used only when every memento has a CategoryName. A single
                // nameless memento switches the whole list to matching by position.
                if (clientMementoList.Mementos.All(memento => memento.CategoryName != null))
                {
                    clientToMementoDataDictionary = BuildClientToMementoDictionary(clientMementoList);
                }
                else
                {
                    // if client doesn't supply names for the categories it it legacy, so we'll use the first index
                    clientToMementoDataDictionary =
                        new System.Collections.Generic.Dictionary<StorageClient, ClientMemento>();
                    var storageClients = m_clientsStore.AllClients;
                    // Example: three clients and three mementos pair client 0 with memento 0,
                    // client 1 with memento 1, and so on. Three clients and two mementos leave the
                    // dictionary empty, so the applier receives no pairs.
                    if (storageClients.Count == clientMementoList.Mementos.Count)
                    {
                        for (int i = 0; i < storageClients.Count; i++)
                        {
                            clientToMementoDataDictionary.Add(storageClients[i], clientMementoList.Mementos[i]);
                        }
                    }
                    else
                    {
                        // Trace only as can't throw in repaired method
                        s_trace.TraceEvent(TraceEventType.Error, 0,
                            $"{Name} ApplyMementoList Failed to find matching memento counts for {storageClients.Count} clients");
                    }
                }

                // The applier receives both the version stored in the list and this registry's
                // current FileVersion.
                m_mementoDataApplier.ApplyMementoDataToClients(clientToMementoDataDictionary, clientMementoList.FileVersion,
                    FileVersion);

                // Runs even when no pairs were built, so every apply ends with the data-changed
                // flags cleared.
                ResetNeedToSave();
            }
        }

        public void ClearAllMementoData()
        {
            // Does nothing before ReadyForCommands.
            if (RegistryState == State.ReadyForCommands)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, $"{Name} ClearAllMementoData called for {Name} with {m_clientsStore.AllClients.Count} clients.");
                try
                {
                    foreach (StorageClient client in m_clientsStore.AllClients)
                    {
                        client.ClearMemento();
                    }
                    // Flags are reset only when every client cleared without throwing. Any
                    // exception is traced and rethrown to the caller.
                    ResetNeedToSave();
                }
                catch (Exception ex)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"{Name} ClearAllMementoData threw {{0}}", ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Pairs each client with the first memento whose CategoryName equals the client's Category
        /// text.
        /// </summary>
        private System.Collections.Generic.Dictionary<StorageClient, ClientMemento> BuildClientToMementoDictionary(ClientMementoList clientMementoList)
        {
            // Working copy of the unmatched mementos. Find below searches the original list, so
            // two clients with the same category both receive the same memento, and a second
            // memento with a repeated category stays unmatched.
            var clientMementosToAssignDataTo = clientMementoList.Mementos.ToList();

            var resultDictionary = new System.Collections.Generic.Dictionary<StorageClient, ClientMemento>();
            foreach (StorageClient storageClient in m_clientsStore.AllClients)
            {
                ClientMemento memento =
                    clientMementoList.Mementos.Find(m => m.CategoryName == storageClient.Category.ToString());
                if (memento != null)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose,
                        $"{Name} ApplyMementoList found memento {memento} for client {storageClient}");
                    resultDictionary.Add(storageClient, memento);
                    clientMementosToAssignDataTo.Remove(memento);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning,
                        $"{Name} ApplyMementoList could not find a memento for client \"{storageClient.Name()}\"");
                }
            }

            // Each leftover memento has no client with its category, and it is only traced, not
            // applied.
            if (clientMementosToAssignDataTo.Count > 0)
            {
                foreach (ClientMemento memento in clientMementosToAssignDataTo)
                {
                    s_trace.TraceEvent(TraceEventType.Warning,
                        $"{Name} ApplyMementoList could not find a client for memento \"{memento.CategoryName}\"");
                }
            }

            return resultDictionary;
        }

        private void QueueCallbackAction(ClientRegistryOperationData operation)
        {
            // During application shutdown this returns before the finally block. The operation is
            // then not removed from the pending set, reported, signalled or disposed.
            if (UtilsLib.LifetimeManagement.ApplicationHasBegunShuttingDown) return;

            try
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0,
                    $"{Name} QueueCallbackAction calling action {operation.OperationAction.GetType()} [{operation.Description()}]");

                // The operation leaves the pending set before its action runs. The polled
                // processor then receives whether other user operations remain, with true here and
                // false in the finally block.
                if (operation.IsUserFileOperation())
                {
                    lock (m_pendingUserOperationsSet)
                    {
                        m_pendingUserOperationsSet.Remove(operation);
                        // AnyUserOperationPending takes the same lock again, which the current
                        // thread already holds.
                        m_polledAutosaveProcessor.SetPendingAndInProgressStates(AnyUserOperationPending, true);
                    }
                }

                // Actions derived from StorageFileOperationAction set ErrorStr before rethrowing.
                // The exception logged below therefore still leaves a user message on the
                // operation for the completion callback.
                operation.OperationAction.TheAction(this, operation);
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"{Name} QueueCallbackAction threw {{0}}", ex);
            }
            finally
            {
                // Reporting precedes signalling, and Dispose comes last because the calls before
                // it still read the operation.
                if (operation.IsUserFileOperation())
                {
                    m_polledAutosaveProcessor.SetPendingAndInProgressStates(AnyUserOperationPending, false);
                }
                OnOperationCompleted(operation);
                operation.SignalCompletion();
                operation.Dispose();
            }
        }

        /// <summary>
        /// Only file operations are reported. Exceptions from the callback are traced and
        /// swallowed, so QueueCallbackAction still signals and disposes the operation.
        /// </summary>
        private void OnOperationCompleted(ClientRegistryOperationData operation)
        {
            try
            {
                if (operation is ClientRegistryFileOperationData fileOperation)
                {
                    m_fileOperationCompletedCallback.Invoke(
                        new FileOperationResultEventArgs(Name, fileOperation.Operation, fileOperation.Path,
                            fileOperation.ResultPathInfoStr, fileOperation.ErrorStr));
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"{Name} OnOperationCompleted exception during callback {{0}}", ex);
            }
        }

        /// <summary>
        /// Writes this registry's summary line to the console, then asks each client to show itself
        /// with the given preamble.
        /// </summary>
        public void Show(string preamble)
        {
            Console.WriteLine(ToString());
            foreach( var client in m_clientsStore.AllClients )
            {
                client.Show(preamble);
            }
        }

        public override string ToString()
        {
            return $"{Name}: Current Path \"{AutoSaveFilePath}\" Root {RootDirPath} Version {FileVersion}";
        }
    }
}
