/*
 * A producer-consumer queue that runs queued actions in order on one dedicated background thread,
 * started by the constructor. Producers call EnqueueTask, which stores the action and signals the
 * auto-reset ItemAdded event. The consumer then wakes, runs everything that is queued and waits
 * again. Disposal through the PcQueue base clears Running and signals the event. The consumer then
 * leaves its loop, unregisters from QueueManager and sets ThreadFinished so that Dispose can
 * return.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
namespace PRIRORA.UtilsLib
{
    public sealed class PcActionQueue : PcQueue
    {
        private readonly ConcurrentQueue<Action> m_taskQ = new ConcurrentQueue<Action>();
        public PcActionQueue(string threadName, TraceSource trace, ThreadPriority priority = ThreadPriority.Normal)
                                    : base(threadName, trace)
        {
            // Running is set before the thread starts, so the consumer's loop condition is already
            // true on its first check.
            Running = true;
            var consumeThread = new Thread(Consume)
            {
                IsBackground = true,
                Name = threadName,
                Priority = priority,
            };
            ThreadManager.Add(consumeThread);
            consumeThread.Start();
        }
        public void EnqueueTask(Action action)
        {
            // Once disposal has begun, new work is refused with ObjectDisposedException.
            if (!Running)
            {
                throw new ObjectDisposedException("You can't add things to a " + nameof(PcActionQueue) + " which has been disposed.");
            }
            // When a maximum is set and reached, the action is dropped. The error is traced only
            // once until the consumer next drains the queue and clears WarnedOfMaxDepth. Example:
            // with MaxDepth 100 and 100 actions waiting, the 101st is dropped.
            if (MaxDepth.HasValue && m_taskQ.Count >= MaxDepth.Value)
            {
                if (!WarnedOfMaxDepth)
                {
                    Trace.TraceEvent(TraceEventType.Error, 0, $"Enqueue: Queue max depth of {MaxDepth.Value} reached.");
                    WarnedOfMaxDepth = true;
                }
            }
            else
            {
                m_taskQ.Enqueue(action);
                int depth = m_taskQ.Count;
                // DeepestDepth keeps the largest queue length seen.
                if (depth > DeepestDepth)
                {
                    DeepestDepth = depth;
                }
            }
            // The event is signalled even when the action was dropped, so the consumer still wakes
            // and works through the backlog.
            ItemAdded.Set();
        }
        private void Consume()
        {
            try
            {
                // The cast selects the string overload of ThreadManager.Add.
                ThreadManager.Add((string)null);
                while (Running && !LifetimeManagement.ApplicationIsShuttingDown)
                {
                    // An auto-reset event merges several Sets into one wake-up. That is why the
                    // inner loop drains the whole queue instead of taking one action per signal.
                    ItemAdded.WaitOne();
                    if (!Running)
                    {
                        break;
                    }
                    try
                    {
                        while (Running)
                        {
                            Action action;
                            if (!m_taskQ.TryDequeue(out action))
                            {
                                break;
                            }
                            // Checked again for each action, so an action dequeued after disposal
                            // has started is discarded rather than run.
                            if (Running)
                            {
                                action();
                            }
                        }
                        WarnedOfMaxDepth = false;
                    }
                    catch (Exception e)
                    {
                        Trace.TraceEvent(TraceEventType.Error, 0, "PcActionQueue: Consume thread \"{0}\" got exception in action: {1}", ThreadName, e);
                        // ProcessUtil makes this false, so the exception is only traced and the
                        // consumer goes back to waiting for work.
                        if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                        {
                            throw;
                        }
                    }
                }
                // Cleanup runs only after disposal. If the loop ended because the application is
                // shutting down, the queue stays registered, but ThreadFinished is set in both
                // cases.
                if (!Running)
                {
                    ItemAdded.Dispose();
                    QueueManager.Remove(QueueIndex);
                }
                ThreadFinished.Set();
            }
            catch (Exception e)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, "PcActionQueue: Consume thread \"{0}\" got exception: {1}", ThreadName, e);
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
        }
        public override int CurrentDepth => m_taskQ.Count;
    }
}
