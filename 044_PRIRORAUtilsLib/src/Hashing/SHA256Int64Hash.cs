using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace PRIRORA.UtilsLib.Hashing
{
    /// <summary>
    /// Folds a SHA-256 digest into a 64-bit value.
    /// </summary>
    public class SHA256Int64Hash : IDisposable
    {
        public long GetInt64HashCode(string strText)
        {
            return GetIntHash(strText, this.m_serviceProvider);
        }

        public static long GetInt64HashCodeUtil(string strText)
        {
            // Creates and disposes a provider per call; the instance method reuses one provider.
            using (var provider = new SHA256CryptoServiceProvider())
            {
                return GetIntHash(strText, provider);
            }
        }

        private static long GetIntHash(string strText, SHA256 provider)
        {
            var hashCode = 0L;

            // Null and empty strings both hash to 0.
            if (!string.IsNullOrEmpty(strText))
            {
                // UTF-16 little-endian bytes are hashed, so results match only other encoders
                // using the same encoding.
                var byteContents = Encoding.Unicode.GetBytes(strText);
                var hashText = provider.ComputeHash(byteContents);

                var offsets = new[]
                {
                    0,
                    8,
                    16,
                    24,
                };

                // Collect the 64 bit ints nicely packed in SHA256, XOR them together
                // to get a single Int64 hash.
                hashCode = offsets.Select(i => BitConverter.ToInt64(hashText, i)).Aggregate((x, y) => x ^ y);
            }

            return hashCode;
        }

        private readonly SHA256 m_serviceProvider = new SHA256CryptoServiceProvider();

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (!canDisposeManagedResources)
            {
                return;
            }
            this.m_serviceProvider?.Dispose();
        }
    }

    /// <summary>
    /// Reproduces JUCE string hashing.
    /// </summary>
    public static class HashingJuce
    {
        /// <summary>
        /// Due to the difference in Hashing algorithms between JUCE and other methods of calculating
        /// hash values, this custom method replicates JUCE string hashing.
        /// </summary>
        /// <param name="str"></param>
        /// <returns>Int64 hash corresponding to string.</returns>
        public static long GetJuceHash(string str)
        {
            var hashCode = 0L;
            foreach (var c in str)
            {
                // A polynomial hash with multiplier 101 on UTF-16 code units. It wraps silently on
                // overflow when compiled unchecked.
                hashCode = 101 * hashCode + c;
            }
            return hashCode;
        }
    }
}
