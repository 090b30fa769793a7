/*
 * Maps each listed RTA top-scale enum member to its decibel ceiling as an integer, from 0 down to
 * -110 in steps of 10, using one switch; unmatched values go to PriroraAssert.Fail and then 0 is
 * returned.
 */
namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Extensions for <see cref="MeterPluginRtaScaleTop"/>
    /// </summary>
    public static class RtaMeterTopScaleExtensions
    {
        /// <summary>
        /// Converts the top scale of the RTA meter to an int value.
        /// </summary>
        /// <param name="topScale">The top scale of the meter</param>
        /// <returns></returns>
        public static int AsInt(this MeterPluginRtaScaleTop topScale)
        {
            switch (topScale)
            {
                // The top range sits one step above the bottom scale's range: ScaleTop_0dB yields
                // 0, and the lowest top value, Minus110dB, yields -110.
                case MeterPluginRtaScaleTop.ScaleTop_0dB: return 0;
                case MeterPluginRtaScaleTop.Minus10dB: return -10;
                case MeterPluginRtaScaleTop.Minus20dB: return -20;
                case MeterPluginRtaScaleTop.Minus30dB: return -30;
                case MeterPluginRtaScaleTop.Minus40dB: return -40;
                case MeterPluginRtaScaleTop.Minus50dB: return -50;
                case MeterPluginRtaScaleTop.Minus60dB: return -60;
                case MeterPluginRtaScaleTop.Minus70dB: return -70;
                case MeterPluginRtaScaleTop.Minus80dB: return -80;
                case MeterPluginRtaScaleTop.Minus90dB: return -90;
                case MeterPluginRtaScaleTop.Minus100dB: return -100;
                case MeterPluginRtaScaleTop.Minus110dB: return -110;
                // The fallback 0 equals the ScaleTop_0dB result, so a caller cannot tell an
                // unknown member from a 0 dB top by the return value alone.
                default:
                    PriroraAssert.Fail($"Unable to convert MeterPluginRtaScaleTop {topScale} to value");
                    return 0;
            }
        }
    }
}
