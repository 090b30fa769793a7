using System;
using System.Diagnostics;
using System.Threading;

using PRIRORA.AssignerLib;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement
{
    /// <summary>
    /// Class for scribble display text on screen.
    /// </summary>
    public class ValueDisplayTextFunction : ReadonlyStringAssignerFunction, IDisplaysLegendOrValue, IDisposable
    {
        // Used only to log warnings from the object instead of raising errors
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(ValueDisplayTextFunction), SourceLevels.Warning);

        private static readonly string[] s_legends = { "VDF", "Value Display Func" };

        private readonly int? m_msValueDisplayTimeout;
        private Timer m_revertTextTimer;

        public ValueDisplayTextFunction(string name, AssignerRegularity regularity, int regular, int index, int? msValueDisplayTimeout)
            : base(name, regularity, regular, index, string.Empty, s_legends)
        {
            m_msValueDisplayTimeout = msValueDisplayTimeout;
            // The timer is created but not started. It only runs after Change is called.
            m_revertTextTimer = new Timer(RevertTextCallback);
        }

        private void RevertTextCallback(object state)
        {
            try
            {
                // Runs on a thread pool thread. The exception is rethrown only when the process is
                // set up so that unhandled exceptions terminate it.
                ThreadManager.AddAndSetDebugName(nameof(RevertTextCallback)); // we're on a thread pool thread so name it

                // Clear the text
                SendValue(string.Empty);
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "RevertTextCallback failed with {0}", e);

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

        void IDisplaysLegendOrValue.DisplayPrepareData(PrepareEventArgs args)
        {
        }

        void IDisplaysLegendOrValue.DisplayValue(ValueDisplayStringGenerator valueDisplayStringGenerator, ValueEventArgs args, PrepareEventArgs lastPrepareArgs, bool recentlyMoved)
        {
            // Only display value when control moved.
            if (recentlyMoved)
            {
                // Show full value text.
                SendValue(valueDisplayStringGenerator.FullDisplayString(args, lastPrepareArgs));

                // Set timer to revert text display in case value text is only needed temporarily. For instance if control
                // value change can come from multiple sources its better to clear the text after a bit rather than
                // have it leave a stale display indefinitely.
                if (m_msValueDisplayTimeout != null)
                {
                    // Each move restarts the one-shot countdown, with -1 meaning no repeat. The
                    // text therefore clears only after the control has been still for the whole
                    // timeout.
                    m_revertTextTimer.Change(m_msValueDisplayTimeout.Value, -1);
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
            {
                // Stop timer with Revert Text.
                m_revertTextTimer?.Dispose();
                // Set to null so that a second Dispose call does nothing.
                m_revertTextTimer = null;
            }
        }
    }
}
