/*
 * Turns a button into a MIDI CC toggle backed by an LED state. Each press flips the stored state,
 * sends 127 for on or 0 for off through the callback and shows the new state on displays. Releases
 * and non-switch input are ignored. UpdateValue applies an incoming CC value in the other
 * direction and updates only the state and displays, with no callback.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using System;
using PRIRORA.GenericFunctionLib;

namespace PRIRORA.ControlRoomCore.AssignerConfig.Functions
{
    public class MidiCcSwitchFunction : DisableableAssignerFunction
    {
        private LedValueEventArgs m_currentLedArgs;
        
        private readonly Action<int> ValueUpdatedCallback;

        public MidiCcSwitchFunction(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            string[] legends,
            LedValueEventArgs initialValue,
            Action<int> valueUpdatedCallback
        ) : base(name, regularity, regular, index, DisplayAs.Led, initialValue)
        {
            AddLegends(legends);

            m_currentLedArgs = initialValue;
            ValueUpdatedCallback = valueUpdatedCallback;
        }

        protected internal override void Input(ValueEventArgs e)
        {
            if (!(e is SwitchValueEventArgs incomingArgs))
            {
                return;
            }

            // Only the down edge toggles, so a full press and release flips the state once.
            if (incomingArgs.SwitchValue != SwitchEventType.Down)
            {
                return;
            }
            
            m_currentLedArgs = (m_currentLedArgs.LedStatus == LedStatus.On)
                ? LedValueEventArgs.Off
                : LedValueEventArgs.On;

            var ccValue = GetValueFromLedArgs(m_currentLedArgs);
            
            ValueUpdatedCallback(ccValue);
            
            SendToDisplays(m_currentLedArgs);
        }

        private int GetValueFromLedArgs(LedValueEventArgs ledArgs)
        {
            // This is the CC value sent for each state: on gives 127 and off gives 0.
            return ledArgs.LedStatus == LedStatus.On ? 127 : 0;
        }
        
        private LedValueEventArgs GetLedValueEventArgsFromValue(int value)
        {
            const int maxOff = 63;
            // Values from 64 to 127 count as on and 0 to 63 count as off, so 100 lights the LED
            // and 63 turns it off.
            return value > maxOff ?  LedValueEventArgs.On : LedValueEventArgs.Off;
        }

        public void UpdateValue(int value)
        {
            var newLedArgs = GetLedValueEventArgsFromValue(value);

            // Returning early on an unchanged state means a value in the same half, such as 70
            // after 127, does not redraw the displays.
            if (newLedArgs.LedStatus == m_currentLedArgs.LedStatus)
            {
                return;
            }

            m_currentLedArgs = newLedArgs;
            SendToDisplays(newLedArgs);
        }
    }
}
