/*
 * Contract for a sink serving one HostedPluginType. It reports its queue depth, queues
 * PluginUpdateData, sends and returns the UI's plugin information list, and sets slot-manipulation
 * input validity and a plugin mismatch error message.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using LogitonixAssignerArgs = PRIRORA.NetworkTypes.LogitonixAssignerArgs;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public interface IUpdateQueueAndFunctions
    {
        HostedPluginType PluginType { get; }
        int QueueDepth { get; }
        void EnqueueUpdateData(PluginUpdateData data);
        void SendPluginListToUi(List<LogitonixAssignerArgs.PluginInformation> pluginInfoList);
        IReadOnlyList<LogitonixAssignerArgs.PluginInformation> CurrentUiListValue();
        void SetSlotManipulationFunctionInputValidity(InputValidity inputValidity);
        void SetPluginMismatchStatusErrorMessage(string errorMessage);
    }
}
