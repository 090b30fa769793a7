/*
 * Holds the single StorageController, which owns every StorageClientRegistry by name and routes
 * setup calls and file operations to the right one. Callers run BeginInit to create the instance,
 * then for each registry CreateNewStorageClientRegistry, RegisterStorageClient and optionally
 * SetMementoDataApplier, and finally FinishInit. After FinishInit, that registry accepts
 * QueueFileStorageOperation. One lock guards the registry dictionary for these calls, and each
 * root directory must exist and be unused by other registries. FileStorageErrorEventArgs carries a
 * user error text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;
using PRIRORA.SettingsFileStorage.Client;
using PRIRORA.SettingsFileStorage.Controller;
using PRIRORA.NetworkTypes.FileAssignerArgs.Commands;

namespace PRIRORA.SettingsFileStorage
{
    public class FileStorageErrorEventArgs : EventArgs
    {
        public FileStorageErrorEventArgs(string error)
        {
            UserError = error;
        }

        public string UserError { get; }
    }

    // Storage uses the framework already defined and the clients that have been previously defined during framework Init
    // I.e. this must be called after all clients have been declared and initialised.
    public class StorageController
    {
        /// <summary>
        /// Set once by BeginInit through the private setter, and read through TheInstance.
        /// </summary>
        private static StorageController s_theInstance;

        private readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(StorageController), SourceLevels.Information);
        private readonly object m_lock = new object();
        private readonly Dictionary<string, StorageClientRegistry> m_clientRegistries = new Dictionary<string, StorageClientRegistry>();

        private StorageController()
        {
            // The diagnostic commands object is given this controller, and no reference to it is
            // kept here.
            new ControllerDiagCmds(this);
        }

        /// <summary>
        /// Asserts when BeginInit has not run yet, and the setter asserts on a second BeginInit, so
        /// BeginInit may run only once.
        /// </summary>
        public static StorageController TheInstance
        {
            get
            {
                UtilsLib.PriroraAssert.Assert(s_theInstance != null, "No Created Instance!");
                return s_theInstance;
            }

            private set
            {
                UtilsLib.PriroraAssert.Assert(s_theInstance == null, "Instance has been created already!");
                s_theInstance = value;
            }
        }

        public static void BeginInit()
        {
            TheInstance = new StorageController();
        }

        // public void to allow FileLoader / FileSaver Init to use this function
        public void CreateNewStorageClientRegistry(
            string clientRegistryName,
            string autoSaveFileName,
            string rootDirPath,
            int fileVersion,
            FileOperationCompletedCallback fileOperationCompletedCallback)
        {
            // The root path check reads the dictionary under the same lock as the insert that
            // follows.
            lock (m_lock)
            {
                // An invalid root is reported through PriroraAssert.Fail before the name is
                // checked.
                if (!ValidateRootDirPath(rootDirPath))
                {
                    UtilsLib.PriroraAssert.Fail("CreateNewStorageClientRegistry registries cannot share root path " + rootDirPath);
                }
                // A duplicate name is traced, and the existing registry is kept unchanged.
                if (!m_clientRegistries.ContainsKey(clientRegistryName))
                {
                    m_clientRegistries[clientRegistryName] = new StorageClientRegistry(clientRegistryName,
                        autoSaveFileName,
                        rootDirPath,
                        fileVersion,
                        fileOperationCompletedCallback);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "CreateNewStorageClientRegistry, a registry with the name \"{0}\" already exists", clientRegistryName);
                }
            }
        }

        // clients defined to framework during startup i.e. Init this must be called after all clients are declared and initialised
        public void RegisterStorageClient(string clientRegistryName, StorageClient client, AutosaveType autosaveType)
        {
            // Registry names must be non-blank. An unknown name is traced rather than thrown.
            UtilsLib.PriroraAssert.Assert(!string.IsNullOrWhiteSpace(clientRegistryName));
            s_trace.TraceEvent(TraceEventType.Information, 0, "RegisterStorageClient registering client with name \"{0}\" for \"{1}\"", client.Name(), clientRegistryName);
            lock (m_lock)
            {
                if (m_clientRegistries.ContainsKey(clientRegistryName))
                {
                    // The registry itself rejects the client once FinishInit has run for it.
                    m_clientRegistries[clientRegistryName].RegisterClient(client, autosaveType);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "RegisterStorageClient, cannot find the registry name \"{0}\"", clientRegistryName);
                }
            }
        }

        public void SetMementoDataApplier(string clientRegistryName, MementoDataApplier mementoDataApplier)
        {
            lock (m_lock)
            {
                if (m_clientRegistries.TryGetValue(clientRegistryName, out var clientRegistry))
                {
                    // The registry refuses replacement after FinishInit, tracing an error.
                    clientRegistry.SetMementoDataApplier(mementoDataApplier);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "SetMementoDataApplier cannot find this client registry " + clientRegistryName);
                }
            }
        }

        // Public means the FileLoader / FileSaver Init can use this function.
        public ClientRegistryFileOperationData QueueFileStorageOperation(
            string clientRegistryName, string filePath, FileOperation fileOperation)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0,
                "QueueFileStorageOperation called for registry {0} with path \"{1}\", operation {2}",
               clientRegistryName, filePath, fileOperation);

            // Returns null both when the name is unknown, which is not traced, and when the
            // registry refuses the operation.
            lock (m_lock)
            {
                if (m_clientRegistries.TryGetValue(clientRegistryName, out var clientRegistry))
                {
                    return clientRegistry.QueueStorageFileOperation(filePath, fileOperation);
                }
            }

            return null;
        }

        // User can no longer define other FileStorageClientRegistry or Clients now FinishInit has been called
        public void FinishInit(string clientRegistryName)
        {
            lock (m_lock)
            {
                if (m_clientRegistries.TryGetValue(clientRegistryName, out var clientRegistry))
                {
                    // A second FinishInit for the same registry asserts, because its state is no
                    // longer RegisteringClients.
                    UtilsLib.PriroraAssert.Assert(clientRegistry.RegistryState == StorageClientRegistry.State.RegisteringClients);
                    clientRegistry.SetReadyForCommands();
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "FinishInit: no registry with name: {0}", clientRegistryName);
                }
            }
        }

        /// <summary>
        /// Returns false with a trace when the directory is missing or another registry already
        /// uses it. The comparison is ordinal, so "Data" and "data", or a path with and without a
        /// trailing separator, count as different roots.
        /// </summary>
        private bool ValidateRootDirPath(string rootDirPath)
        {
            if (!Directory.Exists(rootDirPath))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "ValidateRootDirPath, missing root directory path \"{0}\"", rootDirPath);
                return false;
            }
            if (m_clientRegistries.Values.Any(cr =>
                cr.RootDirPath.Equals(rootDirPath, StringComparison.Ordinal)))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "ValidateRootDirPath, root directory path \"{0}\" already used.", rootDirPath);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Prints one summary line per registry.
        /// </summary>
        internal void ShowDiagInfo()
        {
            foreach (var registry in m_clientRegistries.Values)
            {
                Console.WriteLine(registry.ToString());
            }
        }

        /// <summary>
        /// An unknown key prints nothing.
        /// </summary>
        internal void ShowDetailedInfo(string registryKey)
        {
            if (m_clientRegistries.TryGetValue(registryKey, out var clientRegistry))
            {
                clientRegistry.Show("   ");
            }
        }
    }
}
