/*
 * Assigner for a momentary switch. A press or toggle input fires the function's TriggerInput
 * straight away, and the switch event type becomes the function's value. The LED output is derived
 * from that value: the pressed status is shown only while the ungrouped value is Pressed. Changing
 * either LED status refreshes the output at once. When input becomes valid again, a Release is
 * forced so the LED does not stay pressed.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    public class TriggerSwitchGenericAssignerFunction : GenericAssignerFunction
    {
        /// <summary>
        /// Kept as its concrete type so that TriggerInput can be called; it is the same object that
        /// is passed to the base.
        /// </summary>
        private readonly TriggerSwitchGenericFunction m_triggerSwitchGenericFunction;
        private LedStatus m_pressedLedStatus;
        private LedStatus m_releasedLedStatus;

        /// <summary>
        /// Create a new trigger switch. This is a momentary switch that triggers the function when it is pressed.
        /// </summary>
        /// <param name="pressedLedStatus">LED status when switch is pressed</param>
        /// <param name="releasedLedStatus">LED status when switch is released</param>
        public TriggerSwitchGenericAssignerFunction
        (
            FunctionId functionId,
            string[] legends,
            TriggerSwitchGenericFunction genFunc,
            LedStatus pressedLedStatus = LedStatus.On,
            LedStatus releasedLedStatus = LedStatus.Off
        )
            : base(functionId, DisplayAs.NonRotary, legends, genFunc)
        {
            m_triggerSwitchGenericFunction = genFunc;
            m_pressedLedStatus = pressedLedStatus;
            m_releasedLedStatus = releasedLedStatus;
        }

        /// <summary>
        /// Triggering is a side effect of this call, so it happens before, and regardless of,
        /// whether the caller applies the returned value. A non-switch input is ignored and returns
        /// the None event.
        /// </summary>
        public override ValueEventArgs AssignerAction
        (
            ValueEventArgs currentDisplayValue,
            ValueEventArgs currentUngroupedValue,
            ValueEventArgs linkedRawInputVal,
            out bool ignoreAction
        )
        {
            var switchEventType = SwitchEventType.None;

            var switchVal = linkedRawInputVal as SwitchValueEventArgs;
            if (switchVal != null)
            {
                // A Toggle also triggers, but it is stored as Toggle, so ConvertToOutput shows the
                // released LED status for it.
                if (switchVal.SwitchValue == SwitchEventType.Pressed || switchVal.SwitchValue == SwitchEventType.Toggle)
                {
                    // Trigger the function
                    m_triggerSwitchGenericFunction.TriggerInput();
                }

                switchEventType = switchVal.SwitchValue;
                // Only Idle is ignored. Pressed and Released are applied, so the stored value
                // tracks the switch state.
                ignoreAction = switchEventType == SwitchEventType.Idle;
            }
            else
                ignoreAction = true;

            return switchEventType.ToSwitchValueEventArgs();
        }

        public override ValueEventArgs ConvertToOutput
        (
            ValueEventArgs currentDisplayVal,
            ValueEventArgs currentUngroupedVal,
            ValueEventArgs currentVal
        )
        {
            var switchVal = currentUngroupedVal as SwitchValueEventArgs;
            // Example: an ungrouped value of Pressed gives pressedLedStatus (On by default).
            // Released, Toggle, None or a non-switch value gives releasedLedStatus.
            return LedValueEventArgs.Create(switchVal != null && switchVal.SwitchValue == SwitchEventType.Pressed ? m_pressedLedStatus : m_releasedLedStatus);
        }

        protected override ValueEventArgs GetLinkedInputValue
        (
            ValueEventArgs inputFunctionPreviousDisplayValue,
            ValueEventArgs inputFunctionNewDisplayValue,
            ValueEventArgs inputFunctionNewUngroupedValue,
            ValueEventArgs rawInputValue
        )
        {
            // Linked functions receive the raw switch event unchanged, and the display values are
            // ignored.
            return rawInputValue;
        }

        public void SetPressedLedStatus(LedStatus pressedLedStatus)
        {
            m_pressedLedStatus = pressedLedStatus;
            // Re-runs the assigner update with the current values so that the new status shows
            // without waiting for another switch event.
            GenericFunction.RefreshAssignerFunction();
        }

        public void SetReleasedLedStatus(LedStatus releasedLedStatus)
        {
            m_releasedLedStatus = releasedLedStatus;
            GenericFunction.RefreshAssignerFunction();
        }

        protected override void OnInputValidityChanged(InputValidity newInputValidity)
        {
            // Other validity changes do nothing. Passing false means the forced release is dropped
            // if a snapshot recall is firing on this thread.
            if (newInputValidity == InputValidity.Valid)
            {
                // When input revalidation had happened we need to reset the trigger switch to Release as we will miss the
                //  terminating "Released" assigner action since we are ignoring them when it is not Revalidated

                GenericFunction.SetValue(SwitchValueEventArgs.Release, false, FunctionNewValueOrigin.Unknown);
            }
        }
    }
}
