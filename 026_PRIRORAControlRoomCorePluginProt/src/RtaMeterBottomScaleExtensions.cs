/*
 * Maps each listed RTA bottom-scale enum member to its decibel floor as a plain integer, using one
 * switch with a case per member from -10 down to -120 in steps of 10. Any other value falls to the
 * default branch, which reports it through PriroraAssert.Fail and then returns 0.
 */
namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Extensions for <see cref="MeterPluginRtaScaleBottom"/>.
    /// </summary>
    public static class RtaMeterBottomScaleExtensions
    {
        /// <summary>
        /// Converts the bottom scale of the RTA meter to an int value.
        /// </summary>
        /// <param name="bottomScale">The bottom scale of the meter.</param>
        /// <returns></returns>
        public static int AsInt(this MeterPluginRtaScaleBottom bottomScale)
        {
            // Each case returns the dB figure in the member name, so Minus30dB yields -30; the
            // lowest bottom value is -120.
            switch (bottomScale)
            {
                case MeterPluginRtaScaleBottom.Minus10dB: return -10;
                case MeterPluginRtaScaleBottom.Minus20dB: return -20;
                case MeterPluginRtaScaleBottom.Minus30dB: return -30;
                case MeterPluginRtaScaleBottom.Minus40dB: return -40;
                case MeterPluginRtaScaleBottom.Minus50dB: return -50;
                case MeterPluginRtaScaleBottom.Minus60dB: return -60;
                case MeterPluginRtaScaleBottom.Minus70dB: return -70;
                case MeterPluginRtaScaleBottom.Minus80dB: return -80;
                case MeterPluginRtaScaleBottom.Minus90dB: return -90;
                case MeterPluginRtaScaleBottom.Minus100dB: return -100;
                case MeterPluginRtaScaleBottom.Minus110dB: return -110;
                case MeterPluginRtaScaleBottom.Minus120dB:return -120;
                // No listed bottom value is 0, so a 0 result here can only come from this
                // fallback.
                default:
                    PriroraAssert.Fail($"Unable to convert MeterPluginRtaScaleBottom {bottomScale} to value");
                    return 0;
            }
        }
    }
}
