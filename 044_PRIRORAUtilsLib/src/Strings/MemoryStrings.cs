using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace PRIRORA.UtilsLib.Strings
{
    /// <summary>
    /// Formats byte counts with binary 1024-based units.
    /// </summary>
    public static class MemoryStrings
    {
        /// <summary>
        /// Take a int64 and make it human readable.
        /// </summary>
        /// <param name="bytes">The LongInt.</param>
        /// <returns>An insightful string like 1024MB.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", 
            MessageId = "System.Int64.ToString", Justification = "Well validated")]
        public static string GetSizeReadable(long bytes)
        {
            // Negative values are scaled by their magnitude and the sign is prepended.
            var minus = (bytes < 0) ? "-" : "";
            var absolute = unchecked((ulong)(bytes < 0 ? -bytes : bytes));
            double readable;
            string suffix;
            if (absolute >= 0x1000000000000000)
            {
                suffix = "EB";
                // Each branch shifts by 10 bits less than the unit, and the final divide by 1024
                // leaves three decimal places of precision. For example, 1572864 bytes >> 10 is
                // 1536, and 1536 / 1024 gives "1.5MB".
                readable = absolute >> 50;
            }
            else if (absolute >= 0x4000000000000)
            {
                suffix = "PB";
                readable = absolute >> 40;
            }
            else if (absolute >= 0x10000000000)
            {
                suffix = "TB";
                readable = absolute >> 30;
            }
            else if (absolute >= 0x40000000)
            {
                suffix = "GB";
                readable = absolute >> 20;
            }
            else if (absolute >= 0x100000)
            {
                suffix = "MB";
                readable = absolute >> 10;
            }
            else if (absolute >= 0x400)
            {
                suffix = "KB";
                readable = absolute;
            }
            else
            {
                // The minus sign is put in the format string, since the magnitude carries no sign.
                return absolute.ToString(minus + "0 B", CultureInfo.InvariantCulture);
            }

            // Divide by 1024 to get fractional

            readable /= 1024;

            // Return formatted number with suffix
            return minus + readable.ToString("0.###", CultureInfo.InvariantCulture) + suffix;
        }
    }
}
