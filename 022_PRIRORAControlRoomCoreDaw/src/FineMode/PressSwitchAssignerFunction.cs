/*
 * Counts switch presses arriving from assigned controls. IsPressedByControl stays true while more
 * presses than releases have arrived, so when several controls press the same function it stays
 * pressed until the last one releases. IsPressedChanged fires on every press and every counted
 * release, even when IsPressedByControl does not change, such as going from one press to two.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Daw.FineMode
{
    public class PressSwitchAssignerFunction : DisableableAssignerFunction
    {
        private int m_numberOfPresses;
        public event EventHandler IsPressedChanged;
        public PressSwitchAssignerFunction(string name, AssignerRegularity regularity,
            int regular, int index = 0)
            : base(name, regularity, regular, index, DisplayAs.Switch)
        {
        }

        protected internal override void Input(ValueEventArgs e)
        {
            if (e is SwitchValueEventArgs swEvent)
            {
                switch (swEvent.SwitchValue)
                {
                    case SwitchEventType.Press:
                        m_numberOfPresses++;
                        OnIsPressedChanged();
                        break;
                    case SwitchEventType.Release:
                        // A release at count zero is ignored and raises no event, so the count
                        // never goes negative. Hold and other switch values change nothing.
                        if (m_numberOfPresses > 0)
                        {
                            m_numberOfPresses--;
                            OnIsPressedChanged();
                        }
                        break;
                }
            }
        }

        public bool IsPressedByControl => m_numberOfPresses > 0;

        private void OnIsPressedChanged()
        {
            IsPressedChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
