/*
 * Lists the modes a channel encoder can take, each tagged with a Description attribute that holds
 * its uppercase label.
 */
using System.ComponentModel;

namespace PRIRORA.ControlRoomCore.AssignerConfig.Functions
{
    public enum ChannelEncoderMode
    {
        [Description("FADER SELECT")] FaderSelect,
        [Description("CHANNEL")] Channel,
        [Description("FOCUS")] Focus,
        [Description("NUDGE")] Nudge,
        [Description("VOLUME")] SystemVolume,
    }
}
