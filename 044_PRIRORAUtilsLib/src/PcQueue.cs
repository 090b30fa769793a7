/*
 * Shared base for the producer-consumer queues. It gives each instance a unique index and
 * registers it with QueueManager. It holds the events and counters shared by producers and the
 * consumer thread. It also implements a disposal that stops the consumer and waits for it. Derived
 * classes own the storage and the thread, and their consumer sets ThreadFinished on exit, which is
 * what Dispose waits for.
 */
using System;
using System.Threading;
namespace PRIRORA.UtilsLib
{
    public abstract class PcQueue : IDisposable
    {
        private static readonly object s_nextQueueIndexLock = new object();
        private static int s_nextQueueIndex;
        private const int DisposeTimeoutMs = 2000;
        private int m_disposeStarted;

        protected PcQueue(string threadName, System.Diagnostics.TraceSource trace)
        {
            ThreadName = threadName;
            Trace = trace;
            // The lock makes the read and increment a single step, so two queues built at the same
            // moment cannot share an index; the first queue gets 0.
            lock (s_nextQueueIndexLock)
            {
                QueueIndex = s_nextQueueIndex;
                ++s_nextQueueIndex;
            }
            QueueManager.Add(QueueIndex, this);
        }
        protected int QueueIndex { get; }
        protected AutoResetEvent ItemAdded { get; } = new AutoResetEvent(false);
        protected AutoResetEvent ThreadFinished { get; } = new AutoResetEvent(false);
        public string ThreadName { get; }
        /// <summary>
        /// Null until SetMaximumDepth is called, which means no limit.
        /// </summary>
        public int? MaxDepth { get; private set; }
        protected bool WarnedOfMaxDepth { get; set; }
        protected System.Diagnostics.TraceSource Trace { get; }
        public bool Running { get; protected set; }
        public abstract int CurrentDepth { get; }
        public int DeepestDepth { get; protected set; }

        public void SetMaximumDepth(int depth)
        {
            MaxDepth = depth;
        }
        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
            {
                // Interlocked.Exchange lets only the first Dispose call continue; later or
                // concurrent calls return at once.
                if (Interlocked.Exchange(ref m_disposeStarted, 1) != 0)
                {
                    return;
                }
                Running = false;
                ItemAdded.Set();
                // Waits up to 2000 ms for the consumer. On timeout, the error is traced and
                // ThreadFinished is left undisposed.
                if (ThreadFinished.WaitOne(DisposeTimeoutMs))
                {
                    ThreadFinished.Dispose();
                    return;
                }
                Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Dispose: Timed out waiting for the consume thread to finish");
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
