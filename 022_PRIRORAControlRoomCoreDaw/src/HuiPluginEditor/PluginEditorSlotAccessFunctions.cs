/*
 * Turns presses of five slot-access switches into DAW control presses that open a plugin slot in
 * the editor. A press on an inactive slot stores one pending page-and-slot request.
 * CheckAndSelectCorrectSlotParameters then moves that request forward by one step each time it
 * runs: after the press, on every editor mode change and on every reported inserts page change.
 * When the request is done it is cleared, and a one-shot timer drops it if it is not done within
 * 2000 ms. FunctionAction, CheckAndSelectCorrectSlotParameters and the timer callback all read and
 * write the request under m_lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Daw.HuiPluginEditor.Scribbles;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Daw.HuiPluginEditor
{
    public class PluginEditorSlotAccessFunctions : IDisposable
    {
        /// <summary>
        /// Slots 1 to 4 map to the same slot numbers on the InsertsOneToFour page. Slot 5 maps to
        /// slot 1 on the InsertFive page.
        /// </summary>
        private const int NumPluginSlots = 5;
        /// <summary>
        /// One-shot timeout for a pending request. It is re-armed by every new request and stopped
        /// when a request completes.
        /// </summary>
        private const int InactivityTimeoutMs = 2000;

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PluginEditorSlotAccessFunctions", SourceLevels.Error);

        private readonly int m_port;
        private readonly object m_lock = new object();
        /// <summary>
        /// Keyed 1 to 5 by slot-access switch number.
        /// </summary>
        private readonly Dictionary<int, FunctionDataAndAction> m_slotAccessFunctions = new Dictionary<int, FunctionDataAndAction>();
        /// <summary>
        /// Keyed 1 to 4 only. Slot 5 is reached through slot 1 on the InsertFive page.
        /// </summary>
        private readonly Dictionary<int, AutoEventAssignerControl> m_pluginVSelects = new Dictionary<int, AutoEventAssignerControl>();
        /// <summary>
        /// Created with no due time, so it does not fire until FunctionAction arms it with Change.
        /// </summary>
        private readonly Timer m_dawInactivityTimer;

        private AutoEventAssignerControl m_pluginScrollDownControl;
        private AutoEventAssignerControl m_pluginScrollUpControl;
        /// <summary>
        /// The page last reported by the router. A pending request is compared with this value to
        /// decide whether paging is still needed.
        /// </summary>
        private InsertsPage m_currentReportedInsertsPage;
        /// <summary>
        /// Null while no request is pending. Set by FunctionAction, and cleared on completion or by
        /// the inactivity timeout.
        /// </summary>
        private PageAndSlotRequest m_currentPageAndSlotRequest;

        private readonly EditAssignModeController m_modeController;
        private readonly PluginEditorAltWindowController m_altWindowController;

        private class PageAndSlotRequest
        {
            public InsertsPage Page { get; set; }
            public int Slot { get; set; }
        }

        public PluginEditorSlotAccessFunctions(int port, PluginEditorAltWindowController altWindowController,  EditAssignModeController modeController)
        {
            m_port = port;
            m_modeController = modeController;
            m_modeController.EditorModeChanged += EditorModeChanged;
            m_altWindowController = altWindowController;

            // A mode change raised before this point finds no pending request and does nothing.
            m_dawInactivityTimer = new Timer(InactivityCallback);

            CreateFunctionsAndControls();
        }

        /// <summary>
        /// Indices with no switch function are ignored.
        /// </summary>
        public void SetSlotFunctionLedState(int slotFunctionIndex, bool ledOn)
        {
            FunctionDataAndAction data;
            if (m_slotAccessFunctions.TryGetValue(slotFunctionIndex, out data))
            {
                data.SetSlotActive(ledOn);
            }
        }

        /// <summary>
        /// Lights only the LED whose key equals the router's active slot. For example, a current
        /// slot of 3 lights slot 3 and turns off 1, 2, 4 and 5. A value outside 1 to 5 turns all of
        /// them off.
        /// </summary>
        public void OnActiveInsertSlotChanged(object sender, EventArgs e)
        {
            if (sender is ScribbleTextRouter router)
            {
                int current = router.CurrentActiveInsertSlot;
                foreach (int key in m_slotAccessFunctions.Keys)
                {
                    SetSlotFunctionLedState(key, key == current);
                }
            }
        }

        /// <summary>
        /// Storing the page and then retrying is how a pending request moves past the paging step.
        /// </summary>
        public void OnCurrentInsertsPageChanged(object sender, EventArgs e)
        {
            if (sender is ScribbleTextRouter router)
            {
                m_currentReportedInsertsPage = router.CurrentInsertsPage;
                CheckAndSelectCorrectSlotParameters();
            }
        }

        /// <summary>
        /// Input and output validity are always set together, to the same value.
        /// </summary>
        public void SetSlotFunctionValidity(int slotFunctionIndex, bool inputAndOutputAreValid)
        {
            FunctionDataAndAction data;
            if (m_slotAccessFunctions.TryGetValue(slotFunctionIndex, out data))
            {
                data.SwitchFunction.SetInputValidity(
                    inputAndOutputAreValid ? InputValidity.Valid : InputValidity.Invalid);

                data.SwitchFunction.SetOutputValidity(
                    inputAndOutputAreValid ? OutputValidity.Valid : OutputValidity.Invalid);
            }
        }

        public void SetAllSlotFunctionsValidity(bool inputAndOutputAreValid)
        {
            foreach (int key in m_slotAccessFunctions.Keys)
            {
                SetSlotFunctionValidity(key, inputAndOutputAreValid);
            }
        }

        /// <summary>
        /// Pairs each switch function with its action and two flags, which together decide the LED.
        /// </summary>
        private class FunctionDataAndAction
        {
            public EventSwitchAssignerFunction SwitchFunction { get; set; }
            public bool SwitchIsPressed { get; private set; }
            public bool SlotIsActive { get; private set; }
            public Action<EventSwitchAssignerFunction, SwitchValueEventArgs> SwitchAction { get; set; }

            public void SetSlotActive(bool active)
            {
                SlotIsActive = active;
                UpdateLedStatus();
            }

            public void SetSwitchIsPressed(bool isPressed)
            {
                SwitchIsPressed = isPressed;
                UpdateLedStatus();
            }

            private void UpdateLedStatus()
            {
                // The LED stays lit while the switch is held even on an inactive slot. After
                // release it stays lit only if the slot is active.
                bool ledShouldBeOn = SlotIsActive || SwitchIsPressed;
                SwitchFunction.SendToDisplays(ledShouldBeOn ? LedValueEventArgs.On : LedValueEventArgs.Off);
            }
        }

        private void CreateFunctionsAndControls()
        {
            for (int i = 1; i <= NumPluginSlots; i++)
            {
                // A C# for-loop variable is shared across iterations. Without this copy, every
                // lambda would see the final value, 6.
                int actionIndex = i;
                Action<EventSwitchAssignerFunction, SwitchValueEventArgs> action = 
                    (f, args) =>
                    {
                        FunctionAction(actionIndex, args);
                    };

                var function = new EventSwitchAssignerFunction(
                    string.Format("PluginSlotAccess{0}", i),
                    AssignerRegularity.Menu,
                    m_port,
                    0,
                    new[] { string.Format("Slot Access {0}", i) },
                    action,
                    initialStatus: LedStatus.Off);
                function.SetBaseColour(LedColourType.Orange, true);

                m_slotAccessFunctions.Add(i,
                    new FunctionDataAndAction()
                    {
                        SwitchFunction = function,
                        SwitchAction = action
                    });

                // the first 4 areas are our plugins.
                if (i <= 4)
                {
                    // Each control is assigned to the function PluginSel1 to PluginSel4, and
                    // pressing it selects that plugin slot.
                    var assignableControl = new AutoEventAssignerControl(
                        "Automatic",
                        AssignerRegularity.Neutral,
                        0,
                        0);
                    m_pluginVSelects.Add(i, assignableControl);

                    Assigner.TheAssigner.AssignById(assignableControl,
                        new FunctionId(string.Format("PluginSel{0}", i),
                            AssignerRegularity.Menu,
                            m_port,
                            0));
                }
            }

            // The scroll controls change the inserts page while a request's page differs from the
            // reported one.
            m_pluginScrollDownControl = new AutoEventAssignerControl("Automatic",
                AssignerRegularity.Neutral,
                0,
                0);

            Assigner.TheAssigner.AssignById(m_pluginScrollDownControl,
                new FunctionId("PluginScrollDown",
                    AssignerRegularity.Menu,
                    m_port,
                    0));

            m_pluginScrollUpControl = new AutoEventAssignerControl("Automatic",
                AssignerRegularity.Neutral,
                0,
                0);

            Assigner.TheAssigner.AssignById(m_pluginScrollUpControl,
                new FunctionId("PluginScrollUp",
                    AssignerRegularity.Menu,
                    m_port,
                    0));
        }

        private void FunctionAction(int slotIndex, SwitchValueEventArgs args)
        {
            lock (m_lock)
            {
                // Any switch value other than Pressed is treated as a release.
                bool switchPressed = args.SwitchValue == SwitchEventType.Pressed;

                if (switchPressed)
                {
                    // Pressing the slot that is already active toggles the alt window instead of
                    // making a new request.
                    if (!m_slotAccessFunctions[slotIndex].SlotIsActive)
                    {
                        // For example, slotIndex 5 gives page InsertFive and slot 1, while
                        // slotIndex 3 gives InsertsOneToFour and slot 3.
                        InsertsPage page = slotIndex == NumPluginSlots
                            ? InsertsPage.InsertFive
                            : InsertsPage.InsertsOneToFour;

                        int slot = slotIndex == NumPluginSlots
                            ? 1
                            : slotIndex;

                        if (null != m_currentPageAndSlotRequest)
                        {
                            // The early return also skips the LED update at the end of this
                            // method.
                            if (m_currentPageAndSlotRequest.Slot == slot
                                && m_currentPageAndSlotRequest.Page == page)
                            {
                                // do nothing to avoid spamming paging etc
                                return;
                            }

                            s_trace.TraceEvent(TraceEventType.Verbose, 0,
                                $"FunctionAction cancelling request for {m_currentPageAndSlotRequest.Page} slot {m_currentPageAndSlotRequest.Slot}");
                        }

                        // A different request replaces the pending one, so only the latest press
                        // is followed.
                        m_currentPageAndSlotRequest = new PageAndSlotRequest()
                        {
                            Page = page,
                            Slot = slot
                        };

                        // Restarts the one-shot timeout so the new request gets the full 2000 ms.
                        m_dawInactivityTimer.Change(InactivityTimeoutMs, Timeout.Infinite);
                        CheckAndSelectCorrectSlotParameters();
                    }
                    else
                    {
                        m_altWindowController.ToggleWindowState();
                    }
                }

                // Runs on both press and release, so the LED follows the switch while it is held.
                m_slotAccessFunctions[slotIndex].SetSwitchIsPressed(switchPressed);
            }
        }

        /// <summary>
        /// Each call makes at most one step, in this order: leave Param mode, then page, then
        /// select the slot. Monitor locks are reentrant, so calling this from FunctionAction while
        /// it holds m_lock works. Example, Param mode with a request for InsertFive: the first call
        /// toggles the mode, the mode-change event calls again and scrolls up, and the page report
        /// calls again to select slot 1.
        /// </summary>
        private void CheckAndSelectCorrectSlotParameters()
        {
            lock (m_lock)
            {
                if (null != m_currentPageAndSlotRequest)
                {
                    if (m_modeController.EditorMode == EditAssignMode.Param)
                    {
                        s_trace.TraceEvent(TraceEventType.Verbose, 0,
                            "CheckAndSelectCorrectSlotParameters toggling from Param to Insert mode");
                        m_modeController.ToggleMode();
                    }
                    else if (m_currentPageAndSlotRequest.Page != m_currentReportedInsertsPage)
                    {
                        s_trace.TraceEvent(TraceEventType.Verbose, 0,
                            $"CheckAndSelectCorrectSlotParameters paging to {m_currentPageAndSlotRequest.Page}");

                        // The target page alone chooses the direction: InsertFive scrolls up, any
                        // other page scrolls down.
                        if (InsertsPage.InsertFive == m_currentPageAndSlotRequest.Page)
                        {
                            m_pluginScrollUpControl.Send(SwitchValueEventArgs.Press);
                        }
                        else
                        {
                            m_pluginScrollDownControl.Send(SwitchValueEventArgs.Press);
                        }
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Verbose, 0,
                            $"CheckAndSelectCorrectSlotParameters Selecting slot {m_currentPageAndSlotRequest.Slot}");
                        // The request's Slot is always 1 to 4, so the key exists in
                        // m_pluginVSelects.
                        m_pluginVSelects[m_currentPageAndSlotRequest.Slot].Send(SwitchValueEventArgs.Press);

                        m_altWindowController.OpenProToolsPluginWindowIfNotAlreadyActive();

                        // Clearing the request and stopping the timer ends the sequence, so later
                        // mode or page events do nothing.
                        m_currentPageAndSlotRequest = null;
                        m_dawInactivityTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    }
                }
            }
        }

        /// <summary>
        /// A mode change may finish the Param-mode step, so the pending request is retried.
        /// </summary>
        private void EditorModeChanged(object sender, EventArgs e)
        {
            CheckAndSelectCorrectSlotParameters();
        }

        /// <summary>
        /// Runs on a timer thread. It only drops the pending request, and steps already sent to the
        /// DAW stay in effect.
        /// </summary>
        private void InactivityCallback(object state)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("PluginEditorSlotAccessFunctions.InactivityCallback");

                lock (m_lock)
                {
                    if (null != m_currentPageAndSlotRequest)
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, 0,
                            $"InactivityCallback cancelling request for page {m_currentPageAndSlotRequest.Page} {m_currentPageAndSlotRequest.Slot}");
                        m_currentPageAndSlotRequest = null;
                    }
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"InactivityCallback failed with {ex}");
                // The exception is rethrown only when the process is set to terminate on unhandled
                // exceptions. Otherwise it is logged and swallowed.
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

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Stops the inactivity timer so no callback runs after disposal.
                m_dawInactivityTimer.Dispose();
            }
        }
    }

}
