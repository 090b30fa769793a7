/*
 * Builds and stores switch-LED DAW assigner functions for HUI-style status and group buttons and
 * for per-parameter automation-enable buttons. Each function gets a string name, the caller's
 * regularity and regular values, a legend array, and the DAW reply message it is tied to, and is
 * stored with LedColourType.Off. The two methods share no state beyond the class's own store, so
 * neither depends on the other having run first.
 */
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.ControlRoomCore.Daw.Init;
using PRIRORA.DawControlAssigner.DawAssignerFunctions;
using PRIRORA.DawControl;
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik;

namespace PRIRORA.ControlRoomCore.Daw
{
    public partial class CentreSectionDawFunctionBlock : PerPortDawAssignerFunctionBlock
    {
        /// <summary>
        /// Creates six functions, AutoStatus plus five group functions, all keyed by the same
        /// regularity and regular values so they form one set for that slot.
        /// </summary>
        private void CreateHuiStatusGroupFunctions(AssignerRegularity regularity, int regular)
        {
            // Legends are looked up from the same reply message that each function is later bound
            // to, which keeps a button's labels matched to its message.
            string[] autoLegends = DawCommandLegends.LookUpLegends(DawControlMessage.FSelAutoStatusReply);
            string[] groupEnableLegends = DawCommandLegends.LookUpLegends(DawControlMessage.FSelGroupEnableReply);
            string[] groupCreateLegends = DawCommandLegends.LookUpLegends(DawControlMessage.FSelGroupCreateReply);
            string[] groupSuspendLegends = DawCommandLegends.LookUpLegends(DawControlMessage.FSelGroupSuspendReply);
            string[] groupMonitorLegends = DawCommandLegends.LookUpLegends(DawControlMessage.FSelGroupMonitorReply);

            // The FunctionId name string is what tells these functions apart, because all six
            // share the regularity and regular arguments.
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("AutoStatus", regularity, regular), autoLegends, DawControlMessage.FSelAutoStatusReply), LedColourType.Off);
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("GroupStatus", regularity, regular), groupEnableLegends, DawControlMessage.FSelGroupEnableReply), LedColourType.Off);
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("GroupCreate", regularity, regular), groupCreateLegends, DawControlMessage.FSelGroupCreateReply), LedColourType.Off);
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("GroupSuspend", regularity, regular), groupSuspendLegends, DawControlMessage.FSelGroupSuspendReply), LedColourType.Off);
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("GroupMonitor", regularity, regular), groupMonitorLegends, DawControlMessage.FSelGroupMonitorReply), LedColourType.Off);
            // GroupPhase is the only function here that takes the class-level s_groupPhaseLegends
            // array instead of a DawCommandLegends lookup.
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("GroupPhase", regularity, regular), s_groupPhaseLegends, DawControlMessage.FSelGroupPhaseReply), LedColourType.Off);
        }

        /// <summary>
        /// Creates six automation-enable functions, one each for plugin, fader, send, pan, mute and
        /// send mute, using the same pattern as the status group.
        /// </summary>
        private void CreateHuiAutoEnableFunctions(AssignerRegularity regularity, int regular)
        {
            // Each legend array is fetched from the reply message that its function is bound to
            // below.
            string[] autoEnablePluginLegends = DawCommandLegends.LookUpLegends(DawControlMessage.FSelAutoEnablePluginReply);
            string[] autoEnableFaderLegends = DawCommandLegends.LookUpLegends(DawControlMessage.FSelAutoEnableFaderReply);
            string[] autoEnableSendLegends = DawCommandLegends.LookUpLegends(DawControlMessage.FSelAutoEnableSendReply);
            string[] autoEnablePanLegends = DawCommandLegends.LookUpLegends(DawControlMessage.FSelAutoEnablePanReply);
            string[] autoEnableMuteLegends = DawCommandLegends.LookUpLegends(DawControlMessage.FSelAutoEnableMuteReply);
            string[] autoEnableSendMuteLegends = DawCommandLegends.LookUpLegends(DawControlMessage.FSelAutoEnableSendMuteReply);

            // As in the status group, each function is stored with LedColourType.Off, and only the
            // name, legends and reply message change from one call to the next.
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("AutoEnablePlugin", regularity, regular), autoEnablePluginLegends, DawControlMessage.FSelAutoEnablePluginReply), LedColourType.Off);
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("AutoEnableFader", regularity, regular), autoEnableFaderLegends, DawControlMessage.FSelAutoEnableFaderReply), LedColourType.Off);
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("AutoEnableSend", regularity, regular), autoEnableSendLegends, DawControlMessage.FSelAutoEnableSendReply), LedColourType.Off);
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("AutoEnablePan", regularity, regular), autoEnablePanLegends, DawControlMessage.FSelAutoEnablePanReply), LedColourType.Off);
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("AutoEnableMute", regularity, regular), autoEnableMuteLegends, DawControlMessage.FSelAutoEnableMuteReply), LedColourType.Off);
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("AutoEnableSendMute", regularity, regular), autoEnableSendMuteLegends, DawControlMessage.FSelAutoEnableSendMuteReply), LedColourType.Off);
        }
    }
}
