using PRIRORA.UtilsLib;

namespace PRIRORA.TalbeVik.Cryptography
{
    /// <summary>
    /// All Cryptography functionality is expressed via this class. To interact with
    /// Cryptography, GetCryptographyProvider and use the instance interface.
    /// </summary>
    public static class Cryptography
    {
        /// <summary>
        /// The getter asserts that a provider has been set, so SetCryptographyProvider must be
        /// called before any use.
        /// </summary>
        public static IProvidesCryptography CryptographyProvider
        {
            get
            {
                PriroraAssert.Assert(s_cryptographyProvider != null, "You must set a cryptography provider if you want to use cryptography.");
                return s_cryptographyProvider;
            }
            private set { s_cryptographyProvider = value; }
        }

        public static void SetCryptographyProvider(IProvidesCryptography cryptographyProvider)
        {
            // A provider may be set only once; a second call trips this assert.
            PriroraAssert.Assert(s_cryptographyProvider == null, "A cryptography provider is already set.");
            s_cryptographyProvider = cryptographyProvider;
        }

        private static IProvidesCryptography s_cryptographyProvider;
    }
}
