/*
 * Encrypts a string with AES under a key derived from a password, and returns Base64 text holding
 * a length-prefixed IV followed by the ciphertext. Decrypt reverses this by Base64-decoding,
 * reading the IV back from the front of the same stream, and then decrypting the bytes that
 * remain. Both directions derive the key through GenerateKey with the shared s_salt, so a value
 * decrypts only with the password it was encrypted with.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace PRIRORA.TalbeVik.Cryptography
{
    public static class AesCryptography
    {
        public static string Encrypt(string input, string password)
        {
            using (var aesAlg = Aes.Create())
            {
                // KeySize is in bits, so the default AES key size of 256 asks for 32 derived
                // bytes.
                aesAlg.Key = GenerateKey(password, aesAlg.KeySize/8);

                using (var memoryStream = new MemoryStream())
                {
                    // The IV is written before the CryptoStream wraps the stream, so it stays
                    // readable ahead of the ciphertext.
                    WriteIV(aesAlg.IV, memoryStream);
                    using (var encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV))
                    using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        // Disposing the writer also disposes the CryptoStream, which writes the
                        // final padded block; the array must be read after this block closes.
                        using (var streamWriter = new StreamWriter(cryptoStream))
                        {
                            streamWriter.Write(input);
                        }

                        // ToArray still works on the closed MemoryStream. For a 16-byte IV, the
                        // result is 4 length bytes, 16 IV bytes, then the whole ciphertext blocks.
                        return Convert.ToBase64String(memoryStream.ToArray());
                    }
                }
            }
        }

        public static string Decrypt(string input, string password)
        {
            var cipherText = Convert.FromBase64String(input);

            using (var aesAlg = Aes.Create())
            {
                aesAlg.Key = GenerateKey(password, aesAlg.KeySize/8);

                using (var memoryStream = new MemoryStream(cipherText))
                {
                    // Reading the IV advances the stream to the first ciphertext byte, which is
                    // where the decryptor must start.
                    aesAlg.IV = ReadIV(memoryStream);

                    using (var decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV))
                    using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                    using (var streamReader = new StreamReader(cryptoStream))
                    {
                        return streamReader.ReadToEnd();
                    }
                }
            }
        }

        #region Helpers

        private static byte[] GenerateKey(string password, int byteCount)
        {
            // A null password maps to a fixed fallback string, so null always derives the same key
            // on both sides.
            using (var derivedBytes = new Rfc2898DeriveBytes(password ?? "not provided", s_salt))
            {
                return derivedBytes.GetBytes(byteCount);
            }
        }

        private static void WriteIV(byte[] iv, MemoryStream memoryStream)
        {
            // BitConverter uses the machine's byte order, and ReadIV decodes it the same way.
            memoryStream.Write(BitConverter.GetBytes(iv.Length), 0, 4);
            memoryStream.Write(iv, 0, iv.Length);
        }

        private static byte[] ReadIV(MemoryStream memoryStream)
        {
            var ivLengthBytes = new byte[4];
            // A stream shorter than 4 bytes cannot hold the length prefix.
            if (memoryStream.Read(ivLengthBytes, 0, ivLengthBytes.Length) != ivLengthBytes.Length)
            {
                throw new CryptographicException("Could not recover IV length from stream");
            }

            var ivLength = BitConverter.ToInt32(ivLengthBytes, 0);
            // The buffer size comes from the stored prefix, and the read must fill it exactly.
            var iv = new byte[ivLength];
            if (memoryStream.Read(iv, 0, iv.Length) != iv.Length)
            {
                throw new CryptographicException("Could not recover IV from stream");
            }

            return iv;
        }

        // Placeholder salt of 32 bytes.
        private static readonly byte[] s_salt = new byte[32];

        #endregion
    }
}
