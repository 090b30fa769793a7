/*
 * An LED-displayed assigner function whose selected state is simply whether the last value it
 * displayed was LED On. SetSelectedState lets code set the state without raising any event. A
 * switch press at the controlling host sets the LED and raises IsSelectedChanged. The interface
 * property exposes the function's own regularity and regular as a key.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Plugin.SelectedPlugin
{
    public class SelectedDawTrackFunction : AssignerFunction, IShowsSelectedDawTrackState
    {
        public SelectedDawTrackFunction(FunctionId functionId, LedStatus initValue)
            : base(functionId, DisplayAs.Led, initValue.ToLedValueEventArgs())
        {
        }

        public SelectedDawTrackFunction(FunctionId functionId, LedValueEventArgs initValue)
            : base(functionId, DisplayAs.Led, initValue)
        {
        }

        public event EventHandler IsSelectedChanged;

        public bool IsSelected => LastDisplayedValue is LedValueEventArgs lastLed && lastLed.LedStatus == LedStatus.On;

        RegularityRegularValueEventArgs IShowsSelectedDawTrackState.RegularityRegularValue
        {
            get { return new RegularityRegularValueEventArgs(Regularity, Regular); }
        }

        public void SetSelectedState(bool selected)
        {
            if (selected != IsSelected)
            {
                // Sends only when the state actually changes, so repeated calls with the same
                // value produce no display traffic.
                SendToDisplays(selected ? LedValueEventArgs.On : LedValueEventArgs.Off);
            }
        }

        protected internal override void Input(ValueEventArgs e)
        {
            if (e is SwitchValueEventArgs switchValue)
            {
                if (switchValue.SwitchValue == SwitchEventType.PressedLocalAtControllingHost ||
                    switchValue.SwitchValue == SwitchEventType.PressedRemoteAtControllingHost)
                {
                    // A local press turns the LED on and a remote press turns it off. Presses at a
                    // non-controlling host are ignored.
                    SendToDisplays(switchValue.SwitchValue == SwitchEventType.PressedLocalAtControllingHost ? LedValueEventArgs.On : LedValueEventArgs.Off);
                    IsSelectedChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }
}
