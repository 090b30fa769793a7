/*
 * Translates the application's output balance modes into PRIRORA12 bus output mode codes for the
 * DSP. ToPrirora12DspValue chains two steps: ToDspSelection picks the DSP enum member, and
 * ToDspValue turns that member into the raw 16-bit value.
 */
namespace PRIRORA.ControlRoomCore.DspComms
{
    using PRIRORA.NetworkTypes;

    public static class Prirora12BusOutputModeHelpers
    {
        public static ushort ToDspValue(this Prirora12BusOutputMode prirora12BusOutputMode)
        {
            // The raw value is the enum member's numeric value, so renumbering the enum changes
            // what is sent.
            return (ushort)prirora12BusOutputMode;
        }

        /// <summary>
        /// Returns null for a balance mode with no PRIRORA12 equivalent, so callers can skip
        /// sending.
        /// </summary>
        public static ushort? ToPrirora12DspValue(this OutputBalanceMode outputBalanceMode)
        {
            Prirora12BusOutputMode dspOutputBalanceMode;
            if (outputBalanceMode.ToDspSelection(out dspOutputBalanceMode))
            {
                return dspOutputBalanceMode.ToDspValue();
            }

            return null;
        }

        public static bool ToDspSelection(this OutputBalanceMode outputBalanceMode, out Prirora12BusOutputMode dspBusOutputMode)
        {
            var result = false;
            switch (outputBalanceMode)
            {
                case OutputBalanceMode.BalancedMono:
                    dspBusOutputMode = Prirora12BusOutputMode.BALANCED_MONO;
                    break;
                case OutputBalanceMode.UnbalancedMono:
                    dspBusOutputMode = Prirora12BusOutputMode.UNBALANCED_MONO;
                    break;
                case OutputBalanceMode.Stereo:
                    dspBusOutputMode = Prirora12BusOutputMode.STEREO;
                    break;
                // Unmapped modes still set the out value to STEREO, as C# requires, but return
                // false, so callers must check the result and not use that fallback.
                default:
                    dspBusOutputMode = Prirora12BusOutputMode.STEREO;
                    result = true;
                    break;
            }

            return !result;
        }
    }
}
