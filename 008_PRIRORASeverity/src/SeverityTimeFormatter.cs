/*
 * Formats a timestamp as year-month-day and 24-hour time with milliseconds, culture-invariant.
 */
using System;
using System.Globalization;

namespace PRIRORA.Severity
{
    public static class SeverityTimeFormatter
    {
        public static string FormatTime( DateTime time )
        {
            return time.ToString( @"yyyy-MM-dd HH\:mm\:ss.fff", CultureInfo.InvariantCulture );
        }
    }
}
