/*
 * Shortens strings to a maximum length by removing characters in stages, and adds small case
 * helpers. Compact(str, maxLength) tries the modes in s_compactOrder through Compact(str, mode,
 * maxLength), stops once the string fits, and truncates whatever is still too long. Most modes end
 * in Compact(str, unwantedChars, ...), which drops listed characters one kind at a time through
 * RemoveChar, from the left and only as many as needed. The case-transition, vowels-last and
 * abbreviation modes run their own loops. A null maxLength is never reached, so each mode removes
 * all it can.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.UtilsLib
{
    public static class StringHelperFunctions
    {
        public static readonly string UpperVowels = "aeiou".ToUpperInvariant();
        public static readonly string UpperConsonants = "bcdfghjklmnpqrstvwxyz".ToUpperInvariant();
        /// <summary>
        /// Static initializers run in textual order, so UpperVowels and UpperConsonants must stay
        /// declared above the fields built from them.
        /// </summary>
        public static readonly string AllVowels = "aeiou" + UpperVowels;
        public static readonly string AllConsonants = "bcdfghjklmnpqrstvwxyz" + UpperConsonants;
        public static readonly string AllAlpha = "aeioubcdfghjklmnpqrstvwxyz" + UpperVowels + UpperConsonants;
        public const string LowerVowels = "aeiou";
        public const string LowerConsonants = "bcdfghjklmnpqrstvwxyz";
        public const string Numbers = "0123456789";

        // the order here effects the behavior of the Compact methods
        private static readonly CompactMode[] s_compactOrder = { CompactMode.Space, CompactMode.VowelLowercase, CompactMode.ConsonantLowercase, CompactMode.VowelUppercase };

        public static string Truncate(this string str, int maxLength)
        {
            // Keeps the first maxLength characters: "Channel" with 4 gives "Chan".
            return str.Length > maxLength ? str.Remove(maxLength) : str;
        }

        public static string Compact(this string str, int maxLength)
        {
            if (str.Length <= maxLength)
            {
                return str;
            }
            // Trace for "pan left tilt" with maxLength 10: removing spaces gives "panlefttilt"
            // (11), then one lowercase vowel from index 1 on gives "pnlefttilt", which fits.
            var temp = str;
            foreach (var cm in s_compactOrder)
            {
                temp = Compact(temp, cm, maxLength);
                if (temp.Length <= maxLength)
                {
                    break;
                }
            }
            // A result that is still too long is cut to maxLength; at exactly maxLength, Truncate
            // changes nothing.
            if (temp.Length >= maxLength)
            {
                temp = Truncate(temp, maxLength);
            }
            return temp;
        }

        public static string Compact(this string str, string unwantedChars, int? maxLength, int searchStartPos = 1)
        {
            // Returns an unchanged copy when maxLength is below 2, there is nothing to remove, the
            // string already fits, or the search would start at or past the end.
            if ((maxLength != null && maxLength < 2) || unwantedChars.Length == 0 || ((str.Length <= maxLength) || searchStartPos >= str.Length))
            {
                return string.Copy(str);
            }
            IReadOnlyList<char> strArray = str.ToCharArray();
            // Characters are handled in the order listed in unwantedChars, so with "aeiou" the a's
            // go before any e, and the loop stops as soon as the result fits.
            foreach (var unwantedChar in unwantedChars.ToArray())
            {
                strArray = RemoveChar(strArray, unwantedChar, searchStartPos, maxLength);
                if (strArray.Count <= maxLength)
                {
                    break;
                }
            }
            return new string(strArray.ToArray());
        }

        private static IReadOnlyList<char> RemoveChar(IReadOnlyList<char> strArray, char charToRemove, int startPos, int? desiredLength = null)
        {
            var buffer = new List<char>(strArray.Count);
            var count = strArray.Count;
            // The removal budget is the count minus the target length: with 11 characters and
            // desiredLength 10, at most one match is dropped. Without a target, every match may
            // go.
            var remainingNumCharToRemove = desiredLength.HasValue ? (count - desiredLength) : count;
            // Characters before startPos are kept as they are, so startPos 1 preserves the first
            // character.
            for (var i = 0; i < count && i < startPos; ++i)
            {
                buffer.Add(strArray[i]);
            }
            for (var i = startPos; i < count; ++i)
            {
                var tChar = strArray[i];
                if (remainingNumCharToRemove <= 0 || tChar != charToRemove)
                {
                    buffer.Add(tChar);
                }
                else
                {
                    --remainingNumCharToRemove;
                }
            }
            return buffer;
        }

        /// <summary>
        /// Every mode except AllAlpha starts its search at index 1, so the first character is never
        /// removed; an unknown mode is logged and the string returned unchanged.
        /// </summary>
        public static string Compact(this string str, CompactMode mode, int? maxLength)
        {
            switch (mode)
            {
                case CompactMode.Vowel:
                    return str.Compact(AllVowels, maxLength, 1);
                case CompactMode.Consonant:
                    return str.Compact(AllConsonants, maxLength, 1);
                case CompactMode.VowelLowercase:
                    return str.Compact(LowerVowels, maxLength, 1);
                case CompactMode.VowelUppercase:
                    return str.Compact(UpperVowels, maxLength, 1);
                case CompactMode.ConsonantLowercase:
                    return str.Compact(LowerConsonants, maxLength, 1);
                case CompactMode.ConsonantUppercase:
                    return str.Compact(UpperConsonants, maxLength, 1);
                case CompactMode.AllAlpha:
                    return str.Compact(AllAlpha, maxLength, 0);
                case CompactMode.Numeric:
                    return str.Compact(Numbers, maxLength, 1);
                case CompactMode.Space:
                    return str.Compact(" ", maxLength, 1);
                case CompactMode.CaseTransitions:
                    return str.CompactToCaseTransitions(maxLength);
                case CompactMode.Slash:
                    return str.Compact("/", maxLength, 1);
                case CompactMode.VowelsLast:
                    return str.CompactVowelsLast(maxLength);
                case CompactMode.Abbreviate:
                    return str.CompactWords(maxLength);
                default:
                    Console.WriteLine("StringHelperFunctions: bad compact mode!");
                    return str;
            }
        }

        /// <summary>
        /// Word breaks become case transitions: a space before a letter is dropped and the letter
        /// made upper case, from the left, until the string fits. "pan left" gives "panLeft".
        /// </summary>
        private static string CompactToCaseTransitions(this string str, int? maxLength)
        {
            var chars = new List<char>(str);
            // Each removal shifts the next letter into position i, so i only advances when nothing
            // is removed. The bound Count - 1 keeps chars[i + 1] in range.
            for (var i = 1; i < chars.Count - 1 && !(chars.Count <= maxLength); )
            {
                if (chars[i] == ' ' && char.IsLetter(chars[i + 1]))
                {
                    chars.RemoveAt(i);
                    chars[i] = char.ToUpperInvariant(chars[i]);
                }
                else
                {
                    ++i;
                }
            }
            return new string(chars.ToArray());
        }

        /// <summary>
        /// Vowels are removed from the right-hand end first, never the first character, until the
        /// string fits. "Channel" with maxLength 6 gives "Channl".
        /// </summary>
        private static string CompactVowelsLast(this string str, int? maxLength)
        {
            var chars = new List<char>(str);
            // Walking down from the end keeps the indices below i valid after RemoveAt.
            for (var i = chars.Count - 1; i >= 1 && !(chars.Count <= maxLength); --i)
            {
                if (AllVowels.IndexOf(chars[i]) >= 0)
                {
                    chars.RemoveAt(i);
                }
            }
            return new string(chars.ToArray());
        }

        /// <summary>
        /// Words (split at spaces and lower-to-upper case transitions) are shortened from their
        /// ends, the longest first, keeping at least each word's first character, until the string
        /// fits. "ChnnlStrp" with maxLength 2 gives "CS".
        /// </summary>
        private static string CompactWords(this string str, int? maxLength)
        {
            var words = new List<List<char>>();
            for (var i = 0; i < str.Length; ++i)
            {
                var c = str[i];
                // A new word starts at the first character, at each space (which stays as that
                // word's first character), and at an upper-case letter after a non-upper one, so
                // "ABc" remains one word.
                if (words.Count == 0 || c == ' ' || (char.IsUpper(c) && i > 0 && !char.IsUpper(str[i - 1])))
                {
                    words.Add(new List<char>());
                }
                words[words.Count - 1].Add(c);
            }
            var length = str.Length;
            while (!(length <= maxLength))
            {
                // OrderByDescending is stable, so among words of equal length the earliest is
                // trimmed: "AbcDef" with maxLength 4 gives "AbDe".
                var longest = words.OrderByDescending(w => w.Count).First();
                // Stops once every word is down to one character, so the result can stay longer
                // than maxLength.
                if (longest.Count <= 1)
                {
                    break;
                }
                longest.RemoveAt(longest.Count - 1);
                --length;
            }
            return new string(words.SelectMany(w => w).ToArray());
        }

        public static string JustUpper(this string str)
        {
            // Keeps only the characters that char.IsUpper accepts: "ChannelStrip" gives "CS".
            return new string(str.Where(char.IsUpper).ToArray());
        }

        public static string FirstToUpper(this string str)
        {
            var carray = str.ToCharArray();
            if (carray.Length != 0)
            {
                // Upper-cases only the first character; an empty string comes back as a new empty
                // string.
                carray[0] = char.ToUpperInvariant(carray[0]);
            }
            return new string(carray);
        }
    }
}
