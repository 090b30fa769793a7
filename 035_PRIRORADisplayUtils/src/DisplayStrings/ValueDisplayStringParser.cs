/*
 * Turns typed text into the value event args that fit the prepare args a control supplied. Real
 * and integer controls are parsed into numbers and clamped to their travel range. Text, name
 * entry, encrypted text, switch and enum controls are handled by display type or by args type, in
 * a fixed order. The result is true only for a clean, in-range parse, but newValueEventArgs can
 * still hold a clamped value when false is returned.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik.Cryptography;

namespace PRIRORA.DisplayUtils.DisplayStrings
{
    public static partial class ValueDisplayStringParser
    {
        public static bool ParseString(string valueString, PrepareEventArgs prepareEventArgs,
            out ValueEventArgs newValueEventArgs)
        {
            newValueEventArgs = null;
            var parseSuccess = false;

            if (prepareEventArgs is RealPrepareEventArgs)
            {
                // Real controls shown as DisplayUnits are not parsed from text; they return false
                // with null args.
                if (prepareEventArgs.DisplayAs == DisplayAs.DisplayUnits)
                {
                    parseSuccess = false;
                }
                else
                {
                    // Real args are passed on whenever the helper built them, including clamped
                    // values it reports as failures.
                    parseSuccess = valueString.RealParseString(
                        prepareEventArgs as RealPrepareEventArgs, out var realValueEventArgs);
                    if (realValueEventArgs != null)
                    {
                        newValueEventArgs = realValueEventArgs;
                    }
                }
            }
            else if (prepareEventArgs is IntPrepareEventArgs)
            {
                // Only ASCII letters are removed, so "12 dB" becomes "12 ", which int.Parse
                // accepts with its whitespace. Other symbols make it throw FormatException, which
                // leaves null args and a false return.
                var cleanString =
                    Regex.Replace(valueString, "[a-zA-Z]", string.Empty);
                var args = prepareEventArgs as IntPrepareEventArgs;
                try
                {
                    var parsedInt = int.Parse(cleanString, CultureInfo.CurrentCulture);
                    // Clamping mirrors the real path; e.g. with TravelMax 100, "150" gives args of
                    // 100 and a false return.
                    if (parsedInt < args.TravelMin)
                    {
                        parsedInt = args.TravelMin;
                    }
                    else if (parsedInt > args.TravelMax)
                    {
                        parsedInt = args.TravelMax;
                    }
                    else
                    {
                        parseSuccess = true;
                    }

                    newValueEventArgs = new IntValueEventArgs(parsedInt);
                }
                catch (FormatException)
                {
                }
                catch (OverflowException)
                {
                    // On overflow the value goes to TravelMin when the text starts with the
                    // culture's negative sign, and to TravelMax otherwise. parseSuccess stays
                    // false.
                    var isNegative = cleanString.TrimStart()
                        .StartsWith(CultureInfo.CurrentCulture.NumberFormat.NegativeSign, StringComparison.Ordinal);
                    newValueEventArgs = new IntValueEventArgs(isNegative ? args.TravelMin : args.TravelMax);
                }
            }
            else if (prepareEventArgs.DisplayAs == DisplayAs.Text)
            {
                newValueEventArgs = new LongNameSetValueEventArgs(valueString, NameEditStatus.EditComplete);
                parseSuccess = true;
            }
            else if (prepareEventArgs.DisplayAs == DisplayAs.NameEntry)
            {
                newValueEventArgs = new TextValueEventArgs(valueString);
                parseSuccess = true;
            }
            else if (prepareEventArgs.DisplayAs == DisplayAs.EncryptedTextInput)
            {
                // Encryption needs both encrypted prepare args and a configured provider. Without
                // either, or if Encrypt throws CryptographicException, the result is false with
                // null args. The output is scoped to the current user.
                if (prepareEventArgs is EncryptedTextPrepareEventArgs encryptedPrepareEventArgs &&
                    Cryptography.CryptographyProvider != null)
                {
                    try
                    {
                        newValueEventArgs = new TextValueEventArgs(Cryptography.CryptographyProvider.Encrypt(
                            valueString, encryptedPrepareEventArgs.Password, ProtectionScope.CurrentUser));
                        parseSuccess = true;
                    }
                    catch (System.Security.Cryptography.CryptographicException)
                    {
                    }
                }
            }
            else if (prepareEventArgs.DisplayAs == DisplayAs.Switch)
            {
                parseSuccess = ValueDisplayStringParser.GetSwitchValueEventArgsFromInputString(valueString, out newValueEventArgs) == true;
            }
            else if (prepareEventArgs is EnumPrepareEventArgs)
            {
                // Enum args are checked last, so an enum control whose display type is Text or
                // Switch is handled by those branches instead.
                parseSuccess = ValueDisplayStringParser.GetEnumValueEventArgsFromInputString(valueString, prepareEventArgs as EnumPrepareEventArgs, out newValueEventArgs) == true;
            }

            return parseSuccess;
        }

        /// <summary>
        /// Matches the text, ignoring case, against each entry's display name or member name, and
        /// accepts it only when the entry is one of the prepare data's valid entries.
        /// </summary>
        private static bool GetEnumValueEventArgsFromInputString(string inputString, EnumPrepareEventArgs prepareEventArgs, out ValueEventArgs args)
        {
            if (string.IsNullOrEmpty(inputString) == false && prepareEventArgs != null)
            {
                foreach (var enumValue in Enum.GetValues(prepareEventArgs.EnumType))
                {
                    // Each candidate is built through the args type's constructor that takes the
                    // enum value. Its EnumValueName must appear exactly, case-sensitively, in
                    // ValidEnumEntryNames. The first match in Enum.GetValues order wins.
                    var candidate = (EnumValueEventArgs)Activator.CreateInstance(prepareEventArgs.EnumValueEventArgsType, enumValue);
                    if ((string.Equals(candidate.EnumValueName, inputString, StringComparison.OrdinalIgnoreCase)
                         || string.Equals(enumValue.ToString(), inputString, StringComparison.OrdinalIgnoreCase))
                        && Array.IndexOf(prepareEventArgs.ValidEnumEntryNames, candidate.EnumValueName) >= 0)
                    {
                        args = candidate;
                        return true;
                    }
                }
            }

            args = null;
            return false;
        }

        private static bool GetSwitchValueEventArgsFromInputString(string inputString, out ValueEventArgs args)
        {
            // Enum.TryParse here ignores case and also accepts numeric text.
            if (string.IsNullOrEmpty(inputString) == false && Enum.TryParse(inputString, true, out SwitchEventType switchEventType))
            {
                args = switchEventType
                                .ToSwitchValueEventArgs();
                return true;
            }

            args = null;
            return false;
        }
    }
}
