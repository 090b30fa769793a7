/*
 * Implements a latching shift switch that also works as a momentary one. A press shorter than
 * MomentaryModeHoldTimeMs toggles a stored state, while a longer hold lights the LED only while
 * the button is down. Remote SetSwitch and ClearSwitch events write the state directly, and every
 * switch event refreshes the LED.
 */
namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    using PRIRORA.AssignerLib;
    using PRIRORA.NetworkTypes;

    /// <summary>
    /// Transport Shift Switch Function.
    /// </summary>
    public class TransportShiftSwitchAssignerFunction : DisableableAssignerFunction
    {
        private const int MomentaryModeHoldTimeMs = 500;

        private int? m_lastPressTicks;

        private bool m_switchState;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="functionId">Assigner ID.</param>
        public TransportShiftSwitchAssignerFunction(FunctionId functionId)
            : base(functionId, DisplayAs.Switch, LedValueEventArgs.Off, InputValidity.AlwaysValid, OutputValidity.AlwaysValid)
        {
        }

        private bool IsCurrentlyPressed
        {
            get { return this.m_lastPressTicks.HasValue; }
        }

        /// <summary>
        /// Input handler.
        /// </summary>
        /// <param name="e">Event args.</param>
        protected internal override void Input(ValueEventArgs e)
        {
            var switchValueEventArgs = e as SwitchValueEventArgs;
            if (switchValueEventArgs != null)
            {
                if (switchValueEventArgs.SwitchValue == SwitchEventType.DownTouched)
                {
                    m_lastPressTicks = System.Environment.TickCount;
                }
                else if (switchValueEventArgs.SwitchValue == SwitchEventType.UpTouched)
                {
                    // Only a release within 500 ms of its own press toggles the state; for
                    // example, down at tick 1000 and up at 1300 gives 300 and flips it, while up
                    // at 1600 gives 600 and leaves it unchanged. An up event with no recorded
                    // press never toggles.
                    if (m_lastPressTicks.HasValue && System.Environment.TickCount - m_lastPressTicks < MomentaryModeHoldTimeMs)
                    {
                        m_switchState = !m_switchState;
                    }
                    
                    // Clearing the press time ends IsCurrentlyPressed, so after a long hold the
                    // LED falls back to m_switchState.
                    m_lastPressTicks = null;
                   
                }
                else if (switchValueEventArgs.SwitchValue == SwitchEventType.SetSwitch || 
                         switchValueEventArgs.SwitchValue == SwitchEventType.ClearSwitch)
                {
                    m_switchState = switchValueEventArgs.SwitchValue == SwitchEventType.SetSwitch;
                }

                UpdateLed();
            }
        }

        private void UpdateLed()
        {
            this.SendToDisplays(m_switchState || IsCurrentlyPressed ? LedValueEventArgs.On : LedValueEventArgs.Off);
        }
    }
}
