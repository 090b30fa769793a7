/*
 * Extends the base plugin instance so that, once constructed, it registers two switch-LED assigner
 * controls in the "Solos" group through the shared allocator singleton.
 */
namespace PRIRORA.ControlRoomCore.Plugin.PluginManagement
{
    public class Prirora4kBChannelStripPluginInstance : PluginInstance
    {
        public Prirora4kBChannelStripPluginInstance(PluginRemoteConnection newConnection, PRIRORA.ControlRoomCore.Plugin.Protobuf.PluginConfigMessage configMessage, PluginInstanceCreation creationCallback, OnEndOfFunctionCreation endOfFunctionCreationCallback, PluginDisconnecting disconnectingCallback)
            : base(newConnection, configMessage, creationCallback, endOfFunctionCreationCallback, disconnectingCallback)
        {
            // The base constructor has already run here. Each control name embeds Regular in
            // brackets, so a Regular that formats as 3 yields "SoloClear[3]".
            PluginAssignerResourceAllocator.Instance.CreateLgxSwitchLedAssignerControlViewModel("Solos", $"SoloClear[{Regular}]", PluginRegularAndRegularity);
            // Same group and Regular-based naming as the previous control, so both controls share
            // one suffix.
            PluginAssignerResourceAllocator.Instance.CreateLgxSwitchLedAssignerControlViewModel("Solos", $"UseDawSoloExtensions[{Regular}]", PluginRegularAndRegularity);
        }
    }
}
