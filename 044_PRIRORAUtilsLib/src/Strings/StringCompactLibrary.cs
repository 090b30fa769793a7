using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace PRIRORA.UtilsLib.Strings
{
    /// <summary>
    /// Casing applied to the abbreviation before it replaces the match.
    /// </summary>
    public enum AbbreviationInvariantCaseEquivalent
    {
        LowerInvariant,
        None,
        PascalInvariant,
        UpperInvariant,
    }

    public static class StringCompactLibrary
    {
        /// <summary>
        /// Tries to replace a dictionary key with its abbreviation.
        /// </summary>
        /// <param name="displayString">The string to abbreviate.</param>
        /// <param name="abbreviation">The abbreviation.</param>
        /// <param name="invariantCaseEquivalent">Enum containing comparison case equivalent</param>
        /// <returns>True if a replacement has taken place.</returns>
        public static bool AbbreviateWords(string displayString,
            out string abbreviation, AbbreviationInvariantCaseEquivalent invariantCaseEquivalent = AbbreviationInvariantCaseEquivalent.UpperInvariant)
        {
            abbreviation = string.Empty;

            // Only the first matching entry is applied. Dictionary enumeration order is not
            // guaranteed, so the "auxiliaries" entry is not guaranteed to be tried before
            // "auxiliary".
            foreach (var kvp in s_dictionary)
            {
                // Keys are used as regex patterns, so a key with regex metacharacters would change
                // what matches.
                if (!Regex.IsMatch(displayString, kvp.Key, RegexOptions.IgnoreCase)) continue;
                var replacementCaseString = string.Empty;
                switch (invariantCaseEquivalent)
                {
                    case AbbreviationInvariantCaseEquivalent.UpperInvariant:
                        replacementCaseString = kvp.Value.ToUpperInvariant();
                        break;
                    case AbbreviationInvariantCaseEquivalent.LowerInvariant:
                        replacementCaseString = kvp.Value.ToLowerInvariant();
                        break;
                    case AbbreviationInvariantCaseEquivalent.PascalInvariant:
                        replacementCaseString = kvp.Value.FirstToUpper();
                        break;
                    case AbbreviationInvariantCaseEquivalent.None:
                        replacementCaseString = kvp.Value;
                        break;
                    default:
                        return false;
                }
                // Every match of the key is replaced, without regard to word boundaries; for
                // example "Output Channel" with "output" first becomes "OUT Channel".
                abbreviation =
                    Regex.Replace(displayString, kvp.Key, replacementCaseString, RegexOptions.IgnoreCase);
                return true;
            }
            return false;
        }

        private static readonly Dictionary<string, string> s_dictionary = new Dictionary<string, string>()
        {
            {"auxiliaries", "auxes"},
            {"auxiliary", "aux"},
            {"blacklight", "bl"},
            {"channel", "chan"},
            {"compressor", "comp"},
            {"divergence", "div"},
            {"expander", "exp"},
            {"filter", "filt"},
            {"frequency", "freq"},
            {"high pass", "hp"},
            {"low pass", "lp"},
            {"master", "mast"},
            {"mute group", "mg"},
            {"output", "out"},
            {"polarity", "pol"},
            {"record", "rec"},
            {"release", "rel"},
            {"return", "ret"},
            {"sample", "samp"},
            {"stereo", "st"},
            {"talkback", "tb"},
            {"width", "wid"},
        };

        /// <summary>
        /// Matches a vowel only when a letter precedes it, so a leading vowel is kept: "Aux"
        /// becomes "Ax".
        /// </summary>
        private const string VowelsAfterAnotherLetter = @"(?<=[A-Za-z])[AEIOUaeiou]";
        private const char TerminatingChar = '…';

        // This function uses various regex patterns to remove vowels from a string.
        // The return value depends on the regex match at the time it is called.
        // If the source string contains any vowels preceded by a letter, those
        // vowels are removed. Otherwise, the last letter is removed, effectively
        // truncating the string.
        public static string RemoveVowels(string displayString, bool useTrimming = true)
        {
            // With no removable vowels, one character is dropped and an ellipsis is appended. If
            // the string already ends in an ellipsis, that ellipsis is dropped too and replaced,
            // so repeated calls keep shortening. An empty string makes Last() throw.
            return Regex.IsMatch(displayString, VowelsAfterAnotherLetter)
                ? Regex.Replace(displayString, VowelsAfterAnotherLetter, "")
                : useTrimming
                    ? displayString.Truncate(displayString.Length - (displayString.Last() != TerminatingChar ? 1 : 2)) + TerminatingChar
                    : displayString.Truncate(displayString.Length - 1);
        }
    }
}
