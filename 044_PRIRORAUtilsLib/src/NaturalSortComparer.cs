/*
 * Compares strings so that runs of digits are ordered by their numeric value, which puts file2
 * before file10. Each string is split into alternating text and digit parts, and the split is
 * cached per distinct string. Parts are then compared pair by pair until one pair differs.
 * Direction and case sensitivity are fixed at construction, and four shared preset instances cover
 * the combinations.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Stack overflow natural sorting comparer
    /// </summary>
    public class NaturalSortComparer : IComparer<string>
    {
        public static readonly NaturalSortComparer Ascending =
            new NaturalSortComparer(true, false);
        public static readonly NaturalSortComparer Descending =
            new NaturalSortComparer(false, false);
        public static readonly NaturalSortComparer AscendingCaseSensitive =
            new NaturalSortComparer(true, true);
        public static readonly NaturalSortComparer DescendingCaseSensitive =
            new NaturalSortComparer(false, true);

        private readonly bool m_isAscending;
        private readonly bool m_caseSensitive;
        /// <summary>
        /// Maps each string already compared to its parts. Entries are never removed, so the cache
        /// grows with every distinct string, and every access happens inside lock (m_cache).
        /// </summary>
        private readonly Dictionary<string, string[]> m_cache = new Dictionary<string, string[]>();

        public NaturalSortComparer(bool inAscendingOrder = true, bool caseSensitive = false)
        {
            m_isAscending = inAscendingOrder;
            m_caseSensitive = caseSensitive;
        }

        private string[] Split(string str)
        {
            string[] split;
            lock (m_cache)
            {
                if (!m_cache.TryGetValue(str, out split))
                {
                    // The capturing group keeps the digit runs in the result, so "file10b" splits
                    // into "file", "10", "b". A string that starts with a digit gives an empty
                    // first part.
                    split = Regex.Split(str, @"([0-9]+)");
                    m_cache.Add(str, split);
                }
            }
            return split;
        }

        // http://stackoverflow.com/a/248613
        int IComparer<string>.Compare(string x, string y)
        {
            // Identical strings, including two nulls, return 0 without being split.
            if (x == y)
            {
                return 0;
            }

            string[] x1 = Split(x);
            string[] y1 = Split(y);

            // Parts at the same index are compared, and identical parts are skipped without
            // parsing. Ascending example: "file2" and "file10" split into [file, 2, ""] and [file,
            // 10, ""]; the first parts match, then 2 against 10 gives -1.
            for (int i = 0; i < x1.Length && i < y1.Length; i++)
            {
                if (x1[i] != y1[i])
                {
                    int intResult = PartCompare(x1[i], y1[i], m_caseSensitive);
                    if (intResult != 0)
                    {
                        return m_isAscending ? intResult : -intResult;
                    }
                }
            }

            // When every shared part ties, the part counts decide, and descending order negates
            // this result just as it does the part results.
            int result = (y1.Length > x1.Length) ? 1 :
                         (x1.Length > y1.Length) ? -1 : 0;
            return m_isAscending ? result : -result;
        }

        private static int PartCompare(string left, string right, bool caseSensitive)
        {
            // Any pair that is not numeric on both sides is compared ordinally, ignoring case
            // unless case sensitivity was requested.
            StringComparison stringComparison =
                caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;

            // A numeric comparison happens only when both parts parse as Int32. Longer digit runs
            // fall back to text comparison. "007" and "7" parse as equal, so they return 0 and the
            // comparison moves on to the next part.
            int x;
            if (!Int32.TryParse(left, out x))
            {
                return String.Compare(left, right, stringComparison);
            }

            int y;
            if (!Int32.TryParse(right, out y))
            {
                return String.Compare(left, right, stringComparison);
            }

            return x.CompareTo(y);
        }
    }
}
