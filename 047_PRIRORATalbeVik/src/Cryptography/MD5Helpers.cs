using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace PRIRORA.TalbeVik.Cryptography
{
    /// <summary>
    /// Anything to do with MD5 hashing.
    /// </summary>
    public static class MD5Helpers
    {
        /// <summary>
        /// Computes a hash for the given <paramref name="input"/> data using <see cref="MD5"/>.
        /// </summary>
        /// <remarks>
        /// Type is <see cref="MD5"/> only because of the 'factory' pattern of creation in the framework.
        /// </remarks>
        /// <param name="input">The input.</param>
        /// <returns>A hash for the <paramref name="input"/>.</returns>
        public static byte[] ComputeHash(byte[] input)
        {
            // Each call creates and disposes its own MD5 instance, so no instance is shared
            // between calls.
            using (var md5 = MD5.Create())
            {
                return md5.ComputeHash(input);
            }
        }

        /// <summary>
        /// Computes the hash.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns>A good MD% hash for the input as a left padded 32 character hexadecimal string.</returns>
        public static string ComputeHash(string input)
        {
            // The text is encoded as UTF-8 without a byte-order mark, so equal strings always hash
            // to the same value.
            return ToHexadecimalString(ComputeHash(new UTF8Encoding(false).GetBytes(input)));
        }

        /// <summary>
        /// Converts an array of bytes to a hexadecimal string.
        /// </summary>
        /// <param name="input">The input.</param>
        public static string ToHexadecimalString(byte[] input)
        {
            var sb = new StringBuilder();
            // X2 gives two uppercase hex digits per byte and keeps the leading zero, e.g. 0x0A
            // gives "0A". A 16-byte MD5 hash therefore becomes 32 characters.
            Array.ForEach(input, b => sb.Append(b.ToString(@"X2", CultureInfo.InvariantCulture)));
            return sb.ToString();
        }
    }
}
