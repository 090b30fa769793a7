/*
 * Runs the hibernation-state input manager, starting from Off, and ties its enable control to a
 * per-console function on the console control system. That function is TileScreenSaverEnabled for
 * the control-room family and LedOn for the broadcast family. Other families get no enable
 * assignment.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using Options;
using PRIRORA.RalneRen.InputMonitor;

namespace PRIRORA.RalneRen.Hibernation
{
    public class SurfaceHibernationManager : InputManager<HibernationState>
    {
        public SurfaceHibernationManager() : base("HibernationState", HibernationState.Off)
        {
            if (Options.Options.IsControlRoomCoreFamily)
            {
                Assigner.TheAssigner.AssignByName(m_inputManagerEnabledCtrl, "TileScreenSaverEnabled", AssignerRegularity.PerConsole, 0, 0, AssignerFunctionLocation.ConsoleControlSystem);
            }
            else if (Options.Options.IsBroadcastFamily)
            {
                Assigner.TheAssigner.AssignByName(m_inputManagerEnabledCtrl, "LedOn", AssignerRegularity.PerConsole, 0, 0, AssignerFunctionLocation.ConsoleControlSystem);
            }
        }
    }
}
