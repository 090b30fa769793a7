/*
 * Stores the text the user typed for each argument, keyed by name with case ignored, and converts
 * it on request into a boolean, a number or an enum value. Set fills the table. Each Get method
 * first sets its out value to a default, then looks up the name and parses the text, and its
 * return value says whether that worked. The integer getters share TryParseInteger, which parses
 * into a long and checks the target type's range before casting, so the cast cannot wrap.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace PRIRORA.CmdInterp
{
    /// <summary>
    /// The values the user typed for a command's declared arguments, by argument name. Each Get
    /// method answers false, and leaves a default value, when the argument was not typed or its
    /// text is not of the asked type.
    /// </summary>
    public class UserArgumentValues
    {
        /// <summary>
        /// With an ordinal, case-insensitive comparer, "Count" and "count" name the same argument.
        /// </summary>
        private readonly Dictionary<string, string> m_values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        internal void Set(string name, string value)
        {
            // A second Set for the same name replaces the earlier text instead of throwing.
            m_values[name] = value;
        }

        public bool ArgumentIsPresent(string name) => m_values.ContainsKey(name);

        public bool GetValueForArgument(string name, out string value) => m_values.TryGetValue(name, out value);


        public bool GetBoolValueForArgument(string name, out bool value)
        {
            value = false;
            if (!m_values.TryGetValue(name, out var text))
                return false;
            // Text is trimmed and lowercased, so " YES " reads as true; any word outside both
            // lists fails and leaves value false.
            switch (text.Trim().ToLowerInvariant())
            {
                case "t": case "true": case "y": case "yes": case "on": case "1":
                    value = true;
                    return true;
                case "f": case "false": case "n": case "no": case "off": case "0":
                    return true;
                default:
                    return false;
            }
        }

        public bool GetDoubleValueForArgument(string name, out double value)
        {
            value = 0;
            // With the invariant culture, "1.5" parses but "1,5" does not.
            return m_values.TryGetValue(name, out var text) && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        public bool GetInt32ValueForArgument(string name, out int value)
        {
            value = 0;
            // For example "0x7FFFFFFF" passes, while "2147483648" parses as a long but fails the
            // range check.
            return TryParseInteger(name, int.MinValue, int.MaxValue, out long parsed) && Assign((int)parsed, out value);
        }


        public bool GetUInt32ValueForArgument(string name, out uint value)
        {
            value = 0;
            // Negative text such as "-1" fails because the minimum is 0.
            return TryParseInteger(name, uint.MinValue, uint.MaxValue, out long parsed) && Assign((uint)parsed, out value);
        }

        public bool GetUshortValueForArgument(string name, out ushort value)
        {
            value = 0;
            return TryParseInteger(name, ushort.MinValue, ushort.MaxValue, out long parsed) && Assign((ushort)parsed, out value);
        }

        /// <summary>
        /// Takes a member name, ignoring case, or the member's number when the enum defines it.
        /// </summary>
        public bool GetEnumValueForArgument<T>(string name, out T value) where T : struct, Enum
        {
            value = default;
            if (!m_values.TryGetValue(name, out var text) || !Enum.TryParse(text.Trim(), true, out T parsed))
                return false;
            // For an enum without Flags, a number with no member, such as "99", is rejected; a
            // Flags enum accepts any number.
            if (!Enum.IsDefined(typeof(T), parsed) && !typeof(T).IsDefined(typeof(FlagsAttribute), false))
                return false;
            value = parsed;
            return true;
        }


        /// <summary>
        /// Decimal, or hexadecimal after "0x", within the given range.
        /// </summary>
        private bool TryParseInteger(string name, long min, long max, out long value)
        {
            value = 0;
            if (!m_values.TryGetValue(name, out var text))
                return false;
            text = text.Trim();
            // The "0x" prefix is cut off before the hexadecimal parse, which allows no sign.
            bool parsed = text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? long.TryParse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value)
                : long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
            return parsed && value >= min && value <= max;
        }

        /// <summary>
        /// Always true; it only lets the cast value be stored within the &amp;&amp; chain of a
        /// getter.
        /// </summary>
        private static bool Assign<T>(T parsed, out T value)
        {
            value = parsed;
            return true;
        }
    }
}
