/*
 * Relays each input event to the one registered handler, if any, then resets the
 * InputInactivityCounter that all TileInput instances share, so any input counts as activity.
 */
using PRIRORA.RalneRen.InputMonitor;

namespace PRIRORA.DeviceManagement.IO
{
	public class TileInput : IReportsTileInput
    {
        private IHandlesTileInput m_tileInputHandler;

        public void SetTileInputHandler(IHandlesTileInput handler)
        {
            m_tileInputHandler = handler;
        }

        public void HandleEvent(int i)
        {
            m_tileInputHandler?.HandleEvent(i);
            InputInactivityCounter?.ResetInactivityCount();
        }

        public static InputInactivityCounter InputInactivityCounter { get; } = new InputInactivityCounter();
    }
}
