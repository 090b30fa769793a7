/*
 * Translates the application's headphone gain modes into PRIRORA12 DSP selection values.
 * ToPrirora12DspValue runs ToDspSelection to pick the DSP enum member, then ToDspValue to turn it
 * into a raw 16-bit value. It returns null for anything other than Standard, HighSensitivity and
 * HighImpedance.
 */
namespace PRIRORA.ControlRoomCore.DspComms
{
    using PRIRORA.NetworkTypes;

    public static class Prirora12HeadphoneGainModeHelpers
    {
        public static ushort ToDspValue(this Prirora12HeadphoneGainMode prirora12HeadphoneGainMode)
        {
            // The sent value is the member's numeric value, so the enum numbering is the encoding
            // sent to the DSP.
            return (ushort)prirora12HeadphoneGainMode;
        }

        /// <summary>
        /// Returns null for a gain mode the PRIRORA12 cannot take, so callers can skip sending.
        /// </summary>
        public static ushort? ToPrirora12DspValue(this HeadphoneGainMode headphoneGainMode)
        {
            Prirora12HeadphoneGainMode dspHeadphoneGainMode;
            if (headphoneGainMode.ToDspSelection(out dspHeadphoneGainMode))
            {
                return dspHeadphoneGainMode.ToDspValue();
            }

            return null;
        }

        public static bool ToDspSelection(this HeadphoneGainMode headphoneGainMode, out Prirora12HeadphoneGainMode dspHeadphoneGainMode)
        {
            var result = false;
            switch (headphoneGainMode)
            {
                case HeadphoneGainMode.Standard:
                    dspHeadphoneGainMode = Prirora12HeadphoneGainMode.STANDARD;
                    break;
                case HeadphoneGainMode.HighSensitivity:
                    dspHeadphoneGainMode = Prirora12HeadphoneGainMode.HIGH_SENSITIVITY;
                    break;
                case HeadphoneGainMode.HighImpedance:
                    dspHeadphoneGainMode = Prirora12HeadphoneGainMode.HIGH_IMPEDANCE;
                    break;
                // Other modes get STANDARD only to satisfy the out parameter; callers act on the
                // false return, not on this value.
                default:
                    dspHeadphoneGainMode = Prirora12HeadphoneGainMode.STANDARD;
                    result = true;
                    break;
            }

            return !result;
        }
    }
}
