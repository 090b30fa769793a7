using System.Globalization;

namespace PRIRORA.UtilsLib
{
    public static class MetricUnitsHelper
    {
        private static readonly string[] s_bytePrefixes = { "B", "kB", "MB", "GB", "TB", "PB" };

        /// <summary>
        /// A byte count in the largest metric unit that keeps it at 1 or more, e.g. 1536000 with
        /// "0.###" gives "1.536 MB".
        /// </summary>
        public static string ToPrefixedBytes(long bytes, string format)
        {
            double value = bytes;
            int prefix = 0;
            while (System.Math.Abs(value) >= 1000 && prefix < s_bytePrefixes.Length - 1)
            {
                value /= 1000;
                prefix++;
            }
            return value.ToString(format, CultureInfo.InvariantCulture) + " " + s_bytePrefixes[prefix];
        }
    }
}
