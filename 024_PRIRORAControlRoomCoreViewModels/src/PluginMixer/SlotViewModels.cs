/*
 * Holds the VM path and control-id scope that slot collections derive from. Both are built from
 * the same parent path string, and the scope uses channel-strip-slot regularity.
 */
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.NetworkTypes;
using PRIRORA.PropertyNotification;

namespace PRIRORA.ControlRoomCore.ViewModels.PluginMixer
{
    public class SlotViewModels
    {
        protected VmPath ParentPath { get; }
        protected ControlIdBuilder ParentScope { get; }

        public SlotViewModels(string parentPath)
        {
            ParentPath = new VmPath(parentPath);

            // Scope regularity is always the channel strip slot regularity.
            ParentScope = new ControlIdBuilder(parentPath, AssignerRegularity.PerPluginMixerChannelStripSlot);
        }
    }
}
