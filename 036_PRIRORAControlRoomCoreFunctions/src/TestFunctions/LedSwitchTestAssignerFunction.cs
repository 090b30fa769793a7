/*
 * Test LED switch that flips a pressed flag on each switch ValueChanged input or console Toggle
 * command, then sends LedValueEventArgs.On or Off to displays. Its console commands sit under a
 * shared LedSwitches level, with one sublevel per instance.
 */
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;


namespace PRIRORA.ControlRoomCore.Functions.TestFunctions
{
    public class LedSwitchTestAssignerFunction : TestAssignerFunction
    {
        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("LedTestAssignerFunction");

        private static CmdLevel s_ledRootCmdLevel = null;
        private bool m_pressed;

        /// <summary>
        /// Nothing is sent from this constructor. The optional initial value goes to the base,
        /// while m_pressed starts false, so the first toggle sends On.
        /// </summary>
        public LedSwitchTestAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, LedValueEventArgs initialValue = null) :
            base(name, regularity, regular, index, initialValue)
        {
            InitCommands();
        }

        private void InitCommands()
        {
            var ledLevel = new CmdLevel($"{Name}_{Regularity}_{Regular}_{Index}", "LED test function commands");
            ledLevel.AddCmd(new Cmd("Toggle", "ToggleFunction", ToggleFunction));

            if (s_ledRootCmdLevel == null)
            {
                s_ledRootCmdLevel = RootCmdLevel.FindOrAddLevel("LedSwitches", "Access to Led Test Function Commands");
            }

            s_ledRootCmdLevel.AddCmd(ledLevel);
        }

        protected internal override void Input(ValueEventArgs e)
        {
            if (e is SwitchValueEventArgs switchValueEventArgs)
            {
                // Other switch event types leave the pressed state unchanged.
                if (switchValueEventArgs.SwitchValue == SwitchEventType.ValueChanged)
                {
                    m_pressed = !m_pressed;
                    UpdateOutput();
                }
            }
        }

        private void ToggleFunction()
        {
            m_pressed = !m_pressed;
            UpdateOutput();
        }

        private void UpdateOutput()
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "About to apply Led Status : {0}.",
                                          m_pressed ? LedValueEventArgs.On : LedValueEventArgs.Off);

            SendToDisplays(m_pressed ? LedValueEventArgs.On : LedValueEventArgs.Off);
        }
    }
}
