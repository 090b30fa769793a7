/*
 * Base for a worker that runs OnRun on one background thread registered with ThreadManager.
 * StopRunning signals StopEvent and waits briefly for the thread, so OnRun is expected to watch
 * StopEvent and return once it is set. Starting again first stops any live run.
 */
using System;
using System.Threading;

namespace PRIRORA.UtilsLib
{
    public abstract class RunableThread : IDisposable
    {
        private readonly ManualResetEvent m_stopEvent = new ManualResetEvent(false);
        private Thread m_thread;

        protected abstract void OnRun();

        protected ManualResetEvent StopEvent => m_stopEvent;

        public bool IsRunning => m_thread != null && m_thread.IsAlive;

        public virtual void StartRunning(string threadName)
        {
            if (IsRunning)
            {
                StopRunning();
            }

            m_thread = new Thread(OnRun)
            {
                IsBackground = true,
                Name = threadName
            };

            // Reset before Start so that a new run does not see the Set left by an earlier
            // StopRunning.
            m_stopEvent.Reset();
            m_thread.Start();

            ThreadManager.Add(m_thread);

            // Waits until the thread has started. An OnRun that returns at once may already have
            // ended, so IsRunning can be false on return.
            while (!m_thread.IsAlive && (m_thread.ThreadState & ThreadState.Unstarted) != 0)
            {
                Thread.Sleep(1);
            }
        }

        public virtual void StopRunning()
        {
            if (IsRunning)
            {
                m_stopEvent.Set();
                // Waits at most 2000 ms; the reference is dropped either way, so IsRunning reports
                // false even if OnRun has not yet returned.
                m_thread.Join(2000);
                m_thread = null;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                StopRunning();
                m_stopEvent.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
