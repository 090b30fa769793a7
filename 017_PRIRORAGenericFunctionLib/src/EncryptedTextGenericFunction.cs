/*
 * Abstract generic function that stores its text value encrypted. The constructor encrypts the
 * initial text, SetValue encrypts each new text before passing it to the base, and
 * CurrentTextValue decrypts on read, all with the password and protection scope given at
 * construction. When encryption fails, a null text is stored instead, and a later read turns that
 * into a traced error and a null text result.
 */
using System;
using System.Diagnostics;
using System.Security.Cryptography;

using PRIRORA.Severity;
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik.Cryptography;

namespace PRIRORA.GenericFunctionLib
{
    public abstract class EncryptedTextGenericFunction : GenericFunction
    {
        private string Password { get; }
        private ProtectionScope ProtectionScope { get; }

        /// <summary>
        /// Password defaults to null and scope to CurrentUser; both are kept, so encryption and
        /// decryption use the same pair.
        /// </summary>
        protected EncryptedTextGenericFunction(TextValueEventArgs initValue, string password = null, ProtectionScope protectionScope = ProtectionScope.CurrentUser)
            : base(new TextValueEventArgs(Cryptography.CryptographyProvider.Encrypt(initValue.TxtValue, password, protectionScope)), excludeFromLinking: false)
        {
            Password = password;
            ProtectionScope = protectionScope;
        }

        public override void SetValue(ValueEventArgs desiredDisplayVal, bool dontIgnoreOnRecallThread = false, FunctionNewValueOrigin valueOrigin = FunctionNewValueOrigin.Unknown)
        {
            if (desiredDisplayVal is TextValueEventArgs tvea)
            {
                try
                {
                    // The base receives ciphertext, so CurrentValue holds the encrypted form, not
                    // the plaintext.
                    base.SetValue(new TextValueEventArgs(Cryptography.CryptographyProvider.Encrypt(tvea.TxtValue, Password, ProtectionScope)), dontIgnoreOnRecallThread, valueOrigin);
                }
                catch (CryptographicException ex)
                {
                    // On failure the previous ciphertext is replaced by null text, which
                    // CurrentTextValue recognises as a failed encryption.
                    base.SetValue(new TextValueEventArgs((string)null), dontIgnoreOnRecallThread, valueOrigin);
                    s_trace.TraceEvent(TraceEventType.Error, "Failed to set value with {0}. Resetting value.", ex);
                }
            }
            else
            {
                // Values that are not text are traced and dropped, leaving the current value
                // unchanged.
                s_trace.TraceEvent(TraceEventType.Error, 0, "Value to set must be a TextValueEventArgs");
            }
        }

        public new TextValueEventArgs CurrentTextValue
        {
            get
            {
                try
                {
                    if (CurrentValue is TextValueEventArgs tvea)
                    {
                        // Null ciphertext is the marker left by a failed SetValue.
                        if (tvea.TxtValue == null)
                        {
                            throw new InvalidOperationException("A previous encryption operation failed.");
                        }
                        else
                        {
                            return new TextValueEventArgs(Cryptography.CryptographyProvider.Decrypt(tvea.TxtValue, Password, ProtectionScope));
                        }
                    }
                    else
                    {
                        throw new InvalidOperationException("CurrentValue is not a TextValueEventArgs");
                    }
                }
                catch (Exception e)
                {
                    s_trace.TraceEvent(TraceEventType.Error, "Failed to get CurrentTextValue with {0}", e);
                    return new TextValueEventArgs((string)null);
                }
            }
        }

        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("EncryptedTextGenericFunction", SourceLevels.Information);
    }
}
