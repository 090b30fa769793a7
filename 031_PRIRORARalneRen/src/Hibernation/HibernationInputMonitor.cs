/*
 * Binds the Partial and Full hibernation states to the time functions that set when each state
 * starts. The control-room family reads the screen saver times on the console control system.
 * Other families read the tile hibernation times on Core.
 */
using PRIRORA.NetworkTypes;
using Options;
using PRIRORA.RalneRen.InputMonitor;
using PRIRORA.UtilsLib;

namespace PRIRORA.RalneRen.Hibernation
{
    public class HibernationInputMonitor : InputMonitor<HibernationState>
    {
        public HibernationInputMonitor(InputInactivityCounter inputMonitor, HibernationSource hibernationSource) : base(inputMonitor, hibernationSource)
        {
            // The assert runs after the base constructor has already received the counter, so it
            // reports a null counter but does not stop the base from seeing it.
            PriroraAssert.Assert(inputMonitor != null, "HibernationInputMonitor provided null InputMonitor parameter");

            if (Options.Options.IsControlRoomCoreFamily)
            {
                RegisterInputTimeFunctionForState(HibernationState.Partial, new NetworkFunctionId("ScreenSaverPartialHibernationTime", AssignerRegularity.PerConsole, 0, 0, AssignerFunctionLocation.ConsoleControlSystem));
                RegisterInputTimeFunctionForState(HibernationState.Full, new NetworkFunctionId("ScreenSaverTime", AssignerRegularity.PerConsole, 0, 0, AssignerFunctionLocation.ConsoleControlSystem));
            }
            else
            {
                RegisterInputTimeFunctionForState(HibernationState.Partial, new NetworkFunctionId("PartialTileHibernationTime", AssignerRegularity.PerConsole, 0, 0, AssignerFunctionLocation.Core));
                RegisterInputTimeFunctionForState(HibernationState.Full, new NetworkFunctionId("FullTileHibernationTime", AssignerRegularity.PerConsole, 0, 0, AssignerFunctionLocation.Core));
            }
        }
    }
}
