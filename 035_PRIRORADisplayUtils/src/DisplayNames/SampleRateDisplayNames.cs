/*
 * Builds two lookup tables once, in the static constructor, from the description text of each
 * distinct SampleRate value. It then turns rates into names and names back into rates. A missing
 * entry gives an empty string or null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DisplayUtils.DisplayNames
{
    public static class SampleRateDisplayNames
    {
        private static readonly Dictionary<SampleRate, string> s_displayNames;
        private static readonly Dictionary<string, SampleRate> s_reverseLookUp;

        static SampleRateDisplayNames()
        {
            s_displayNames = new Dictionary<SampleRate, string>();
            // Distinct: a value with several names is listed once per name.
            foreach (var sampleRate in ((SampleRate[])Enum.GetValues(typeof(SampleRate))).Distinct())
            {
                s_displayNames.Add(sampleRate, sampleRate.ToDescription());
            }

            // Descriptions must all differ, because ToDictionary throws on a repeated key. Name
            // lookup is an exact, case-sensitive match.
            s_reverseLookUp = s_displayNames.ToDictionary(pair => pair.Value, pair => pair.Key);
        }

        public static string ToDisplayName(this SampleRate sampleRate)
        {
            if (!s_displayNames.TryGetValue(sampleRate, out var result))
            {
                return string.Empty;
            }

            return result;
        }

        public static SampleRate? ToSampleRate(this string displayName)
        {
            if (!s_reverseLookUp.TryGetValue(displayName, out var rate))
            {
                return null;
            }

            return rate;
        }
    }
}
