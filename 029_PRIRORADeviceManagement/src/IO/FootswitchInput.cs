/*
 * Filters the raw switch-state events of one tile input before passing them on. The constructor
 * registers itself as the tile input's handler, and a downstream handler is attached later through
 * SetTileInputHandler. The first event after construction or after InitOnTileConnection is used
 * only to log what kind of switch was detected. After that, nonzero states are dropped until a
 * zero (release) has been seen, so a switch already held at connection does not fire.
 */
using System.Diagnostics;

using PRIRORA.Severity;

namespace PRIRORA.DeviceManagement.IO
{
    public class FootswitchInput : IReportsTileInput, IHandlesTileInput
	{
        public FootswitchInput(TileInput switchTileInput, string switchDiagLabel)
		{
			m_receivedInput = false;
			m_receivedSwitchRelease = false;
			m_switchDiagLabel = switchDiagLabel;
			// From here on, every event from this tile input passes through HandleEvent first.
			switchTileInput.SetTileInputHandler(this);
		}

		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("FootswitchInput", SourceLevels.Information);
        private IHandlesTileInput m_tileInputHandler;
        private readonly string m_switchDiagLabel;
        private bool m_receivedSwitchRelease;
        private bool m_receivedInput;

        void IReportsTileInput.SetTileInputHandler(IHandlesTileInput handler)
        {
            m_tileInputHandler = handler;
        }

        void IHandlesTileInput.HandleEvent(int switchState)
        {
            if (!m_receivedInput)
            {
                s_trace.TraceEvent(TraceEventType.Information, "{0} detected as {1}", m_switchDiagLabel,
                    switchState == 0 ? "normally-closed switch (or not present with mono jack in other socket)" : "not present (or unsupported normally-open switch)");
                m_receivedInput = true;
            }
            else if (!m_receivedSwitchRelease && (switchState != 0))
            {
                s_trace.TraceEvent(TraceEventType.Verbose,
                    "{0}: Ignoring initial press as no previous release has been received", m_switchDiagLabel);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Verbose, "{0}: Passing on footswitch input {1}", m_switchDiagLabel, switchState);
                m_tileInputHandler?.HandleEvent(switchState);
            }

            // The release is recorded after the branch, so the zero event is itself still detected
            // or forwarded. For example, states 1,1,0,1 give detect, ignore, forward 0, forward 1.
            m_receivedSwitchRelease |= switchState == 0;
        }

        public void InitOnTileConnection()
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "{0}: Resetting footswitch on tile connection", m_switchDiagLabel);
            // Both flags are cleared so the next event is treated as a fresh detection.
            m_receivedSwitchRelease = false;
            m_receivedInput = false;
        }
    }
}
