/*
 * Lists thirteen compaction modes; Vowel is zero and each later member is one more.
 */
namespace PRIRORA.UtilsLib
{
    public enum CompactMode
    {
        Vowel,
        Consonant,
        VowelUppercase,
        VowelLowercase,
        ConsonantUppercase,
        ConsonantLowercase,
        AllAlpha,
        Numeric,
        Space,
        CaseTransitions,
        Slash,
        VowelsLast,
        Abbreviate,
    }
}
