/*
 * Declares a receiver that is notified with the selected channels as integers.
 */
using System.Collections.Generic;

namespace PRIRORA.ControlRoomCore.AssignerConfig.Uf1
{
    public interface IReceivesSelectedChannels
    {
        void SelectedChannelsChanged(IReadOnlyList<int> selChannels);
    }
}
