/*
 * Runs the derived class's TaskCallback on the thread pool, once per RunTask call. It stores the
 * value in PendingResult and raises Completing on the worker thread before the task completes.
 * Cancellation is cooperative: AbortTask only cancels the token, which TaskCallback can observe
 * through Cancellation and which stops a task that has not yet started.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRORA.UtilsLib
{
    public abstract class TaskRunner<TResult> : DisposableObject
    {
        private readonly string m_taskName;
        private Task<TResult> m_task;
        private CancellationTokenSource m_cancellation;
        private volatile bool m_isDisposed;

        protected abstract TResult TaskCallback();

        protected TaskRunner(string taskName)
        {
            m_taskName = taskName;
            m_cancellation = new CancellationTokenSource();
        }

        protected CancellationTokenSource Cancellation => m_cancellation;

        public TResult PendingResult { get; private set; }

        public void RunTask()
        {
            // Each call starts a new task and replaces m_task, so GetTask returns the most recent
            // one.
            m_task = Task.Run(() =>
            {
                try
                {
                    ThreadManager.AddAndSetDebugName(m_taskName);
                    // PendingResult is set before Completing is raised, so handlers can read it.
                    PendingResult = TaskCallback();
                    OnCompleting();
                    return PendingResult;
                }
                catch (Exception e)
                {
                    Console.WriteLine("TaskRunner '{0}' RunTask: Exception {1}", m_taskName, e);
                    // An exception from TaskCallback or a Completing handler is logged. Rethrowing
                    // faults the task; otherwise the task completes with default(TResult).
                    if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    {
                        throw;
                    }
                    return default(TResult);
                }
                finally
                {
                    // Pool threads are reused, so the debug name is cleared however the callback
                    // ends.
                    ThreadManager.ClearDebugName();
                }

            }, Cancellation.Token);
        }

        public Task<TResult> GetTask()
        {
            return m_task;
        }

        public void AbortTask()
        {
            Cancellation.Cancel();
        }

        public event EventHandler Completing;

        private void OnCompleting()
        {
            Completing?.Invoke(this, EventArgs.Empty);
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                // m_isDisposed makes a second Dispose skip the cleanup while still calling
                // base.Dispose.
                if (!canDisposeManagedResources || m_isDisposed)
                {
                    return;
                }

                Completing = null;

                m_task = null;

                m_cancellation.Dispose();
                m_cancellation = null;

                m_isDisposed = true;
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}
