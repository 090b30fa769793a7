/*
 * Lists down-mix attenuation steps 0 to 2, with display text in each Description.
 */
using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    public enum DownMixerAttenuation
    {
        [Description("0dB")] ZerodB = 0,
        [Description("-3dB")] Minus3dB = 1,
        [Description("-6dB")] Minus6dB = 2
    }
}
