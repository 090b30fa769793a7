namespace PRIRORA.UtilsLib.Strings
{
    /// <summary>
    /// String helpers for display text.
    /// </summary>
    public static class StringUtils
    {
        /// <summary>
        /// Turns a string into one with non breaking spaces instead. This is useful for UIs which need
        /// their text to wrap at a specific point.
        /// </summary>
        public static string ReplaceSpacesWithNonBreakingSpaces(this string sourceString)
        {
            // U+00A0 renders as a space but stops line wrapping at that point.
            return sourceString.Replace(" ", "\u00A0");
        }
    }
}
