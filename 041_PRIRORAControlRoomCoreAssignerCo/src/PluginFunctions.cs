namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    using PRIRORA.AssignerLib;
    using PRIRORA.NetworkTypes;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;
    using System.Collections.Generic;
    using System.Threading;

    /// <summary>
    /// Monitors DisplayIfValid on an control, and resets straight through flags when it goes valid.
    /// DisplayIfValidEventAssigner is used on populated (text) plugin controls, and goes to
    /// invalid when the plugin control is unpopulated.
    /// </summary>
    internal class PluginScrollDisplayCanceller
    {
        /// <summary>
        /// Flag generators to cancel. The list is read on each change and never copied or altered
        /// here.
        /// </summary>
        private readonly IReadOnlyList<InputNotifyStraightThroughFunction> m_pluginScrollDisplayFlagGenerators;

        /// <summary>
        /// Constructs PluginScrollDisplayCanceller.
        /// </summary>
        /// <param name="valueDisplayControlId">Control to watch for valid changed.</param>
        /// <param name="pluginScrollDisplayFlagGenerators">Plugin scroll display input callbacks.</param>
        public PluginScrollDisplayCanceller(
            ControlId valueDisplayControlId,
            IReadOnlyList<InputNotifyStraightThroughFunction> pluginScrollDisplayFlagGenerators)
        {
            m_pluginScrollDisplayFlagGenerators = pluginScrollDisplayFlagGenerators;

            // The control is held only through its event subscription to this handler.
            var valueDisplayControl = new DisplayIfValidEventAssignerControl(valueDisplayControlId);
            valueDisplayControl.DisplayIfValidChanged += ValueDisplayChanged;
        }

        /// <summary>
        /// Called when display causes display valid or invalid, on ControlRoomCore worker thread.
        /// </summary>
        /// <param name="sender">Not in use.</param>
        /// <param name="e">Not in use.</param>
        protected virtual void ValueDisplayChanged(object sender, ValueEventArgs e)
        {
            // Any change, to valid or to invalid, cancels every flag.
            this.CancelFlags();
        }

        /// <summary>
        /// Cancel the friendly names current flash.
        /// </summary>
        protected void CancelFlags()
        {
            foreach (var flagGenerator in m_pluginScrollDisplayFlagGenerators)
            {
                flagGenerator.CancelInputFlag();
            }
        }

    }

    /// <summary>
    /// Sets up gui text function for plugin module slot label.
    /// </summary>
    internal class PluginSlotLabelDisplayText
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PluginSlotLabelDisplayText", System.Diagnostics.SourceLevels.Information);
        private static readonly string[] s_textFuncLegends = { "Slot Label" };
        private readonly ReadonlyStringAssignerFunction m_labelDisplayFunction;
        private readonly Timer m_tempTextTimer;
        private const int TempTextDurationMs = 2000;
        /// <summary>
        /// Current slot label. It is restored when temporary meter text expires and starts empty.
        /// </summary>
        private string m_slotNumberDisplayString = string.Empty;
        private const string InputMeterText = "IN";
        private const string OutputMeterText = "OUT";
        /// <summary>
        /// Null until a recognised meter mode arrives. The first known mode is only recorded, not
        /// shown.
        /// </summary>
        private bool? m_lastReceivedMeterInputMode;

        /// <summary>
        /// Constructor sets up display function.
        /// </summary>
        /// <param name="regularity">Assigner ID.</param>
        /// <param name="regular">Assigner ID.</param>
        public PluginSlotLabelDisplayText(AssignerRegularity regularity, int regular)
        {
            m_labelDisplayFunction =
                new ReadonlyStringAssignerFunction("PluginSlotLabelDisplayText", regularity, regular, 0, m_slotNumberDisplayString, s_textFuncLegends);

            // One-shot timer that restores the slot label; it is not started here.
            m_tempTextTimer = new Timer(new TimerCallback(this.TempTextExpiredCallback));

            // Setup event trigger on controls.
            var slotNumberDisplayControl = new DisplayIfValidEventAssignerControl("SlotDisplayLabel", regularity, regular, 0);
            slotNumberDisplayControl.DisplayIfValidChanged += this.SlotNumberControlDisplayChanged;

            var meterInputModeControl = new DisplayIfValidEventAssignerControl("SlotDisplayInputMeterMode", regularity, regular, 0);
            meterInputModeControl.DisplayIfValidChanged += this.InputMeterModeChanged;
        }

        private void TempTextExpiredCallback(object state)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("PluginSlotLabelDisplayText.TempTextExpiredCallback");
                // Runs on a timer thread and resends whatever label is current at expiry.
                m_labelDisplayFunction.SendValue(m_slotNumberDisplayString);
            }
            catch (System.Exception exception)
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, $"{nameof(TempTextExpiredCallback)} failed with {exception}");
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


        private void SlotNumberControlDisplayChanged(object sender, ValueEventArgs args)
        {
            string slotValue;
            var textValueEventArgs = args as TextValueEventArgs;

            // Null args clear the label.
            if (args == null)
            {
                slotValue = string.Empty;
            }
            else if (textValueEventArgs != null)
            {
                slotValue = textValueEventArgs.TxtValue ?? string.Empty;
            }
            else if (args is IntValueEventArgs intArgs)
            {
                // Integer slot values are shown through ToDisplayString.
                slotValue = intArgs.ToDisplayString();
            }
            else
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, $"{nameof(SlotNumberControlDisplayChanged)} Received unexpected args {args}");
                // Args of any other type leave both the stored and the displayed label unchanged.
                return;
            }

            m_slotNumberDisplayString = slotValue;
            // This replaces any temporary meter text at once. A timer that is still pending later
            // resends this same label.
            m_labelDisplayFunction.SendValue(m_slotNumberDisplayString);
        }

        private void InputMeterModeChanged(object sender, ValueEventArgs args)
        {
            bool? inputMode = null;

            if (args != null)
            {
                var ledArgs = args as LedValueEventArgs;
                if (ledArgs != null)
                {
                    // On means output metering and Flashing means input; any other status leaves
                    // inputMode null.
                    switch (ledArgs.LedStatus)
                    {
                        case LedStatus.On:
                            inputMode = false;
                            break;
                        case LedStatus.Flashing:
                            inputMode = true;
                            break;
                        default:
                         // no change.
                            break;
                    }
                }
                else
                {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, $"{nameof(InputMeterModeChanged)} Received unexpected args {args}");
                }
            }

            // Text is shown only on a change between two known modes. Example: On followed by
            // Flashing shows "IN" for 2000 ms, then the slot label again.
            if (inputMode.HasValue && m_lastReceivedMeterInputMode.HasValue && inputMode != m_lastReceivedMeterInputMode)
            {
                m_labelDisplayFunction.SendValue(inputMode.Value ? InputMeterText : OutputMeterText);
                m_tempTextTimer.Change(TempTextDurationMs, Timeout.Infinite);
            }

            // A null inputMode also clears the last mode, so the next known mode after it is
            // recorded without being shown.
            m_lastReceivedMeterInputMode = inputMode;
        }
    }

    /// <summary>
    /// Cancels temp value text when display valid control goes valid, so that gui text
        /// entry doesn't busy, and input to temp value wouldn't be scrolling parameters anyway.
    /// </summary>
    internal class TempValuePluginScrollDisplayCanceller : PluginScrollDisplayCanceller
    {
        public TempValuePluginScrollDisplayCanceller(
             ControlId tempParamValueDisplayControlId,
            IReadOnlyList<InputNotifyStraightThroughFunction> pluginScrollDisplayFlagGenerators)
            : base(tempParamValueDisplayControlId, pluginScrollDisplayFlagGenerators)
        {
        }

        /// <summary>
        /// Called when display causes display valid or invalid, on ControlRoomCore worker thread.
        /// </summary>
        /// <param name="sender">Not in use.</param>
        /// <param name="e">Not in use.</param>
        protected override void ValueDisplayChanged(object sender, ValueEventArgs e)
        {
            // Only non-empty text cancels; invalid or empty updates leave the flags flashing.
            var textEventArgs = e as TextValueEventArgs;
            if (textEventArgs != null && !string.IsNullOrEmpty(textEventArgs.TxtValue))
            {
                this.CancelFlags();
            }
        }
    }
}
