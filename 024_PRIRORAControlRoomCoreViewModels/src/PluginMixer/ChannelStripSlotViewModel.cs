/*
 * Represents one channel strip slot in the plugin mixer. It keeps all of the base slot
 * construction and only supplies ChannelStripPluginViewModel as the plugin view model type that
 * the base slot builds.
 */
using System.Collections.Generic;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.NetworkTypes;
using PRIRORA.PropertyNotification;

namespace PRIRORA.ControlRoomCore.ViewModels.PluginMixer
{
    public class ChannelStripSlotViewModel : SlotViewModel
    {
        public ChannelStripSlotViewModel(string pathPrefix, VmPath parentPath, int slotRegular, IReadOnlyCollection<AssignerRegularity> pluginTypes) :
            base(pathPrefix, parentPath, slotRegular, pluginTypes)
        {
        }

        /// <summary>
        /// Called by the base class when it builds the plugin view models, so each one created for
        /// this slot is a channel strip plugin.
        /// </summary>
        protected override PluginViewModel BuildPluginViewModel()
        {
            return new ChannelStripPluginViewModel();
        }
    }
}
