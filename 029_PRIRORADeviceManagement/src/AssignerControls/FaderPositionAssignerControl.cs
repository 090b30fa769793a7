/*
 * Connects a motorised fader to the assigner system. Prepare builds a law between fader positions
 * and function values. HandlePositionEvent sends the function values that fader movement produces,
 * and Display moves the fader to incoming values and forwards them to the displayers. Touch state
 * decides when the fader is moved back to the last displayed value: at once on release, or after a
 * one-shot delay timer, with display updates held off while touched. After a disconnect while
 * touched, position events are dropped until the fader has been released for 500 ms. The timer
 * callbacks change the touch and blocking flags on timer threads, outside the lock that Display
 * holds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement.IO.Faders;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.Laws;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    public class FaderPositionAssignerControl :
        AssignerControl, IDisposable
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("FaderPositionAssignerControl");
        /// <summary>
        /// Each flag LED gets this value straight after its Prepare, so flag LEDs are lit on every
        /// Prepare.
        /// </summary>
        private static readonly LedValueEventArgs s_rgbDisplayArgs = LedValueEventArgs.On;
        /// <summary>
        /// Milliseconds the fader must stay released after a disconnect before position events are
        /// sent again.
        /// </summary>
        private const int DisconnectReenableAfterTouchReleaseTime = 500;
        private readonly List<LedAssignerOutputHandler> m_flagLedOutputHandler = new List<LedAssignerOutputHandler>();
        private readonly FaderController m_faderController;
        private readonly List<IDisplayer> m_displayers;
        private readonly ValueDisplayStringGenerator m_valueDisplayString;
        private readonly object m_lockDisplayObj = new object();
        private ILaw m_law;
        private bool m_topDownVerticalTravel;
        /// <summary>
        /// Zero means the fader is moved back as soon as it is released. Any other value runs the
        /// release delay timer for this many milliseconds.
        /// </summary>
        private int m_msTouchReleaseDisplayValueDelay;
        private const int MaxMsTouchReleaseDisplayValueDelay = 2000;
        /// <summary>
        /// Function value reported when no law exists. It is only updated by a real prepare.
        /// </summary>
        private double m_minFunctionValue;
        private PrepareEventArgs m_lastPrepareValue;
        private RealValueEventArgs m_lastDisplayValue;
        private bool m_ignoringPositionEventsAfterDisconnect;
        /// <summary>
        /// Set on touch when a release delay is in use, and cleared by the delay timer callback.
        /// While it is set, Display leaves the fader alone and position events are written straight
        /// back to the controller.
        /// </summary>
        private bool m_blockDisplayValueFaderUpdates;
        private bool m_touched;
        private readonly Timer m_enablePositionEventsAfterDisconnectTimer;
        /// <summary>
        /// The running flags let a timer callback that was already queued tell that Change has
        /// since cancelled it.
        /// </summary>
        private bool m_enablePositionEventsAfterDisconnectTimerRunning;
        private readonly Timer m_touchReleaseDisplayValueDelayTimer;
        private bool m_touchReleaseDisplayValueDelayTimerRunning;
        private readonly LawBuilder.BuildLawIfCompatibleDelegate m_preferredLawBuilder;

        public FaderPositionAssignerControl(string name, AssignerRegularity regularity, int regular, int index, FaderController faderController,
                                            List<TileLed> tileLeds = null, List<IDisplaysLegendOrValue> bitmapDisplays = null, IReadOnlyList<IDisplayer> displayers = null,
                                            LawBuilder.BuildLawIfCompatibleDelegate preferredLawBuilder = null) :
            base(name, regularity, regular, index)
        {
            if (tileLeds != null)
                foreach (TileLed tileLed in tileLeds)
                    m_flagLedOutputHandler.Add(new LedAssignerOutputHandler(tileLed, LedAssignerOutputHandler.Flags.None));

            m_preferredLawBuilder = preferredLawBuilder;

            m_faderController = faderController;
            // The controller gets this instance before the displayers, string generator and timers
            // below exist.
            m_faderController.SetFaderPositionAssignerControl(this);

            // ToList copies the caller's list, so the Add below never changes it. The field stays
            // null when neither displayers nor bitmap displays are given.
            m_displayers = displayers?.ToList();
            if (bitmapDisplays != null)
            {
                m_displayers = m_displayers ?? new List<IDisplayer>();
                m_displayers.Add(new TileBitmapValueLegendDisplayer(bitmapDisplays, this));
            }

            m_valueDisplayString = new ValueDisplayStringGenerator(this, false);
            // Timers built from a callback alone do not start; they only run once HandleTouchEvent
            // calls Change.
            m_enablePositionEventsAfterDisconnectTimer = new Timer(EnablePositionEventsAfterDisconnectTimerCallback);
            m_touchReleaseDisplayValueDelayTimer = new Timer(TouchReleaseDisplayValueDelayTimerCallback);
        }

        public override void Prepare(PrepareEventArgs e)
        {
            if (m_flagLedOutputHandler != null)
                foreach (LedAssignerOutputHandler h in m_flagLedOutputHandler)
                {
                    h.HandlePrepare(e);
                    h.HandleDisplay(s_rgbDisplayArgs);
                }

            // Clearing the last value means a release before the next Display sends the fader to
            // its minimum.
            m_lastDisplayValue = null;
            // A new copy is kept only when the arguments differ from the stored ones.
            if (!e.Equals(m_lastPrepareValue))
                m_lastPrepareValue = (PrepareEventArgs)((AssignerArgs)e).Clone();

            if (m_lastPrepareValue is RealPrepareEventArgs realPrepareEvent)
            {
                // The law maps between the full fader range and the function range of the prepare.
                m_law = LawBuilder.MakeMeALaw(realPrepareEvent, FaderController.MaxFaderPosition, FaderController.MinFaderPosition,
                    0.25, false, null, m_preferredLawBuilder);
                m_minFunctionValue = realPrepareEvent.TravelMin;
                m_topDownVerticalTravel = realPrepareEvent.TopDownVerticalTravel;
            }
            else
            {
                m_law = null;
                m_topDownVerticalTravel = false;
            }

            // Non-delayed prepares give zero. For example, a request of 3000 ms is logged as an
            // error and clamped to 2000.
            m_msTouchReleaseDisplayValueDelay = (m_lastPrepareValue as DelayedValueRealPrepareEventArgs)?.LikelyValueDelayMs ?? 0;
            if (m_msTouchReleaseDisplayValueDelay > MaxMsTouchReleaseDisplayValueDelay)
            {
                s_trace.TraceEvent(TraceEventType.Error, "Prepare received invalid touch release delay request of {0}ms.", m_msTouchReleaseDisplayValueDelay);
                m_msTouchReleaseDisplayValueDelay = MaxMsTouchReleaseDisplayValueDelay;
            }

            // The fader is parked at its minimum whenever output is not valid or the prepare is
            // not a real one.
            if (m_lastPrepareValue.OutputValid != OutputValidity.Valid || !(m_lastPrepareValue is RealPrepareEventArgs))
            {
                //Invalid output signal - set fader position to minimum
                m_faderController.SetPosition(FaderController.MinFaderPosition);
            }

            if (m_displayers != null)
                foreach (IDisplayer displayer in m_displayers)
                    displayer.RequestPrepare(e);
        }

        /// <summary>
        /// Mirrors a position within the fader range as Min + Max - p, so the two ends swap. For
        /// example, with a range of 0 to 100, 30 becomes 70.
        /// </summary>
        private double ReverseDirectionIfRequired(double controlPosition)
        {
            if (!m_topDownVerticalTravel)
                return controlPosition;
            return FaderController.MinFaderPosition + (FaderController.MaxFaderPosition - controlPosition);
        }

        private double FaderPosToFunctionValue(double faderPos)
        {
            // Position to value: the mirror is applied before the law. FunctionValueToFaderPos
            // applies it after the inverse law, so the two conversions stay symmetric.
            return m_law?.ControlToFunction(ReverseDirectionIfRequired(faderPos)) ?? m_minFunctionValue;
        }

        public void HandlePositionEvent(int faderPos)
        {
            // A value is sent only after a real prepare with valid input, and never while events
            // are being ignored after a disconnect.
            if (m_lastPrepareValue != null && m_lastPrepareValue.InputValid == InputValidity.Valid && !m_ignoringPositionEventsAfterDisconnect &&
                m_lastPrepareValue is RealPrepareEventArgs)
            {
                Send(new RealValueEventArgs(FaderPosToFunctionValue(faderPos)));
            }

            // While blocked, the reported position is written back so the controller holds
            // wherever the user puts the fader.
            if (m_blockDisplayValueFaderUpdates)
                m_faderController.SetPosition(faderPos);
        }

        private double FunctionValueToFaderPos(double functionValue)
        {
            return m_law != null ? ReverseDirectionIfRequired(m_law.FunctionToControl(functionValue)) :
                FaderController.MinFaderPosition;
        }

        public override void Display(ValueEventArgs e)
        {
            if (m_lastPrepareValue?.OutputValid == OutputValidity.Valid)
            {
                // Non-real values return without replacing the stored value. That stored value is
                // what the fader returns to on release.
                lock (m_lockDisplayObj)
                {
                    if (!(e is RealValueEventArgs realV))
                        return;

                    m_lastDisplayValue = realV;
                    // Casting to int truncates the computed position.
                    if (!m_blockDisplayValueFaderUpdates)
                        m_faderController.SetPosition((int)FunctionValueToFaderPos(realV.RealValue));

                    if (m_displayers != null)
                        foreach (IDisplayer displayer in m_displayers)
                            displayer.RequestDisplayValue(e, m_touched);
                }
            }
        }

        protected override void ProcessDisconnection()
        {
            // Only a touched fader sends TouchOff here. m_touched stays true, and the next release
            // in HandleTouchEvent starts the re-enable timer.
            if (m_touched)
            {
                Send(TouchValueEventArgs.TouchOff);
                m_ignoringPositionEventsAfterDisconnect = true;
            }
        }

        public void HandleTouchEvent(bool touched)
        {
            m_touched = touched;

            // With no delay, touching does not block display updates, and releasing moves the
            // fader at once.
            if (m_msTouchReleaseDisplayValueDelay == 0)
            {
                if (!touched)
                    SetFaderControllerPositionToLastDisplayedValue();
            }
            else if (!touched)
            {
                // Releasing with a delay arms a one-shot timer. For example, with a 300 ms delay,
                // touching again 100 ms after release cancels it and the block stays on.
                m_touchReleaseDisplayValueDelayTimerRunning = true;
                m_touchReleaseDisplayValueDelayTimer.Change(m_msTouchReleaseDisplayValueDelay, Timeout.Infinite);
            }
            else
            {
                m_blockDisplayValueFaderUpdates = true;
                if (m_touchReleaseDisplayValueDelayTimerRunning)
                {
                    m_touchReleaseDisplayValueDelayTimerRunning = false;
                    m_touchReleaseDisplayValueDelayTimer.Change(Timeout.Infinite, Timeout.Infinite);
                }
            }

            // The touch state is sent on every call, including repeats of the same state.
            Send(m_touched ? TouchValueEventArgs.TouchOn : TouchValueEventArgs.TouchOff);

            if (m_ignoringPositionEventsAfterDisconnect)
            {
                // Touching again cancels the re-enable timer. Each release restarts the 500 ms
                // count.
                if (touched)
                {
                    m_enablePositionEventsAfterDisconnectTimerRunning = false;
                    m_enablePositionEventsAfterDisconnectTimer.Change(Timeout.Infinite, Timeout.Infinite);
                }
                else
                {
                    m_enablePositionEventsAfterDisconnectTimerRunning = true;
                    m_enablePositionEventsAfterDisconnectTimer.Change(DisconnectReenableAfterTouchReleaseTime, Timeout.Infinite);
                }
            }
        }

        private void SetFaderControllerPositionToLastDisplayedValue()
        {
            // Moves to the minimum when nothing has been displayed since the last Prepare or
            // output is not valid. m_lastDisplayValue is only set once m_lastPrepareValue exists.
            if (m_lastDisplayValue is { } displayValue && m_lastPrepareValue.OutputValid == OutputValidity.Valid)
                m_faderController.SetPosition((int)FunctionValueToFaderPos(displayValue.RealValue));
            else
                m_faderController.SetPosition(FaderController.MinFaderPosition);
        }

        private void EnablePositionEventsAfterDisconnectTimerCallback(object o)
        {
            try
            {
                ThreadManager.AddAndSetDebugName(nameof(EnablePositionEventsAfterDisconnectTimerCallback));
                
                // Change cannot recall a callback that is already queued, so the cleared running
                // flag makes such a late callback do nothing.
                if (m_enablePositionEventsAfterDisconnectTimerRunning)
                {
                    m_enablePositionEventsAfterDisconnectTimerRunning = false;
                    m_ignoringPositionEventsAfterDisconnect = false;
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"{nameof(EnablePositionEventsAfterDisconnectTimerCallback)} failed with {e}");
                // The exception is rethrown only when unhandled exceptions are set to end the
                // process; otherwise it is logged and swallowed.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        private void TouchReleaseDisplayValueDelayTimerCallback(object o)
        {
            try
            {
                ThreadManager.AddAndSetDebugName(nameof(TouchReleaseDisplayValueDelayTimerCallback));
                // Unlike the disconnect callback, this clears both flags without checking the
                // running flag, then moves the fader to the last displayed value.
                m_touchReleaseDisplayValueDelayTimerRunning = false;
                m_blockDisplayValueFaderUpdates = false;

                SetFaderControllerPositionToLastDisplayedValue();
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"{nameof(TouchReleaseDisplayValueDelayTimerCallback)} failed with {e}");
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        //
        // Implementation of IDisposable interface.
        //

        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
            {
                m_enablePositionEventsAfterDisconnectTimer.Dispose();
                m_touchReleaseDisplayValueDelayTimer.Dispose();
                m_valueDisplayString.Dispose();
            }
            // canDisposeManagedResources is false when Dispose is being called by the finalizer, so refrain
            // from trying to dispose any managed objects, they might have themselves been finalized already.
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
