/*
 * Translates the application's loopback sources into PRIRORA12 DSP selection values.
 * ToDspSelection maps nine sources (Off, four playback pairs and four output buses) onto matching
 * DSP enum members. ToDspValue casts the chosen member to the 16-bit value, and
 * ToPrirora12DspValue combines the two, giving null for any other source.
 */
namespace PRIRORA.ControlRoomCore.DspComms
{
    using PRIRORA.NetworkTypes;

    public static class Prirora12LoopbackSourceHelpers
    {
        public static ushort ToDspValue(this Prirora12LoopbackSource prirora12LoopbackSource)
        {
            // A plain cast of the member's numeric value, with no table between the enum and the
            // DSP code.
            return (ushort)prirora12LoopbackSource;
        }

        /// <summary>
        /// Returns null for a loopback source with no PRIRORA12 equivalent, so callers can skip
        /// sending.
        /// </summary>
        public static ushort? ToPrirora12DspValue(this LoopbackSource loopbackSource)
        {
            Prirora12LoopbackSource dspLoopbackSource;
            if (loopbackSource.ToDspSelection(out dspLoopbackSource))
            {
                return dspLoopbackSource.ToDspValue();
            }

            return null;
        }

        public static bool ToDspSelection(this LoopbackSource loopbackSource, out Prirora12LoopbackSource dspLoopbackSource)
        {
            var result = false;
            switch (loopbackSource)
            {
                case LoopbackSource.Off:
                    dspLoopbackSource = Prirora12LoopbackSource.OFF;
                    break;
                case LoopbackSource.Playback_1_2:
                    dspLoopbackSource = Prirora12LoopbackSource.PLAYBACK_1_2;
                    break;
                case LoopbackSource.Playback_3_4:
                    dspLoopbackSource = Prirora12LoopbackSource.PLAYBACK_3_4;
                    break;
                case LoopbackSource.Playback_5_6:
                    dspLoopbackSource = Prirora12LoopbackSource.PLAYBACK_5_6;
                    break;
                case LoopbackSource.Playback_7_8:
                    dspLoopbackSource = Prirora12LoopbackSource.PLAYBACK_7_8;
                    break;
                // The main output bus is sent as the DSP's bus 1-2 member, the only case whose
                // names differ between the two enums.
                case LoopbackSource.OutputBusMain:
                    dspLoopbackSource = Prirora12LoopbackSource.OUTPUT_BUS_1_2;
                    break;
                case LoopbackSource.OutputBus3_4:
                    dspLoopbackSource = Prirora12LoopbackSource.OUTPUT_BUS_3_4;
                    break;
                case LoopbackSource.OutputBus5_6:
                    dspLoopbackSource = Prirora12LoopbackSource.OUTPUT_BUS_5_6;
                    break;
                case LoopbackSource.OutputBus7_8:
                    dspLoopbackSource = Prirora12LoopbackSource.OUTPUT_BUS_7_8;
                    break;
                // The OFF fallback fills the out parameter for unmapped sources; because of the
                // false return, ToPrirora12DspValue yields null rather than OFF's value.
                default:
                    dspLoopbackSource = Prirora12LoopbackSource.OFF;
                    result = true;
                    break;
            }

            return !result;
        }
    }
}
