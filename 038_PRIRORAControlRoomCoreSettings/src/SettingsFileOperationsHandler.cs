/*
 * Accepts load, save, restore-from-auto-save and clear requests for one client registry and runs
 * at most one at a time through the storage controller. A request is queued only when no other
 * request is active. The operation data the controller returns becomes the active request, and a
 * background task waits for it to finish and then clears it. Each change between having and not
 * having an active request raises ActiveRequestDataChanged, with a flag saying whether one is
 * active. The active request field is read and written under one lock, shared by the calling
 * thread and the waiting task.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using PRIRORA.NetworkTypes.FileAssignerArgs.Commands;
using PRIRORA.SettingsFileStorage;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Settings
{
    /// <summary>
    /// Carries whether a settings file operation is now active.
    /// </summary>
    public class SettingsOperationStateEventArgs : EventArgs
    {
        public SettingsOperationStateEventArgs(bool state)
        {
            State = state;
        }

        public bool State { get; }
    }

    public class SettingsFileOperationsHandler : IDisposable
    {
        public event EventHandler<SettingsOperationStateEventArgs> ActiveRequestDataChanged;

        public SettingsFileOperationsHandler(string regName, StorageController settingsFileStorageController)
        {
            m_controller = settingsFileStorageController;
            m_registryName = regName;
        }

        public void RequestLoad(string newLoadPath)
        {
            HandleRequest(new SettingsFileOperationRequest(FileOperation.Load, newLoadPath, m_registryName));
        }

        public void RequestSave(string savePath)
        {
            HandleRequest(new SettingsFileOperationRequest(FileOperation.Save, savePath, m_registryName));
        }

        public void RequestRestoreFromMostRecent(string userFilePath)
        {
            HandleRequest(new SettingsFileOperationRequest(FileOperation.RestoreFromAutoSave, userFilePath, m_registryName));
        }

        public void RequestClear()
        {
            // Clear works on no file, so no path is passed.
            HandleRequest(new SettingsFileOperationRequest(FileOperation.Clear, null, m_registryName));
        }

        public void HandleRequest(FileOperationRequest request)
        {
            try
            {
                var operationRequest = (request as SettingsFileOperationRequest);
                if (operationRequest != null)
                {
                    // Requests built by the Request methods always carry this handler's registry
                    // name; the assert checks requests passed in directly.
                    PriroraAssert.Assert(operationRequest.ClientRegistryName == m_registryName);
                    QueueAndStoreNewRequest(operationRequest);
                }
                else
                {
                    // Any other request type is rejected; the exception is logged in the catch
                    // below and rethrown to the caller.
                    throw new ArgumentException("Bad request type", "request");
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"HandleRequest {m_registryName} failed with exception: {e}");
                throw;
            }
        }

        private ClientRegistryFileOperationData QueueAndStoreNewRequest(SettingsFileOperationRequest sfor)
        {
            lock (m_currentRequestDataLock)
            {
                // A request that arrives while another is active is dropped with a warning, and
                // null is returned instead of queuing it.
                if (m_currentActiveRequestData == null)
                {
                    var regFileData = m_controller.QueueFileStorageOperation(sfor.ClientRegistryName, sfor.OperationFilePath, sfor.SettingsFileOperation);
                    // A null result from the controller means nothing was queued, so no request
                    // becomes active and no waiting task starts.
                    if (regFileData != null)
                    {
                        // The task is started while the lock is still held, so it cannot read the
                        // active request until this method has stored it and released the lock.
                        SetCurrentActiveRequestData(regFileData);
                        s_trace.TraceEvent(TraceEventType.Information, "QueueAndStoreNewRequest " + m_registryName + " new active request " + m_currentActiveRequestData.Description() + " started.");
                        Task.Run(() => WaitForRequestCompletionAction());
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Error, "QueueAndStoreNewRequest " + m_registryName + " failed to queue request");
                    }
                    return regFileData;
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, $"QueueAndStoreNewRequest {m_registryName} cannot start a new request as there's already an active one (ID={m_currentActiveRequestData.Uid})");
                    return null;
                }
            }
        }

        private void WaitForRequestCompletionAction()
        {
            ClientRegistryFileOperationData currentRequestData = null;
            try
            {
                ThreadManager.AddAndSetDebugName("SettingsFileOperationsHandler.WaitForRequestCompletionAction " + m_registryName);
                // The active request is copied out under the lock and then waited on outside it,
                // so new requests and other lock users are not blocked during the wait.
                lock (m_currentRequestDataLock)
                {
                    if (m_currentActiveRequestData != null)
                    {
                        currentRequestData = m_currentActiveRequestData;
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, "WaitForRequestCompletionAction " + m_registryName + " no valid request data!");
                        return;
                    }
                }
                currentRequestData.WaitForCompletion(-1);
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"WaitForRequestCompletionAction {m_registryName} threw with {e}");
                // Whether the exception escapes the task depends on this process-wide setting;
                // otherwise it is only logged.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
            finally
            {
                // The finally clears the active request whether the wait finished or threw, so a
                // new request can be queued afterwards. If no request was found, nothing is
                // cleared.
                lock (m_currentRequestDataLock)
                {
                    if (currentRequestData != null)
                    {
                        s_trace.TraceEvent(TraceEventType.Verbose, $"WaitForRequestCompletionAction {m_registryName} request ID {currentRequestData.Uid} has now finished.");
                        SetCurrentActiveRequestData(null);
                    }
                }
                ThreadManager.ClearDebugName();
            }
        }

        private void SetCurrentActiveRequestData(ClientRegistryFileOperationData data)
        {
            // Setting the same value again raises no event. Both callers hold the request lock, so
            // handlers run inside it.
            if (m_currentActiveRequestData != data)
            {
                m_currentActiveRequestData = data;
                if (ActiveRequestDataChanged != null)
                {
                    ActiveRequestDataChanged(this, new SettingsOperationStateEventArgs(m_currentActiveRequestData != null));
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the active request data is disposed; with none active there is nothing to release.
        /// </summary>
        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
            {
                m_currentActiveRequestData?.Dispose();
            }
        }

        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SettingsFileOperationsHandler", SourceLevels.Information);
        private readonly StorageController m_controller;

        private ClientRegistryFileOperationData m_currentActiveRequestData;
        private readonly object m_currentRequestDataLock = new object();
        private readonly string m_registryName;
    }
}
