/*
 * Links a 0–127 MIDI CC value to an assigner real function shown as a percentage. Value input from
 * the control stores the value, reports it through the callback and echoes it to displays, while
 * touch events are ignored. UpdateValue carries values in the other direction and refreshes
 * displays without firing the callback.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using System;

namespace PRIRORA.ControlRoomCore.AssignerConfig.Functions
{
    public class MidiCcIntRealFunction : RealAssignerFunction
    {
        private int m_currentValue;

        private readonly Action<int> ValueUpdatedCallback; 
        
        public MidiCcIntRealFunction(string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            string[] legends,
            int initialValue,
            Action<int> valueUpdatedCallback
        ) : base(name, regularity, regular, index, DisplayAs.Percentage, initialValue, 0, 127)
        {
            AddLegends(legends);

            m_currentValue = initialValue;
            ValueUpdatedCallback = valueUpdatedCallback;
        }

        protected internal override void Input(ValueEventArgs e)
        {
            if (e is TouchValueEventArgs)
            {
                return;
            }

            if (e is RealValueEventArgs incomingArgs)
            {
                m_currentValue = incomingArgs.RealValueAsInt;
                // The callback fires on every real input, even when the value has not changed,
                // unlike in UpdateValue.
                ValueUpdatedCallback(m_currentValue);
                SendToDisplays(new RealValueEventArgs(m_currentValue));
            }
        }

        public void UpdateValue(int value)
        {
            // Values that are out of range or unchanged are dropped, so 128, or 64 sent twice,
            // leaves the state and displays as they were.
            if (value == m_currentValue || value < 0 || value > 127) return;

            m_currentValue = value;
            SendToDisplays(new RealValueEventArgs(m_currentValue));
        }
    }
}
