/*
 * Monitors tile screen saver inactivity, tying the ScreenSaver state to the control room core
 * ScreenSaverTime function; until that timeout passes, the state stays
 * default(TileScreenSaverState).
 */
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.InputMonitor;

namespace PRIRORA.RalneRen.ScreenSaver
{
    public class TileScreenSaverMonitor : InputMonitor<TileScreenSaverState>
    {
        public TileScreenSaverMonitor(InputInactivityCounter inputMonitor, HibernationSource hibernationSource)
            :base(inputMonitor, hibernationSource)
        {
            RegisterInputTimeFunctionForState(TileScreenSaverState.ScreenSaver, new NetworkFunctionId("ScreenSaverTime", AssignerRegularity.PerConsole, 0, 0, AssignerFunctionLocation.ControlRoomCore));
        }
    }
}
