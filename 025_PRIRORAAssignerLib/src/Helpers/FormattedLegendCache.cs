/*
 * Formats a fixed set of legend templates with the caller's arguments and keeps each resulting
 * array per argument pair. The key uses only the first two arguments, compared with object Equals,
 * so calls that differ only in later arguments get the array built by the first such call. A hit
 * returns the same array instance, so all callers share it.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace PRIRORA.AssignerLib.Helpers;

/// <summary>
/// A class which builds strings of formatted legends.
/// </summary>
public class FormattedLegendCache
{
    private readonly Dictionary<Parameters, string[]> m_cachedLegends = new();
    private readonly string[] m_templateFormatStrings;

    public FormattedLegendCache(params string[] templateFormatStrings)
    {
        m_templateFormatStrings = templateFormatStrings;
    }

    public string[] GetLegends(params object[] formatParameters)
    {
        // Indexing element zero throws when no arguments are passed; a single argument is paired
        // with null.
        var inputParams = new Parameters(formatParameters[0], formatParameters.Length > 1 ? formatParameters[1] : null);
        if (!m_cachedLegends.TryGetValue(inputParams, out var cachedLegends))
        {
            cachedLegends = m_templateFormatStrings.Select(curTemplateString => string.Format(CultureInfo.CurrentCulture, curTemplateString, formatParameters)).ToArray();
            m_cachedLegends.Add(inputParams, cachedLegends);
        }

        return cachedLegends;
    }

    private class Parameters
    {
        private readonly object m_param1;
        private readonly object m_param2;

        public Parameters(object param1, object? param2)
        {
            m_param1 = param1;
            m_param2 = param2!;
        }

        public override bool Equals(object? obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            if (obj is not Parameters other) return false;
            return Equals(other);
        }

        private bool Equals(Parameters other)
        {
            return Equals(m_param1, other.m_param1) && Equals(m_param2, other.m_param2);
        }

        public override int GetHashCode()
        {
            // Multiplying the first hash by 397 before the XOR keeps swapped pairs apart: ints (1,
            // 2) give 399 while (2, 1) give 794.
            return ((m_param1 != null ? m_param1.GetHashCode() : 0) * 397) ^ (m_param2 != null ? m_param2.GetHashCode() : 0);
        }
    }
}
