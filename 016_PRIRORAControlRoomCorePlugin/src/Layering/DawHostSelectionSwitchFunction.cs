/*
 * Drives one host-selection button. Pressing or holding it sends this function's Regular to a
 * shared selected-host function. The LED lights when that shared function reports the same Regular
 * back. The constructor builds an automatic control at a fixed regularity, assigns it to the
 * shared function and listens to its DisplayChanged event, so the LED follows the shared selection
 * rather than the button itself. The function starts fully disabled, and SetFunctionEnableState
 * switches it on or off.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public class DawHostSelectionSwitchFunction : DisableableAssignerFunction
    {
        // has to be registered when instanced

        private const int SelectedHostRegularity = 22;

        private readonly SelectedDawHostRegularFunction m_selectedDawHostRegularFunction;

        public DawHostSelectionSwitchFunction(FunctionId functionId, SelectedDawHostRegularFunction selectedDawHostRegularFunction) :
            base(
                functionId,
                DisplayAs.Analogue,
                LedValueEventArgs.Off,
                InputValidity.Control,
                OutputValidity.Control,
                DisplayUnits.State,
                LedColourType.State)
        {
            // Starts fully disabled, so it stays inert until SetFunctionEnableState(true) is
            // called.
            SetEnable(FunctionEnableState.FullyDisabled);

            m_selectedDawHostRegularFunction = selectedDawHostRegularFunction;

            var selectedHostRegCtrl = new AutoEventAssignerControl("Automatic",
                (AssignerRegularity)SelectedHostRegularity);

            // Subscribed before the control is assigned, so the handler is in place for any value
            // reported from then on.
            selectedHostRegCtrl.DisplayChanged += SelectedHostRegCtrlOnDisplayChanged;

            Assigner.TheAssigner.Assign(selectedHostRegCtrl, m_selectedDawHostRegularFunction);
        }

        /// <summary>
        /// turns the function (and control) on or off
        /// </summary>
        public void SetFunctionEnableState(bool newEnabledState)
        {
            // Only an LED currently shown as On needs clearing, and only when disabling; enabling,
            // or disabling with the LED already off, sends nothing extra.
            if (LastDisplayedValue == LedValueEventArgs.On && !newEnabledState)
            {
                this.SendToDisplays(LedValueEventArgs.Off); // turn LED off, otherwise it will stick
            }

            SetEnable(newEnabledState ? FunctionEnableState.FullyEnabled : FunctionEnableState.FullyDisabled);
        }

        private void SelectedHostRegCtrlOnDisplayChanged(object sender, ValueEventArgs e)
        {
            if (e is IntValueEventArgs intArgs)
            {
                // Compares the shared function's value with this function's own Regular: equal
                // lights the LED, any other integer turns it off, and non-integer values change
                // nothing.
                var showVal = (intArgs.IntValue == Regular) ? LedValueEventArgs.On : LedValueEventArgs.Off;
                this.SendToDisplays(showVal);
            }
        }

        protected internal override void Input(ValueEventArgs e)
        {
            if (e is SwitchValueEventArgs switchArgs)
            {
                // Pressed and Held both select this host; any other switch event, and any
                // non-switch value, is ignored.
                if (switchArgs.SwitchValue == SwitchEventType.Pressed || switchArgs.SwitchValue == SwitchEventType.Held)
                {
                    m_selectedDawHostRegularFunction.SendValue(Regular);
                }
            }
        }
    }
}
