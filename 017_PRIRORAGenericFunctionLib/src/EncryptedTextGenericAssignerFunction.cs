/*
 * Assigner function for text that is kept encrypted. Text arriving as assigner input is decrypted
 * with local-machine scope, using a password built from this function's id parts (Name,
 * Regularity, Regular, Index). That same password is put into the prepare data. Display output is
 * replaced by a fixed placeholder instead of the text.
 */
using System;
using System.Diagnostics;
using System.Globalization;

using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.TalbeVik.Cryptography;

namespace PRIRORA.GenericFunctionLib
{
    public class EncryptedTextGenericAssignerFunction : GenericAssignerFunction
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("EncryptedTextGenericAssignerFunction");
        /// <summary>
        /// One shared placeholder that ConvertToOutput returns for every value, so displays get
        /// this instead of the stored text.
        /// </summary>
        private static readonly TextValueEventArgs s_encryptedStringTvea = new TextValueEventArgs("<encrypted>");

        public EncryptedTextGenericAssignerFunction(FunctionId functionId, string[] legends, EncryptedTextGenericFunction genFunc)
            : base(functionId, DisplayAs.EncryptedTextInput, legends, genFunc)
        {
        }

        public EncryptedTextGenericAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends, EncryptedTextGenericFunction genFunc)
            : this(new FunctionId(name, regularity, regular, index), legends, genFunc)
        {
        }

        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            ignoreAction = false;
            // Input that is not a TextValueEventArgs is traced and rejected with an exception;
            // ignoreAction has already been set to false by then.
            if (!(linkedRawInputVal is TextValueEventArgs tvea))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    "linkedRawInputVal is not a TextValueEventArgs, it is {0}",
                    linkedRawInputVal.GetType());
                throw new ArgumentOutOfRangeException(nameof(linkedRawInputVal), "not a TextValueEventArgs");
            }
            else
            {
                // The incoming text is treated as ciphertext, and its decrypted plaintext becomes
                // the new value.
                return new TextValueEventArgs(Cryptography.CryptographyProvider.Decrypt(tvea.TxtValue, GetPassword(), ProtectionScope.LocalMachine));
            }
        }

        public override ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal)
        {
            return s_encryptedStringTvea;
        }

        protected override void CollatePrepareData()
        {
            EncryptedTextPrepareEventArgs etpea;
            if (PrepareData == null)
            {
                // Built on the first collation; later calls reuse the existing object and only
                // refresh its password before the base runs.
                PrepareData = etpea = new EncryptedTextPrepareEventArgs();
            }
            else
            {
                etpea = PrepareData as EncryptedTextPrepareEventArgs;
            }

            etpea.Password = GetPassword();
            base.CollatePrepareData();
        }

        private string GetPassword()
        {
            // The unsigned 64-bit hash of the id parts, written as a decimal string with invariant
            // culture, so the same id gives the same password under any locale.
            return FunctionId.GetHashCodeU64(Name, Regularity, Regular, Index).ToString(CultureInfo.InvariantCulture);
        }
    }
}
