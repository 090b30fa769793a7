/*
 * An LED-displayed assigner function for plugin selection, whose IsSelected reflects whether the
 * last displayed LED value was On. A local press, at either the controlling or the non-controlling
 * host, turns the LED on and raises IsNowSelected, but only when the LED was not already on. No
 * input here ever turns it off.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Plugin.SelectedPlugin
{
    public class SelectedPluginFunction : AssignerFunction
    {
        public SelectedPluginFunction(FunctionId functionId, LedStatus initValue)
            : base(functionId, DisplayAs.Led, initValue.ToLedValueEventArgs())
        {
        }

        public SelectedPluginFunction(FunctionId functionId, LedValueEventArgs initValue)
            : base(functionId, DisplayAs.Led, initValue)
        {
        }

        public event EventHandler IsNowSelected;

        public bool IsSelected
        {
            get
            {
                return LastDisplayedValue is LedValueEventArgs lastLed && lastLed.LedStatus == LedStatus.On;
            }
        }

        protected internal override void Input(ValueEventArgs e)
        {
            if (e is SwitchValueEventArgs switchValue)
            {
                if (switchValue.SwitchValue == SwitchEventType.PressedLocalAtNotControllingHost || switchValue.SwitchValue == SwitchEventType.PressedLocalAtControllingHost)
                {
                    // Pressing an already selected plugin does nothing, so IsNowSelected fires
                    // only on an off-to-on transition.
                    if (!IsSelected)
                    {
                        SendToDisplays(LedValueEventArgs.On);
                        IsNowSelected?.Invoke(this, EventArgs.Empty);
                    }
                }
            }
        }
    }
}
