/*
 * Works like PcActionQueue, except that producers queue data items of type T. One handler,
 * supplied at construction, processes each item on the queue's own background thread. Items that
 * will not reach the handler because the queue has stopped are disposed if they implement
 * IDisposable. This happens both during the last drain and in a final sweep before the thread
 * unregisters from QueueManager.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
namespace PRIRORA.UtilsLib
{
    public sealed class PcDataQueue<T> : PcQueue
    {
        private readonly ConcurrentQueue<T> m_taskQ = new ConcurrentQueue<T>();
        /// <summary>
        /// Called only on the consumer thread, so it handles one item at a time, in enqueue order.
        /// </summary>
        private readonly Action<T> m_action;
        public PcDataQueue(string threadName, TraceSource trace, Action<T> action, ThreadPriority priority = ThreadPriority.Normal)
            : base(threadName, trace)
        {
            m_action = action;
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
        public void Enqueue(T data)
        {
            if (!Running)
            {
                throw new ObjectDisposedException("You can't add things to a " + nameof(PcDataQueue<T>) + " which has been disposed.");
            }
            // Over the limit, the item is discarded without reaching the handler. The error is
            // traced once until the next full drain resets WarnedOfMaxDepth.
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
                m_taskQ.Enqueue(data);
                int depth = m_taskQ.Count;
                if (depth > DeepestDepth)
                {
                    DeepestDepth = depth;
                }
            }
            // The event is signalled even for a discarded item, so the consumer keeps working on
            // what is queued.
            ItemAdded.Set();
        }
        private void Consume()
        {
            try
            {
                ThreadManager.Add((string)null);
                while (Running && !LifetimeManagement.ApplicationIsShuttingDown)
                {
                    // Several Sets merge into one wake-up of the auto-reset event, so each wake-up
                    // drains everything queued.
                    ItemAdded.WaitOne();
                    if (!Running)
                    {
                        break;
                    }
                    try
                    {
                        while (Running)
                        {
                            T data;
                            if (!m_taskQ.TryDequeue(out data))
                            {
                                break;
                            }
                            // Items dequeued after disposal has begun are disposed instead of
                            // being handled.
                            if (Running)
                            {
                                m_action(data);
                            }
                            else
                            {
                                (data as IDisposable)?.Dispose();
                            }
                        }
                        WarnedOfMaxDepth = false;
                    }
                    catch (Exception e)
                    {
                        Trace.TraceEvent(TraceEventType.Error, 0, "PcDataQueue: Consume thread \"{0}\" got exception in action: {1}", ThreadName, e);
                        if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                        {
                            throw;
                        }
                    }
                }
                if (!Running)
                {
                    // Final sweep for items the loop never reached. For example, items still
                    // queued when the consumer woke, saw Running false and broke out before
                    // draining are disposed here.
                    while (m_taskQ.TryDequeue(out T data))
                    {
                        (data as IDisposable)?.Dispose();
                    }
                    ItemAdded.Dispose();
                    QueueManager.Remove(QueueIndex);
                }
                ThreadFinished.Set();
            }
            catch (Exception e)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, "PcDataQueue: Consume thread \"{0}\" got exception: {1}", ThreadName, e);
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
        }
        public override int CurrentDepth => m_taskQ.Count;
    }
}
