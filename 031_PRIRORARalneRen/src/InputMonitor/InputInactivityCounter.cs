using System;
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System.Threading;

namespace PRIRORA.RalneRen.InputMonitor
{
    /// <summary>
    /// A central resource that is responsible for tracking input activity.
    /// </summary>
    public class InputInactivityCounter
    {
        // Incremented when the timer expires and set back to zero if activity is detected
        private int m_inputInactivityCount;

        // A poll time for keeping track of whether key-presses are happening
        // A tighter period than the screensaver itself so it can react very quickly if the keyboards state changes
        private const int ActivityTimerPeriod = 500;

        /// <summary>
        /// Held in a field so the timer is not collected while the counter is alive.
        /// </summary>
        private readonly Timer m_activityPollingTimer;

        public InputInactivityCounter()
        {
            m_activityPollingTimer = new Timer(ActivityTimerCallback, null, ActivityTimerPeriod, ActivityTimerPeriod);
        }

        /// <summary>
        /// Increment always called by the ActivityTimerCallback
        /// </summary>
        private int IncrementInactivityCount()
        {
            return Interlocked.Increment(ref m_inputInactivityCount);
        }

        /// <summary>
        /// ResetInactivityCount can be called from various places to reset the counter
        /// </summary>
        public void ResetInactivityCount()
        {
            // A plain write racing an Interlocked increment: one tick can be added just after the
            // reset, or the reset can be lost to that tick.
            m_inputInactivityCount = 0;
        }

        /// <summary>
        /// Calculates the actual inactivity time in ms
        /// </summary>
        public double CurrentInactivityTimeMs()
        {
            // Reads the count without locking. A value one tick out of date only moves the time by
            // 500 ms.
            return m_inputInactivityCount * (double)ActivityTimerPeriod;
        }

        private void ActivityTimerCallback(object state)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("InputMonitor ActivityTimerCallback");

                IncrementInactivityCount();
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Unhandled exception in ActivityTimerCallback: {0}", e);
                // The exception is logged and swallowed unless process policy says unhandled
                // exceptions terminate the process.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("InputInactivityCounter");
    }
}
