/*
 * Drives one meter group's UDP stream. A one-shot threading timer calls the source's
 * SendMeterDataViaUdp and passes this object as the IUdpBatchSender, so every batch the source
 * produces goes to each subscribed UdpSender. The lock on m_listeners guards the subscriber list
 * and serialises the send with subscribe and unsubscribe calls. The timer re-arms itself after
 * each callback, and UpdateTimerDueTime stops it when the last subscriber leaves or restarts the
 * countdown when the list changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using ProtoBuf;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.DrameTia;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using Timer = System.Threading.Timer;

namespace PRIRORA.ControlRoomCore.Metering
{
    public class UdpMeterDataSendTimer : IUdpBatchSender, IDisposable
    {
        /// <summary>
        /// Only events at Warning level or above are traced.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(UdpMeterDataSendTimer), SourceLevels.Warning);

        public const int DefaultMeterSendIntervalMs = 100;
        private readonly Timer m_refreshTimer;
        /// <summary>
        /// Hashed once from "meters" and sent as the destination with every datagram.
        /// </summary>
        private readonly long m_metersDestinationHash = UtilsLib.Hashing.HashingJuce.GetJuceHash("meters");
        private IUdpMeterDataSource m_source;

        public GuiMeterGroup Group { get; }
        private int m_meterSendIntervalMs = DefaultMeterSendIntervalMs;
        private readonly List<UdpSender> m_listeners = new List<UdpSender>();

        public UdpMeterDataSendTimer(GuiMeterGroup group, IUdpMeterDataSource source, int sendIntervalMs)
        {
            PriroraAssert.Assert(source != null);

            Group = group;
            m_meterSendIntervalMs = sendIntervalMs;
            m_source = source;

            // Runs as a one-shot timer: the period is Infinite and the first tick comes after the
            // interval even with no subscribers. From then on the callback re-arms it each time.
            m_refreshTimer = new Timer(MeterRefreshTimerCallback, null, m_meterSendIntervalMs, Timeout.Infinite);
        }

        /// <summary>
        /// The new interval takes effect at the next re-arm, either after the current tick or at
        /// the next subscriber change. The tick already pending is unchanged.
        /// </summary>
        public void SetMeterSendIntervalMs(int interval)
        {
            m_meterSendIntervalMs = interval;
        }

        /// <summary>
        /// A duplicate connection is logged and ignored. UpdateTimerDueTime still runs, so the
        /// countdown restarts either way.
        /// </summary>
        public void AddRemoteSubscriber(UdpSender connection)
        {
            lock (m_listeners)
            {
                if (!m_listeners.Contains(connection))
                {
                    m_listeners.Add(connection);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"Attempt to register the same connection again for {Group}. Ignored.");
                }

                UpdateTimerDueTime();
            }
        }

        public void RemoveRemoteSubscriber(UdpSender connection)
        {
            lock (m_listeners)
            {
                // Removes every equal entry, and does nothing if the connection is absent.
                m_listeners.RemoveAll(le => le == connection);
                UpdateTimerDueTime();
            }
        }

        /// <summary>
        /// Callers hold the m_listeners lock. Change replaces any pending due time: Infinite stops
        /// the timer, and otherwise one tick is scheduled one interval from now.
        /// </summary>
        private void UpdateTimerDueTime()
        {
            if (m_listeners.Count == 0)
            {
                m_refreshTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
            else
            {
                m_refreshTimer.Change(m_meterSendIntervalMs, Timeout.Infinite);
            }
        }

        private void MeterRefreshTimerCallback(object state)
        {
            // The outer catch also covers a failure while re-arming. The exception is logged and
            // rethrown only when ProcessUtil says unhandled exceptions should end the process.
            try
            {
                ThreadManager.AddAndSetDebugName($"{Group} MeterRefreshTimerCallback");
                
                try
                {
                    lock (m_listeners)
                    {
                        // Checked under the lock, so a subscriber removed concurrently cannot
                        // receive this tick's batches.
                        if (m_listeners.Count > 0)
                        {
                            m_source.SendMeterDataViaUdp(this);
                        }
                    }
                }
                finally
                {
                    // Re-armed only after the send, so a slow send delays the next one instead of
                    // overlapping it; also after a send that throws.
                    m_refreshTimer.Change(m_meterSendIntervalMs, Timeout.Infinite);
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"MeterRefreshTimerCallback {Group} threw {ex}");
                if (ProcessUtil.UnhandledExceptionsTerminateProcess) throw;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        void IUdpBatchSender.SendDataBatch(byte[] data)
        {
            // Runs inside the callback's lock on m_listeners, reached through
            // m_source.SendMeterDataViaUdp(this). Every listener receives the same byte array as
            // an EMET_DataStream message.
            foreach (var listener in m_listeners)
            {
                listener.SendUdpMessage(EMessageEventType.EMET_DataStream, m_metersDestinationHash, data);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the timer is disposed. The source and the UdpSender listeners are left as they are.
        /// </summary>
        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
            {
                m_refreshTimer.Dispose();
            }
        }

        public void ShowSubscribers(string preamble)
        {
            // Takes the same lock as sending, so the list cannot change while it is printed.
            lock (m_listeners)
            {
                foreach (var listener in m_listeners)
                {
                    Console.WriteLine($"{preamble}{listener}");
                }
            }
        }
    }
}
