/*
 * Runs one background thread that draws legend and value updates onto tile displays, coalescing
 * requests so each display draws only its latest pending data. Producers write into two
 * dictionaries under one lock and enqueue a display only if it has no pending data yet. An
 * AutoResetEvent wakes the worker, which drains the queue, applying legend before value for each
 * display.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement
{
    public class TileBitmapValueLegendUpdater : Singleton<TileBitmapValueLegendUpdater>
    {
        /// <summary>
        /// The thread is a background thread, so it does not keep the process alive. It idles at
        /// BelowNormal priority.
        /// </summary>
        public TileBitmapValueLegendUpdater()
        {
            Thread updateDisplaysThread = new Thread(UpdateDisplaysThread)
            {
                IsBackground = true,
                Name = "Tile Bitmap Value and Legend Display Update Thread",
                Priority = UpdateDisplayThreadPriority
            };

            ThreadManager.Add(updateDisplaysThread);

            updateDisplaysThread.Start();
        }

        /// <summary>
        /// A legend update discards any pending value for the display and replaces any pending
        /// legend. Because either earlier entry means the display is already queued, it is enqueued
        /// only when neither existed.
        /// </summary>
        public void QueueDisplayPrepareData(IDisplaysLegendOrValue display, PrepareEventArgs prepareData)
        {
            lock (m_pendingDataLock)
            {
                bool hasQueuedItems = false;

                // If we have pending value data, we'll replace it with legend prepare data:
                if (m_pendingValueData.ContainsKey(display))
                {
                    m_pendingValueData.Remove(display);
                    hasQueuedItems = true;
                }

                // If we don't already have legend data and haven't found any existing queued items, we'll add them:
                if (!hasQueuedItems)
                {
                    hasQueuedItems = m_pendingLegendData.ContainsKey(display);
                }

                m_pendingLegendData[display] = new LegendUpdateData
                {
                    PrepareData = prepareData
                };

                if (!hasQueuedItems)
                {
                    m_displaysToUpdate.Enqueue(display);
                }
            }

            // Signalled outside the lock. Several signals before the worker wakes collapse into
            // one, which is enough because the worker drains the whole queue.
            m_updateDisplayControls.Set();
        }

        /// <summary>
        /// Replaces only a pending value and leaves any pending legend in place. The worker then
        /// draws that legend first and then this newest value.
        /// </summary>
        public void QueueDisplayValue(IDisplaysLegendOrValue display, ValueDisplayStringGenerator valueDisplayStringGenerator, ValueEventArgs valueArgs, PrepareEventArgs lastPrepareArgs, bool recentlyMoved)
        {
            lock (m_pendingDataLock)
            {
                // Add the item to the list and put it in the queue:
                bool hasQueuedItems = m_pendingLegendData.ContainsKey(display) || m_pendingValueData.ContainsKey(display);

                m_pendingValueData[display] = new ValueUpdateData
                {
                    ValueDisplayStringGenerator = valueDisplayStringGenerator,
                    ValueArgs = valueArgs,
                    LastPrepareArgs = lastPrepareArgs,
                    RecentlyMoved = recentlyMoved
                };

                if (!hasQueuedItems)
                {
                    m_displaysToUpdate.Enqueue(display);
                }
            }

            m_updateDisplayControls.Set();
        }

        private void UpdateDisplaysThread()
        {
            ThreadManager.Add((string)null);

            // Exceptions are logged and the loop keeps serving displays, unless the process is set
            // to terminate on unhandled exceptions.
            while (!LifetimeManagement.ApplicationHasBegunShuttingDown)
            {
                try
                {
                    m_updateDisplayControls.WaitOne();
                    bool continueProcessing;
                    // Keeps dequeuing until a pass finds the queue empty. Requests added while
                    // drawing are picked up without waiting for another signal.
                    do
                    {
                        IDisplaysLegendOrValue display = null;
                        LegendUpdateData legendData = null;
                        ValueUpdateData valueData = null;

                        // Both entries are removed under the lock, so producers can queue fresh
                        // data for this display while it is being drawn.
                        lock (m_pendingDataLock)
                        {
                            continueProcessing = (m_displaysToUpdate.Count > 0);

                            if (continueProcessing)
                            {
                                display = m_displaysToUpdate.Dequeue();

                                // Lift out any legend or value data for this display:
                                if (m_pendingLegendData.ContainsKey(display))
                                {
                                    legendData = m_pendingLegendData[display];
                                    m_pendingLegendData.Remove(display);
                                }

                                if (m_pendingValueData.ContainsKey(display))
                                {
                                    valueData = m_pendingValueData[display];
                                    m_pendingValueData.Remove(display);
                                }
                            }
                        }

                        if (display != null)
                        {
                            try
                            {
                                // Drawing runs at Normal priority. The priority drops back to
                                // BelowNormal afterwards.
                                Thread.CurrentThread.Priority = ThreadPriority.Normal;
                            }
                            catch(Exception exc)
                            {
                                s_trace.TraceEvent(TraceEventType.Error, 0, "UpdateDisplaysThread: Failed to set thread priority to Normal: " + exc.Message);

                                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                                {
                                    throw;
                                }
                            }

                            // Legend is drawn before value, so the value is formatted against the
                            // new legend.
                            if (legendData != null)
                            {
                                display.DisplayPrepareData(legendData.PrepareData);
                            }

                            if (valueData != null)
                            {
                                display.DisplayValue(valueData.ValueDisplayStringGenerator, valueData.ValueArgs, valueData.LastPrepareArgs, valueData.RecentlyMoved);
                            }

                            try
                            {
                                Thread.CurrentThread.Priority = UpdateDisplayThreadPriority;
                            }
                            catch (Exception exc)
                            {
                                s_trace.TraceEvent(TraceEventType.Error, 0, "UpdateDisplaysThread: Failed to reinstate thread priority: " + exc.Message);

                                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                                {
                                    throw;
                                }
                            }
                        }
                    }
                    while (continueProcessing);
                }
                catch (Exception exc)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"UpdateDisplaysThread: Got exception: {exc}");

                    if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Pending legend request for one display.
        /// </summary>
        private class LegendUpdateData
        {
            public PrepareEventArgs PrepareData
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Pending value request for one display, holding everything DisplayValue needs.
        /// </summary>
        private class ValueUpdateData
        {
            public ValueDisplayStringGenerator ValueDisplayStringGenerator
            {
                get;
                set;
            }

            public ValueEventArgs ValueArgs
            {
                get;
                set;
            }

            public PrepareEventArgs LastPrepareArgs
            {
                get;
                set;
            }

            public bool RecentlyMoved
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Woken by both Queue methods.
        /// </summary>
        private readonly AutoResetEvent m_updateDisplayControls = new AutoResetEvent(false);
        /// <summary>
        /// Displays in the order they first received pending data.
        /// </summary>
        private readonly Queue<IDisplaysLegendOrValue> m_displaysToUpdate = new Queue<IDisplaysLegendOrValue>();

        private readonly Dictionary<IDisplaysLegendOrValue, LegendUpdateData> m_pendingLegendData = new Dictionary<IDisplaysLegendOrValue, LegendUpdateData>();
        private readonly Dictionary<IDisplaysLegendOrValue, ValueUpdateData> m_pendingValueData = new Dictionary<IDisplaysLegendOrValue, ValueUpdateData>();
        private readonly object m_pendingDataLock = new object();

        private static readonly SeverityTraceSource s_trace = new ThrottledSeverityTraceSource(nameof(TileBitmapValueLegendUpdater), SourceLevels.Information, new MaxCountThrottler(10));
        private const ThreadPriority UpdateDisplayThreadPriority = ThreadPriority.BelowNormal;
    }
}
