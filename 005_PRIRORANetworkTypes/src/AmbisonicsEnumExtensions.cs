/*
 * Extension methods that classify ambisonics enum values for callers. They report whether a
 * virtual speaker array is three-dimensional, give the order as a number, say whether a decoder
 * format has a centre channel, and say whether a transcoder input is B-format.
 */
namespace PRIRORA.NetworkTypes {
    public static class AmbisonicsEnumExtensions {

        public static bool IsThreeDimensional(this AmbisonicsBinauralVirtualSpeakerArray spkArray) {
            return spkArray == AmbisonicsBinauralVirtualSpeakerArray.ThreeDimRegular6 ||
                spkArray == AmbisonicsBinauralVirtualSpeakerArray.ThreeDimRegular8 ||
                spkArray == AmbisonicsBinauralVirtualSpeakerArray.ThreeDimRegular12;
        }

        public static int ToIntOrder(this AmbisonicsOrder order) {
            // Any value other than First maps to 2.
            return (order == AmbisonicsOrder.First) ? 1 : 2;
        }

        public static bool HasCentreChannel(this AmbisonicsDecoderMultiSpeakerFormat format) {
            // Written as an exclusion, so every format except these two reports a centre channel,
            // including values added later.
            return format != AmbisonicsDecoderMultiSpeakerFormat.Stereo && format != AmbisonicsDecoderMultiSpeakerFormat.Standard404;
        }

        public static bool IsBFormat(this AmbisonicsTranscoderInputFormat format) {
            return format == AmbisonicsTranscoderInputFormat.BFormatAmbiX || format == AmbisonicsTranscoderInputFormat.BFormatFuMa;
        }

    }
}
