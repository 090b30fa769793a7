/*
 * Merges tile screen saver states, falling back to Disabled, and binds the base class's user
 * enable control to the control room core TileScreenSaverEnabled switch.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.InputMonitor;

namespace PRIRORA.RalneRen.TileScreenSaver
{
    public class TileScreenSaverManager : InputManager<TileScreenSaverState>
    {
        public TileScreenSaverManager()
            :base("TileScreenSaverState", TileScreenSaverState.Disabled)
        {          
            Assigner.TheAssigner.AssignByName(m_inputManagerEnabledCtrl, "TileScreenSaverEnabled", AssignerRegularity.PerConsole, 0, 0, AssignerFunctionLocation.ControlRoomCore);
        }
    }
}
