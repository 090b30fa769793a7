/*
 * Defines the actions a queued file operation can carry: load, save, background autosave, restore
 * and clear, each run by StorageClientRegistry against its clients. The sealed TheAction casts the
 * operation to ClientRegistryFileOperationData and passes it through
 * CallTheActionAndHandleExceptions. That method turns each kind of failure into a user-readable
 * ErrorStr and rethrows for the registry to log. Load and restore clear client data again if they
 * fail, so a failed read leaves clients cleared rather than partly loaded. Results come back
 * through ResultPathInfoStr and ErrorStr on the operation.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Security;
using System.Xml;
using PRIRORA.SettingsFileStorage.Storage;

namespace PRIRORA.SettingsFileStorage
{
    internal abstract class StorageFileOperationAction : StorageOperationAction
    {
        internal sealed override void TheAction(StorageClientRegistry storageClientRegistry, ClientRegistryOperationData operation)
        {
            // The as cast gives null for an operation that is not a file operation.
            CallTheActionAndHandleExceptions(storageClientRegistry, operation as ClientRegistryFileOperationData);
        }

        internal abstract void TheFileOperationAction(
            StorageClientRegistry storageClientRegistry,
            ClientRegistryFileOperationData operation);

        internal void CallTheActionAndHandleExceptions(
            StorageClientRegistry storageClientRegistry,
            ClientRegistryFileOperationData operation)
        {
            // Catch order matters: FileNotFoundException and DirectoryNotFoundException derive
            // from IOException, so they must come before it, and the general Exception case comes
            // last. Every branch rethrows after setting ErrorStr.
            try
            {
                TheFileOperationAction(storageClientRegistry, operation);
            }
            catch (InvalidOperationException ex)
            {
                // Malformed XML wrapped in an InvalidOperationException is reported as possible
                // corruption, and other InvalidOperationExceptions get a general message.
                if (ex.InnerException is XmlException)
                {
                    operation.ErrorStr = "Can't read the data in a file. It may be corrupt.";
                }
                else
                {
                    operation.ErrorStr = "An error occurred during reading or writing a file.";
                }
                throw;
            }
            catch (SecurityException)
            {
                operation.ErrorStr = "Can't read or write the data in a file due to security settings.";
                throw;
            }
            catch (SerializationException)
            {
                operation.ErrorStr = "Can't read or write the data in a file, bad data or file corruption.";
                throw;
            }
            catch (UnauthorizedAccessException ex)
            {
                operation.ErrorStr = "Access error : " + ex.Message;
                throw;
            }
            catch (FileNotFoundException ex)
            {
                operation.ErrorStr = "Could not find the file " + ex.FileName;
                throw;
            }
            catch (DirectoryNotFoundException)
            {
                operation.ErrorStr = "Cannot save the data as the folder or device is missing.";
                throw;
            }
            catch (IOException)
            {
                operation.ErrorStr = "Can't read or write the data in a file due to an I/O error.";
                throw;
            }
            catch (StorageClientOperationException ex)
            {
                // The client's own message is passed through unchanged.
                operation.ErrorStr = ex.Message;
                throw;
            }
            catch (Exception)
            {
                operation.ErrorStr = "A system error occurred during a file operation.";
                throw;
            }
        }

        /// <summary>
        /// Used while a failure is already being handled, so an exception from clearing is dropped
        /// and the original exception propagates.
        /// </summary>
        protected void ClearClientCatchingExceptions(StorageClientRegistry storageClientRegistry)
        {
            try
            {
                storageClientRegistry.ClearAllMementoData();
            }
            // ReSharper disable once EmptyGeneralCatchClause
            catch (Exception)
            { }
        }
    }

    internal class LoadAction : StorageFileOperationAction
    {
        internal override void TheFileOperationAction(
           StorageClientRegistry storageClientRegistry,
           ClientRegistryFileOperationData operation)
        {
            try
            {
                // On a wrong or unreadable version, nothing is cleared or loaded and no exception
                // is thrown. Only ErrorStr is set, and ResultPathInfoStr still receives the path.
                if (StorageClientFileOperations.TestIfFileVersionCorrect(storageClientRegistry, operation.Path))
                {
                    storageClientRegistry.ClearAllMementoData();
                    StorageClientFileOperations.LoadStorageClientData(storageClientRegistry, operation.Path);
                }
                else
                {
                    operation.ErrorStr = "Cannot read the saved data as its version cannot be read or is too new.";
                }
                operation.ResultPathInfoStr = operation.Path;
            }
            catch (Exception)
            {
                // Any failure clears every client again so no partial load remains, then the
                // exception goes on to the mapping in the base class.
                this.ClearClientCatchingExceptions(storageClientRegistry);
                throw;
            }
        }
    }

    internal class SaveAction : StorageFileOperationAction
    {
        internal override void TheFileOperationAction(
          StorageClientRegistry storageClientRegistry,
          ClientRegistryFileOperationData operation)
        {
            // The full save goes to the autosave file, which is then copied to the requested path,
            // so both hold the same data. If saving throws, no copy is made.
            StorageClientFileOperations.SaveStorageClientData(storageClientRegistry, storageClientRegistry.AutoSaveFilePath);
            StorageClientFileOperations.CopyFile(storageClientRegistry.AutoSaveFilePath, operation.Path);
            operation.ResultPathInfoStr = operation.Path;
        }
    }

    internal class BackgroundAutoSaveAction : StorageFileOperationAction
    {
        internal override void TheFileOperationAction(
          StorageClientRegistry storageClientRegistry,
          ClientRegistryFileOperationData operation)
        {
            // Writes only the autosave file, and operation.Path is not used.
            StorageClientFileOperations.SaveStorageClientData(storageClientRegistry, storageClientRegistry.AutoSaveFilePath);
            operation.ResultPathInfoStr = storageClientRegistry.AutoSaveFilePath;
        }
    }

    internal class RestoreAction : StorageFileOperationAction
    {
        internal override void TheFileOperationAction(StorageClientRegistry storageClientRegistry, ClientRegistryFileOperationData operation)
        {
            try
            {
                storageClientRegistry.ClearAllMementoData();
                // Restore reports a problem through restoredFileError instead of throwing, and
                // that text becomes ErrorStr.
                StorageClientFileOperations.RestoreClientDataFromMostRecent(storageClientRegistry, operation.Path,
                    out string restoredFilePath, out string restoredFileError);
                operation.ResultPathInfoStr = restoredFilePath;
                operation.ErrorStr = restoredFileError;
            }
            catch (Exception)
            {
                // A failure clears every client again before the exception reaches the base class
                // mapping.
                this.ClearClientCatchingExceptions(storageClientRegistry);
                throw;
            }
        }
    }

    internal class ClearAction : StorageFileOperationAction
    {
        internal override void TheFileOperationAction(StorageClientRegistry storageClientRegistry, ClientRegistryFileOperationData operation)
        {
            // Clearing does nothing before ReadyForCommands, because ClearAllMementoData checks
            // the registry state.
            storageClientRegistry.ClearAllMementoData();
        }
    }

    /// <summary>
    /// Base for every operation action. QueueCallbackAction calls TheAction with the registry and
    /// the operation.
    /// </summary>
    internal abstract class StorageOperationAction
    {
        internal abstract void TheAction(StorageClientRegistry storageClientRegistry, ClientRegistryOperationData operation);
    }
}
