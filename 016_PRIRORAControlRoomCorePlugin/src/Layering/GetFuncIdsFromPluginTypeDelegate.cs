/*
 * Delegate type returning the FunctionId values for a given HostedPluginType.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public delegate IEnumerable<FunctionId> GetFuncIdsFromPluginTypeDelegate(HostedPluginType pluginType);
}
