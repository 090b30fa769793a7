/*
 * VstAuPositionManager for Logic Pro, built on a new LogicProPluginStore for the same host info.
 */
namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public class LogicProPositionManager : VstAuPositionManager
    {
        public LogicProPositionManager(HostInfo hostInfo, IUpdateQueueAndFunctions updateQueueAndFunctions) : base(
            hostInfo,
            updateQueueAndFunctions,
            new LogicProPluginStore(hostInfo)) { }
    }
}
