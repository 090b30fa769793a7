/*
 * Base for queued registry operations. Each instance gets a process-wide increasing Uid and owns
 * an AutoResetEvent. The worker sets that event through SignalCompletion, and a caller blocks on
 * it with WaitForCompletion. Errors are reported by setting ErrorStr, and a null or empty value
 * counts as success. The extension method separates user-requested file operations from background
 * autosaves.
 */
using System;
using System.Threading;

namespace PRIRORA.SettingsFileStorage
{
    public static class ClientRegistryOperationDataEx
    {
        public static bool IsUserFileOperation(this ClientRegistryOperationData data)
        {
            return data is ClientRegistryFileOperationData operationData && 
                   !operationData.Operation.IsBackgroundFileOperation();
        }
    }

    public abstract class ClientRegistryOperationData : IDisposable
    {
        private static readonly object s_lock = new object();
        /// <summary>
        /// This starts at 1 and is incremented under s_lock, so concurrent constructors never get
        /// the same Uid.
        /// </summary>
        private static int s_uid = 1;
        private AutoResetEvent m_completionNotifier;

        private bool m_disposed;

        public int Uid { get; }

        public string RegistryName { get; }

        internal StorageOperationAction OperationAction { get; set; }

        public string ErrorStr { get; internal set; }

        protected ClientRegistryOperationData(string clientRegistryName)
        {
            RegistryName = clientRegistryName;
            m_completionNotifier = new AutoResetEvent(false);
            lock (s_lock)
                Uid = s_uid++;
        }

        public bool WaitForCompletion(int waitTimeoutMs = -1)
        {
            // Returns false after disposal (the notifier is then null) or on timeout, and the
            // default of -1 waits indefinitely. Because the event is auto-reset, only one waiter
            // is released per signal.
            return m_completionNotifier != null && m_completionNotifier.WaitOne(waitTimeoutMs);
        }

        public bool FinishedWithError()
        {
            return !string.IsNullOrEmpty(ErrorStr);
        }

        internal void SignalCompletion()
        {
            m_completionNotifier.Set();
        }

        public abstract string Description();

        public override string ToString()
        {
            return RegistryName + " " + Description() + " Error='" + ErrorStr + "'";
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    AutoResetEvent completionNotifier = m_completionNotifier;
                    m_completionNotifier = null;
                    completionNotifier.Dispose();
                }

                m_disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
