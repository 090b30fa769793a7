/*
 * Adapts the abstract meter-data watchdog so that a timeout runs a delegate supplied by the
 * caller, instead of requiring a subclass override.
 */
using System;
using System.Threading;
using System.Timers;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

using Timer = System.Timers.Timer;

namespace PRIRORA.MeterSlotsLib
{
    public class ActionMeterDataWatchdog : MeterDataWatchdog
    {
        private readonly Action m_timeoutAction;

        public ActionMeterDataWatchdog(double watchdogTimeoutMs, string diagName, Action timeoutCallback)
            : base(watchdogTimeoutMs, diagName)
        {
            m_timeoutAction = timeoutCallback;
        }

        protected override void ResetMeterValues()
        {
            // Runs from the base class's timer handler, so any exception thrown by the callback is
            // caught and traced there rather than escaping.
            m_timeoutAction();
        }
    }
}
