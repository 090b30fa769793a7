/*
 * Turns the inactivity count into a timeout state for one enum type and publishes it per
 * hibernation source. A 500 ms timer reads the elapsed inactivity, picks the highest-valued state
 * whose registered timeout has passed, and sends it only when it changes. Timeouts come from
 * InputTimeControl instances added by RegisterInputTimeFunctionForState, and a change to any of
 * them resets the counter. The manager's enabled LED, matched by name, starts and stops the
 * polling.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.UtilsLib;

namespace PRIRORA.RalneRen.InputMonitor
{
    /// <summary>
    /// Monitor base class that listens for keyboard inputs and then reports timeouts based on an enum type
    /// </summary>
    public abstract class InputMonitor<TEnum> where TEnum : struct
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("InputMonitor." + typeof(TEnum).Name, SourceLevels.Warning);

        private readonly string m_monitorTypeString;

        private const int ActivityTimerPeriod = 500;

        private readonly Timer m_activityPollingTimer;
        private TEnum m_currentEnumState;
        private readonly ReadonlyEnumAssignerFunction<TEnum> m_enumStateOutptAssignerFunction;
        /// <summary>
        /// Passed in by the caller, so a reset made here affects every holder of the same counter.
        /// </summary>
        private readonly InputInactivityCounter m_inactivityCounter;

        /// <summary>
        /// Starts true to match the timer, which the constructor starts running.
        /// </summary>
        private bool m_inputMonitorEnabled = true;
        /// <summary>
        /// Enum.GetValues returns members sorted by value, so after Reverse the callback tests
        /// higher-valued states first.
        /// </summary>
        private readonly IEnumerable<TEnum> m_invertedEnumStateList;
        private readonly Dictionary<TEnum, InputTimeControl> m_enumStateToTimeControl = new Dictionary<TEnum, InputTimeControl>();

        protected InputMonitor(InputInactivityCounter inactivityCounter, HibernationSource hibernationSource)
        {
            PriroraAssert.Assert(inactivityCounter != null, "TileScreenSaverMonitor provied null InputInactivityCounter parameter");
            m_monitorTypeString = typeof(TEnum).Name;

            m_inactivityCounter = inactivityCounter;

            var enabledCtrlFunctionLocation = Options.Options.IsControlRoomCoreFamily ? AssignerFunctionLocation.ControlRoomCore : AssignerFunctionLocation.Nrs;

            m_activityPollingTimer = new Timer(ActivityTimerCallback, null, ActivityTimerPeriod, ActivityTimerPeriod);

            m_invertedEnumStateList = Enum.GetValues(typeof(TEnum)).Cast<TEnum>().Reverse();

            // The output name includes the hibernation source, so each monitor instance publishes
            // separately.
            m_enumStateOutptAssignerFunction = new ReadonlyEnumAssignerFunction<TEnum>($"InputMonitor.{hibernationSource}.{m_monitorTypeString}", AssignerRegularity.PerConsole, 0, 0, default(TEnum), null);

            var inputMonitorEnabledCtrl = new EventAssignerControl("InputMonitor." + m_monitorTypeString, AssignerRegularity.PerConsole, 0, 0);

            inputMonitorEnabledCtrl.DisplayChanged += InputMonitorEnabledCtrl_DisplayChanged;
            // Listens to the manager's enabled LED for this enum type, so enabling or disabling
            // that manager reaches every monitor of the same type.
            Assigner.TheAssigner.AssignByName(inputMonitorEnabledCtrl, "InputManager." + m_monitorTypeString + ".InputMonitorEnabledLed", AssignerRegularity.PerConsole, 0, 0, enabledCtrlFunctionLocation);
        }

        /// <summary>
        /// The control's change callback resets the counter, so editing a timeout restarts the
        /// inactivity count. Registering a state again replaces its dictionary entry, but the
        /// earlier control stays assigned.
        /// </summary>
        public void RegisterInputTimeFunctionForState(TEnum enumState, NetworkFunctionId networkFunctionId)
        {
            var inputTimeControl = new InputTimeControl($"InputMonitor.{m_monitorTypeString}.{enumState}.TimeCtrl", AssignerRegularity.PerConsole, 0, 0, m_inactivityCounter.ResetInactivityCount);
            Assigner.TheAssigner.AssignById(inputTimeControl, networkFunctionId, networkFunctionId.Location);

            m_enumStateToTimeControl[enumState] = inputTimeControl;
        }

        /// <summary>
        /// LightOn stops polling; any other status restarts it with a zero count, so an old count
        /// cannot jump straight to a timeout state. Nothing happens when the status matches the
        /// current flag.
        /// </summary>
        private void InputMonitorEnabledCtrl_DisplayChanged(object sender, ValueEventArgs e)
        {
            var args = e as LedValueEventArgs;
            if (args == null)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"InputMonitor enabled received unexpected args {e}, expected Led Args");
                return;
            }

            // Values are the other way around, but the intetion is it works right on the MMI
            // i.e. turning off is disabling the function, and vice versa
            var isEnabled = args.LedStatus != LedStatus.LightOn;

            s_trace.TraceEvent(TraceEventType.Information, 0, $"InputMonitor enabled set to {args.LedStatus} currently {m_inputMonitorEnabled}");

            if (m_inputMonitorEnabled != isEnabled)
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, $"InputMonitor enabled set to {args.LedStatus}");

                if (isEnabled)
                {
                    m_inactivityCounter.ResetInactivityCount();
                    m_activityPollingTimer.Change(ActivityTimerPeriod, ActivityTimerPeriod);
                    m_inputMonitorEnabled = true;
                }
                else
                {
                    // -1 is Timeout.Infinite, which stops the timer; the published state stays at
                    // its last value.
                    m_activityPollingTimer.Change(-1, -1);
                    m_inputMonitorEnabled = false;
                }
            }
        }

        private void ActivityTimerCallback(object d)
        {
            try
            {
                ThreadManager.AddAndSetDebugName($"InputMonitor.{m_monitorTypeString}.TimerCallback");

                // A tick already queued when the timer was stopped still runs, so the flag is
                // checked here as well.
                if (!m_inputMonitorEnabled)
                {
                    return;
                }

                var inactivityTimeMs = m_inactivityCounter.CurrentInactivityTimeMs();

                // Falls back to default(TEnum) when no registered timeout has passed.
                var newState = default(TEnum);

                foreach (var enumState in m_invertedEnumStateList)
                {
                    var enumInactivityTimeMs = GetInactivityTimeoutForEnumState(enumState);

                    // The comparison is strict. With a 1200000 ms timeout, 2400 counts give
                    // 1200000 ms and keep the default, while 2401 counts give 1200500 ms and
                    // select the state. States without a control or a valid value are skipped.
                    if (enumInactivityTimeMs.HasValue && (inactivityTimeMs > enumInactivityTimeMs))
                    {
                        newState = enumState;
                        break;
                    }
                }

                // Publishes only on change, so ticks with an unchanged state send nothing.
                if (!m_currentEnumState.Equals(newState))
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Updating screensaver to {newState}");
                    m_currentEnumState = newState;
                    m_enumStateOutptAssignerFunction.SendEnumValueToDisplays(newState);
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Unhandled exception in ActivityTimerCallback: {0}", e);
                // The exception is rethrown only when unhandled exceptions are set to end the
                // process; otherwise polling carries on with the next tick.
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

        /// <summary>
        /// Returns null when the state has no registered control or when the control holds no valid
        /// value.
        /// </summary>
        private int? GetInactivityTimeoutForEnumState(TEnum enumState)
        {
            InputTimeControl inputTimeControl;
            if (m_enumStateToTimeControl.TryGetValue(enumState, out inputTimeControl))
            {
                return inputTimeControl.CurrentTimeValue;
            }

            return null;
        }
    }
}
