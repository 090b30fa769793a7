/*
 * Runs the tile test for a push switch with an on/off indicator. Init lights it only in Blink
 * mode. In On mode, Input toggles on a press, forces it on with a long press and off with a double
 * click, and sends only real changes. In Blink mode, a press or long press turns it off. SendArgs
 * is also called directly to drive the indicator as an extra LED.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement
{
    public class TestPushSwitchFunction : TileTestFunction
    {
        private bool m_on;
     
        public TestPushSwitchFunction (string name, AssignerRegularity regularity, int regular, int index = 0) 
            : base(name, regularity, regular, index, DisplayAs.NormalIndicatorOnOff, null)
        {
        }

        internal override void Init()
        {
            switch (TestMode)
            {
                case TileTestModeType.TestModeOff:
                case TileTestModeType.TestModeOn:
                case TileTestModeType.TestModeSoak:
                    m_on = false;
                    break;
                case TileTestModeType.TestModeBlink:
                    m_on = true;
                    break;
            }
            // Init always sends the state, even when it matches what the indicator already shows.
            SendArgs(m_on);
        }

        protected internal override void Input(ValueEventArgs e)
        {
            SwitchValueEventArgs value = e as SwitchValueEventArgs;
            if (value == null)
            {
                return;
            }
            switch (TestMode)
            {
                case TileTestModeType.TestModeOn:
                    bool newM_on = m_on;
                    // Events other than these three, such as Deactivated, leave the state
                    // unchanged.
                    switch(value.SwitchValue)
                    {
                        case SwitchEventType.Activated:
                            newM_on = !newM_on;
                            break;
                        case SwitchEventType.LongPress:
                            newM_on = true;
                            break;
                        case SwitchEventType.DoubleClick:
                            newM_on = false;
                            break;
                    }
                    // No change, such as a long press while already on, means no trace and no
                    // message.
                    if (newM_on == m_on)
                    {
                        break;
                    }
                    s_testModeTrace.TraceEvent(
                        System.Diagnostics.TraceEventType.Information,
                        $"TestPushSwitchFunction.Input: Set state of {Name} to {newM_on} in {TestMode} from {value.SwitchValue}");
                    m_on = newM_on;
                    SendArgs(m_on);
                    break;

                case TileTestModeType.TestModeBlink:
                    if (value.SwitchValue == SwitchEventType.Activated || value.SwitchValue == SwitchEventType.LongPress)
                    {
                        s_testModeTrace.TraceEvent(
                            System.Diagnostics.TraceEventType.Information,
                            $"TestPushSwitchFunctio.Input: Set state of {Name} to {false} in {TestMode}");
                        // Blink sends off on each press without updating m_on, so the next Init
                        // starts fresh.
                        SendArgs(false);
                    }
                    break;
            }
        }

        internal virtual void SendArgs(bool on)
        {
            // Sends one of the two LED messages the base function provides.
            SendToDisplays(on ? LedArgsOn : LedArgsOff);
        }
    }
}
