/*
 * Items may be added from several threads, since AddData and ProcessBatch share the list under its
 * lock. The first item added to an empty list arms a one-shot timer, and when it fires,
 * ProcessBatch takes every item collected and hands them to the action together. A failing action
 * is traced and rethrown only when ProcessUtil.UnhandledExceptionsTerminateProcess is set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Collects items and hands them to the batch action together: the first item added starts a
    /// wait of the timeout, and everything added until it ends goes in the one batch.
    /// </summary>
    public class Batcher<T>
    {
        private readonly string m_name;
        private readonly TraceSource m_trace;
        private readonly Action<T[]> m_processBatch;
        private readonly int m_timeoutMilliseconds;
        private readonly List<T> m_items = new List<T>();
        private readonly Timer m_timer;

        public Batcher(string name, TraceSource trace, Action<T[]> processBatch, int timeoutMilliseconds = 1000)
        {
            m_name = name;
            m_trace = trace;
            m_processBatch = processBatch;
            m_timeoutMilliseconds = timeoutMilliseconds;
            // Starts disarmed; only AddData arms it.
            m_timer = new Timer(_ => ProcessBatch(), null, Timeout.Infinite, Timeout.Infinite);
        }

        public void AddData(T item)
        {
            lock (m_items)
            {
                m_items.Add(item);
                // Only the add that makes the count 1 arms the timer, so later adds never push the
                // deadline back. With a timeout of 1000, items added at 0 ms and 900 ms both go
                // out at 1000 ms.
                if (m_items.Count == 1)
                    m_timer.Change(m_timeoutMilliseconds, Timeout.Infinite);
            }
        }

        private void ProcessBatch()
        {
            T[] batch;
            lock (m_items)
            {
                // The list is copied and cleared under the lock, and the action runs outside it,
                // so adds made during processing start the next batch.
                batch = m_items.ToArray();
                m_items.Clear();
            }
            if (batch.Length == 0)
                return;
            try
            {
                m_processBatch(batch);
            }
            catch (Exception e)
            {
                m_trace?.TraceEvent(TraceEventType.Error, 0, "Batcher {0} failed processing {1} items: {2}", m_name, batch.Length, e);
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
        }
    }
}
