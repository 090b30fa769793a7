/*
 * Declares two integer enums with explicit values, so the numbers written by serializers stay
 * stable even if members are reordered. FftOverlayControllerType lists the overlay controller
 * kinds; IsControllerFxRackType treats all of them except None and Path as FX rack types.
 * AssignerRegularity uses NotSet for 0 and has one member per number from 1 to 32.
 */
namespace PRIRORA.NetworkTypes
{
    public enum FftOverlayControllerType
    {
        None = 0,
        FxRack = 1,
        VxrFxRack = 2,
        Gfx = 3,
        Nrg = 4,
        Ffx = 5,
        VxrFfx = 6,
        VgfxSends = 7,
        VgfxReturn = 8,
        VgfxMaster = 9,
        VgfxInput0 = 10,
        VgfxInput1 = 11,
        VgfxInput2 = 12,
        VgfxInput3 = 13,
        FqrackExpander = 14,
        FqrackGate = 15,
        FqrackHfexpander = 16,
        FqrackHfgate = 17,
        VgfxInput4 = 18,
        VgfxInput5 = 19,
        VgfxInput6 = 20,
        /// <summary>
        /// No member has the value 21; a cast from 21 gives an unnamed enum value, which
        /// IsControllerFxRackType still accepts.
        /// </summary>
        Hfx = 22,
        VxrHfx = 23,
        Fqrack2Expander = 24,
        Fqrack2Gate = 25,
        VgfxDialogue = 26,
        VgfxEffects = 27,
        VgfxTechnical = 28,
        Path = 29,
        FqrackLfCross = 30,
        FqrackHfCross = 31,
        FqrackTiltEq = 32,
        FqrackVari = 33,
        FqrackHp = 34,
        FqrackLp = 35,
        VariDamp = 36,
        VariFreq = 37,
        NrgSide = 38,
        FqrackLowerLimiter = 39,
        FqrackUpperLimiter = 40,
        FqrackOptoCompressor = 41

    }

    /// <summary>
    /// Each RegularN member's value equals N, so casting an int from 1 to 32 gives the matching
    /// member.
    /// </summary>
    public enum AssignerRegularity
    {
        NotSet = 0,
        Regular1 = 1,
        Regular2 = 2,
        Regular3 = 3,
        Regular4 = 4,
        Regular5 = 5,
        Regular6 = 6,
        Regular7 = 7,
        Regular8 = 8,
        Regular9 = 9,
        Regular10 = 10,
        Regular11 = 11,
        Regular12 = 12,
        Regular13 = 13,
        Regular14 = 14,
        Regular15 = 15,
        Regular16 = 16,
        Regular17 = 17,
        Regular18 = 18,
        Regular19 = 19,
        Regular20 = 20,
        Regular21 = 21,
        Regular22 = 22,
        Regular23 = 23,
        Regular24 = 24,
        Regular25 = 25,
        Regular26 = 26,
        Regular27 = 27,
        Regular28 = 28,
        Regular29 = 29,
        Regular30 = 30,
        Regular31 = 31,
        Regular32 = 32,
    }
}
