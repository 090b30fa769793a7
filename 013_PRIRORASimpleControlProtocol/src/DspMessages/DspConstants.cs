/*
 * Holds the fractional bit count used for linear gain values.
 */
namespace PRIRORA.SimpleControlProtocol.DspMessages
{
    public static class DspConstants
    {
        public const int LinearGainFractionalBits = 25;
    }
}
