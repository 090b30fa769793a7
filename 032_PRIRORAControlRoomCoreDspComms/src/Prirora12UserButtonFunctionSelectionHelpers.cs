/*
 * Translates user key assignments into PRIRORA12 user button function codes. ToDspSelection maps
 * seven assignments (Dim, Cut, Mono, PhaseLeft, AltPlayback, TalkToPlayers and TalkToPrirora12)
 * onto DSP enum members. ToPrirora12DspValue then casts the chosen member to a 16-bit value
 * through ToDspValue, or returns null when no mapping exists.
 */
namespace PRIRORA.ControlRoomCore.DspComms
{
    using PRIRORA.NetworkTypes;

    public static class Prirora12UserButtonFunctionSelectionHelpers
    {
        public static ushort ToDspValue(this Prirora12UserButtonFunctionSelection prirora12UserButtonFunctionSelection)
        {
            // The DSP code is the member's numeric value cast to 16 bits, so the enum's numbering
            // determines what each button function sends.
            return (ushort)prirora12UserButtonFunctionSelection;
        }

        /// <summary>
        /// Returns null for a key assignment the PRIRORA12 buttons cannot perform, so callers can
        /// skip sending.
        /// </summary>
        public static ushort? ToPrirora12DspValue(this UserKeyAssignment userKeyAssignment)
        {
            Prirora12UserButtonFunctionSelection dspUserButtonSelection;
            if (userKeyAssignment.ToDspSelection(out dspUserButtonSelection))
            {
                return dspUserButtonSelection.ToDspValue();
            }

            return null;
        }

        public static bool ToDspSelection(this UserKeyAssignment userKeyAssignment, out Prirora12UserButtonFunctionSelection userButtonSelection)
        {
            var result = false;
            switch (userKeyAssignment)
            {
                case UserKeyAssignment.Dim:
                    userButtonSelection = Prirora12UserButtonFunctionSelection.DIM;
                    break;
                case UserKeyAssignment.Cut:
                    userButtonSelection = Prirora12UserButtonFunctionSelection.CUT;
                    break;
                case UserKeyAssignment.Mono:
                    userButtonSelection = Prirora12UserButtonFunctionSelection.MONO;
                    break;
                // Several names change between the enums: PhaseLeft becomes PHASE_L, AltPlayback
                // becomes ALT, TalkToPlayers becomes TALK and TalkToPrirora12 becomes PRIRORA12.
                case UserKeyAssignment.PhaseLeft:
                    userButtonSelection = Prirora12UserButtonFunctionSelection.PHASE_L;
                    break;
                case UserKeyAssignment.AltPlayback:
                    userButtonSelection = Prirora12UserButtonFunctionSelection.ALT;
                    break;
                case UserKeyAssignment.TalkToPlayers:
                    userButtonSelection = Prirora12UserButtonFunctionSelection.TALK;
                    break;
                case UserKeyAssignment.TalkToPrirora12:
                    userButtonSelection = Prirora12UserButtonFunctionSelection.PRIRORA12;
                    break;
                // Any other assignment sets DIM only because out parameters must be assigned; the
                // false return makes ToPrirora12DspValue give null instead of DIM's value.
                default:
                    userButtonSelection = Prirora12UserButtonFunctionSelection.DIM;
                    result = true;
                    break;
            }

            return !result;
        }
    }
}
