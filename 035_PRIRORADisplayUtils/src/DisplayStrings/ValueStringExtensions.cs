/*
 * Shortens a string to at most maxLength characters by trying harsher and harsher reductions in
 * turn, stopping at the first that fits.
 */
using System;

using PRIRORA.UtilsLib;

namespace PRIRORA.DisplayUtils.DisplayStrings
{
    public static class ValueStringExtensions
    {
        /// <summary>
        /// Strings already within the limit come back unchanged. Otherwise each step works on the
        /// previous result, in this order: Compact by case transitions, removing every character
        /// that is not a letter or digit, Compact by slash, Compact with vowels last, Compact by
        /// abbreviation, and finally plain truncation. The truncation step guarantees at most
        /// maxLength characters when the limit is not negative.
        /// </summary>
        public static string Abbreviate(this string input, int maxLength)
        {
            var abbreviatedString = input;

            if (abbreviatedString.Length > maxLength)
            {
                abbreviatedString = abbreviatedString.Compact(CompactMode.CaseTransitions, maxLength);
                if (abbreviatedString.Length > maxLength)
                {
                    abbreviatedString = new string(Array.FindAll(abbreviatedString.ToCharArray(), 
                                                                c => char.IsLetterOrDigit(c)));
                    if (abbreviatedString.Length > maxLength)
                    {
                        abbreviatedString = abbreviatedString.Compact(CompactMode.Slash, maxLength);
                        if (abbreviatedString.Length > maxLength)
                        {
                            abbreviatedString = abbreviatedString.Compact(CompactMode.VowelsLast, maxLength);
                            if (abbreviatedString.Length > maxLength)
                            {
                                abbreviatedString = abbreviatedString.Compact(CompactMode.Abbreviate, maxLength);
                                if (abbreviatedString.Length > maxLength)
                                {
                                    abbreviatedString = abbreviatedString.Substring(0, maxLength);
                                }
                            }
                        }
                    }
                }
            }

            return abbreviatedString;
        }
    }
}
