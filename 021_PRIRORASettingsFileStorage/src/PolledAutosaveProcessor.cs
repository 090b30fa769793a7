/*
 * Autosave strategy for clients that are polled for unsaved data. A background thread started in
 * the constructor waits for a change notification and then waits until no user operation is
 * pending or running. It then sleeps a fixed delay and queues a background autosave if any polled
 * client reports DataChanges. The registry drives State through SetPendingAndInProgressStates, and
 * state reads and the save decision happen under m_stateChangeLock. Dispose sets the wait event to
 * wake the thread and marks the instance disposed so the loop can exit.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.UtilsLib;

namespace PRIRORA.SettingsFileStorage
{
    internal class PolledAutosaveProcessor : AutosaveProcessor, IDisposable
    {
        /// <summary>
        /// Packs two independent flags into one enum: pending (a user operation is queued) and in
        /// progress (one is running). CheckingForChanges means neither flag is set.
        /// </summary>
        public enum State
        {
            CheckingForChanges,
            UserOperationPending,
            UserOperationInProgress,
            UserOperationPendingAndInProgress
        };
        
        private State m_state = State.CheckingForChanges;
        private const int DelayBetweenSavesMs = 5000;
        private const int ShortPollingDelayMs = 1000;
        private readonly object m_stateChangeLock = new object();
        /// <summary>
        /// The event is auto-reset, so several notifications that arrive before the poller waits
        /// collapse into one pass.
        /// </summary>
        private readonly AutoResetEvent m_checkForChangesWaitEvent = new AutoResetEvent(false);

        public PolledAutosaveProcessor(string name, StorageClientRegistry registry, ClientsStore clientsStore)
            : base(name, AutosaveType.Polled, registry, clientsStore)
        {
            // A lowest-priority background thread, so it does not keep the process alive.
            Thread thread = new Thread(CheckForChanges) {IsBackground = true, Priority = ThreadPriority.Lowest};
            thread.Start();
            ThreadManager.Add(thread);
        }

        public override bool NeedToSave
        {
            get
            {
                lock (m_stateChangeLock)
                {
                    // This is computed live from the clients, which is why ResetNeedToSave has
                    // nothing to clear.
                    return Clients.Any(client => client.DataChanges);
                }
            }
        }

        State CurrentState
        {
            get
            {
                lock (m_stateChangeLock)
                {
                    return m_state;
                }
            }
        }
        

        /// <summary>
        /// Sets pending from the argument and keeps the current in-progress flag unless inProgress
        /// is given. For example, from UserOperationInProgress, (true) gives
        /// UserOperationPendingAndInProgress and (false, false) gives CheckingForChanges.
        /// </summary>
        public void SetPendingAndInProgressStates(bool pending, bool? inProgress = null)
        {
            lock (m_stateChangeLock)
            {
                var oldState = m_state;
                bool isInProgress = CurrentState == State.UserOperationPendingAndInProgress ||
                                    CurrentState == State.UserOperationInProgress;
                if (inProgress.HasValue && inProgress != isInProgress)
                    isInProgress = inProgress.Value;
                if (isInProgress)
                    m_state = (pending) ? State.UserOperationPendingAndInProgress : State.UserOperationInProgress;
                else
                    m_state = (pending) ? State.UserOperationPending : State.CheckingForChanges;
                s_trace.TraceEvent(TraceEventType.Verbose, $"{Name} SetPendingAndInProgressStates called {oldState} -> {m_state}");

            }
        }

        public override void ResetNeedToSave()
        {
        }

        public override void ClientNeedToSaveChanged(object sender, EventArgs e)
        {
            lock (m_stateChangeLock)
            {
                // The wake-up is skipped while a user operation is pending. A change made while
                // one is only in progress still wakes the poller, which then waits for that
                // operation to finish.
                if ((CurrentState != State.UserOperationPendingAndInProgress) &&
                    (CurrentState != State.UserOperationPending))
                {
                    if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                    {
                        s_trace.TraceEvent(TraceEventType.Verbose, $"{Name} ClientNeedToSaveChanged called origin={sender}");
                    }

                    m_checkForChangesWaitEvent.Set();
                }
            }
        }

        private void CheckForChanges()
        {
            try
            {
                ThreadManager.AddAndSetDebugName(Name + " Changes Poller");
                while (!Disposed && !LifetimeManagement.ApplicationHasBegunShuttingDown)
                {
                    m_checkForChangesWaitEvent.WaitOne();
                    s_trace.TraceEvent(TraceEventType.Verbose, Name + " CheckForChanges starting pass.");
                    // Polls every second until no user operation is pending or running, so the
                    // save decision waits for user operations to clear.
                    while (CurrentState != State.CheckingForChanges)
                    {
                        s_trace.TraceEvent(TraceEventType.Verbose,
                            $"{Name} CheckForChanges sleeping for {ShortPollingDelayMs}.");
                        Thread.Sleep(ShortPollingDelayMs);
                    }

                    // The delay batches further changes into one save. The state is checked again
                    // after it because a user operation may have started during the sleep.
                    Thread.Sleep(DelayBetweenSavesMs);

                    if (!Disposed && !LifetimeManagement.ApplicationHasBegunShuttingDown)
                    {
                        lock (m_stateChangeLock)
                        {
                            if (CurrentState == State.CheckingForChanges)
                            {
                                bool needToSave = NeedToSave;
                                s_trace.TraceEvent(TraceEventType.Verbose, $"{Name} CheckForChanges called NeedToSave={needToSave}");
                                if (needToSave)
                                {
                                    Registry.QueueStorageFileOperation(string.Empty,
                                        NetworkTypes.FileAssignerArgs.Commands.FileOperation.BackgroundAutoSave);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, $"{Name} CheckForChanges threw {ex}");
                // Rethrows only when unhandled exceptions are set to terminate the process.
                // Otherwise the thread ends after tracing, and polling stops.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources && m_checkForChangesWaitEvent != null)
            {
                // Setting the event wakes a poller blocked in WaitOne so its loop can see Disposed
                // and exit.
                m_checkForChangesWaitEvent.Set();
                m_checkForChangesWaitEvent.Dispose();
                Disposed = true;
            }
        }

        public bool Disposed { get; set; }

        [System.Reflection.Obfuscation(Exclude=true, Feature = "renaming")]
        public void Dispose()
        {
            Dispose(canDisposeManagedResources: true);
            GC.SuppressFinalize(this);
        }
    }
}
