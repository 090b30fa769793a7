/*
 * Detects when a stream of meter data stops arriving and has a subclass clear its meter values.
 * Callers report each arrival through MeterDataReceived, which records a Stopwatch timestamp and
 * starts a timer that ticks at a fifth of the timeout period. On each tick the time since the last
 * arrival is compared with the timeout. Once the timeout is exceeded, the timer is stopped and
 * ResetMeterValues runs, so polling only resumes on the next arrival. The timestamp is the state
 * shared between the thread reporting data and the timer's callback thread.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Timers;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

using Timer = System.Timers.Timer;

namespace PRIRORA.MeterSlotsLib
{
    public abstract class MeterDataWatchdog : IDisposable
    {
        private readonly Timer m_watchDogTimer;
        private readonly double m_watchdogTimeoutMs;
        private readonly string m_diagName;

        private readonly IThrottles m_traceThrottler;
        /// <summary>
        /// Static, so every watchdog instance writes to one trace source.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MeterDataWatchdog", SourceLevels.Information);

        /// <summary>
        /// Stopwatch tick count of the most recent arrival. Zero means nothing has been received
        /// yet, which TimeSinceLastReveiveMs reports as 0.
        /// </summary>
        private long m_lastReceiveTimestamp;

        protected abstract void ResetMeterValues();

        protected MeterDataWatchdog(double watchdogTimeoutMs, string diagName)
        {
            m_watchdogTimeoutMs = watchdogTimeoutMs;
            m_diagName = diagName;
            // One throttler per instance limits the arrival, timeout and error traces together.
            m_traceThrottler = new HotThrottler(0.16, 1000u, 0.5);

            // Polling at a fifth of the timeout bounds the detection lag. With a 1000 ms timeout
            // the timer fires every 200 ms, so a stall is noticed roughly 1000 to 1200 ms after
            // the last arrival. The timer starts disabled and runs only after the first data
            // arrives.
            m_watchDogTimer = new Timer(watchdogTimeoutMs / 5)
            {
                Enabled = false
            };

            m_watchDogTimer.Elapsed += WatchDogElapsed;
        }

        public ulong TimeSinceLastReveiveMs
        {
            get
            {
                if (m_lastReceiveTimestamp == 0)
                {
                    return 0;
                }

                // Ticks are multiplied by 1000 before dividing by Stopwatch.Frequency to get
                // milliseconds; for example, 30,000,000 ticks at a 10 MHz frequency give 3000 ms.
                return (ulong)((float)((Stopwatch.GetTimestamp() - m_lastReceiveTimestamp) * 1000) / Stopwatch.Frequency);
            }
        }

        public void MeterDataReceived()
        {
            m_lastReceiveTimestamp = Stopwatch.GetTimestamp();

            // Only the first arrival after construction or after a timeout re-enables the timer
            // and logs, so steady data produces no repeated trace.
            if (!m_watchDogTimer.Enabled)
            {
                m_watchDogTimer.Enabled = true;

                if (!m_traceThrottler.ShouldThrottle())
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, "MeterDataReceived: Meter data now arriving for source {0}", m_diagName);
                }
            }
        }

        private void WatchDogElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // The thread gets a debug name for the duration of the check, and the finally
                // block clears it on every path.
                ThreadManager.AddAndSetDebugName("MeterDataReceiver.WatchdogElapsed:" + m_diagName);

                float timeSinceLastReceiveMs = (float)((Stopwatch.GetTimestamp() - m_lastReceiveTimestamp) * 1000) / Stopwatch.Frequency;
                
                if (timeSinceLastReceiveMs > m_watchdogTimeoutMs)
                {
                    // Disabling the timer before resetting stops further ticks from clearing
                    // values again until MeterDataReceived restarts it.
                    m_watchDogTimer.Enabled = false;
                    ResetMeterValues();

                    if (!m_traceThrottler.ShouldThrottle())
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, 0,
                            $"WatchDogElapsed: No meter data arriving for source {m_diagName} (last data received {timeSinceLastReceiveMs}ms ago). Cleared meter values.");
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the check or from ResetMeterValues are traced (subject to the
                // throttler) instead of leaving the timer callback.
                if (!m_traceThrottler.ShouldThrottle())
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "WatchDogElapsed: Exception when watchdog elapsed for {0}: {1}", m_diagName, ex);
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }


        #region Dispose methods

        /// <summary>
        /// Only the timer is owned here. With no finalizer declared in this class, the false path
        /// does nothing.
        /// </summary>
        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
            {
                m_watchDogTimer.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
