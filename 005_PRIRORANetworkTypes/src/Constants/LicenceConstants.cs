namespace PRIRORA.NetworkTypes.Constants
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text.RegularExpressions;
    using UtilsLib;

    /// <summary>
    /// Provides static data that is used in the creation and validation of Licence Keys
    /// </summary>
    public static class LicenceConstants
    {
        /// <summary>
        /// Gets the latest licence version number
        /// </summary>
        public const byte VersionNumber = 2;

        /// <summary>
        /// Gets the old v1 licence version number
        /// </summary>
        public const byte V1VersionNumber = 1;

        /// <summary>
        /// Gets the file name appended to the Controller Config path, to which Licence information will be written
        /// </summary>
        public const string ExportFileName = "PRIRORA_LicenceInfo.txt";

        /// <summary>
        /// Gets the file name appended to the Controller Config path, to which the Console ID  will be written
        /// </summary>
        public const string ExportConsoleIdFileName = "PRIRORA_ConsoleId.txt";

        /// <summary>
        /// Gets general error string for unknown hardware Ids
        /// </summary>
        public const string HardwareErrorString = "N/A";

        /// <summary>
        /// Gets the string displayed to the user if a Hardware Id is not found
        /// </summary>
        public const string NoHardwareId = "Hardware Id Not Found";

        /// <summary>
        /// Gets the string displayed to the user if a Console ID is not found
        /// </summary>
        public const string NoConsoleId = "Not Found";

        /// <summary>
        /// Gets the string displayed to the user if a specific Hardware Number is not found.
        /// </summary>
        public const string NoHardwareNumber = "000000000000";

        /// <summary>
        /// Gets the salt value.
        /// </summary>
        public const int SaltValue = 1396788308;

        /// <summary>
        /// Gets the index of the version number in the list of licence bytes
        /// </summary>
        public const int VersionNumberIndex = 0;

        /// <summary>
        /// Gets the index of the first UID bytes in the list of licence bytes
        /// </summary>
        public const int HardwareUid1Index = 1;

        /// <summary>
        /// Gets the index of the second UID bytes in the list of licence bytes
        /// </summary>
        public const int HardwareUid2Index = 5;

        /// <summary>
        /// Gets the index of the feature bytes in the list of licence bytes
        /// </summary>
        public const int LicensedFeatureIndex = 9;

        /// <summary>
        /// Gets the index of the start date bytes that contain (Year | Month) in the list of licence bytes
        /// </summary>
        public const int StartDatePart1Index = 11;

        /// <summary>
        /// Gets the index of the start date bytes that contain (Day) in the list of licence bytes
        /// </summary>
        public const int StartDatePart2Index = 12;

        /// <summary>
        /// Gets the index of the expiry date bytes that contain (Year | Month) in the list of licence bytes
        /// </summary>
        public const int ExpiryDatePart1Index = 13;

        /// <summary>
        /// Gets the index of the expiry date bytes that contain (Day) in the list of licence bytes
        /// </summary>
        public const int ExpiryDatePart2Index = 14;

        /// <summary>
        /// Gets the number of Hardware ID bytes
        /// </summary>
        public const int NumberOfBytesForHardware = 4;        

        /// <summary>
        /// Gets the number of Feature bytes that use the original Licence V1 code
        /// </summary>
        /// <remarks>New Licence codes use fewer bytes for the features - 2</remarks>
        public const int NumberOfBytesForFeatureV1 = 4;        

        /// <summary>
        /// Gets the number of Feature bytes
        /// </summary>
        public const int NumberOfBytesForFeatureV2 = 2;       

        /// <summary>
        /// Gets the maximum length of the Console Id
        /// </summary>
        public const int MaxConsoleIdLength = 64;

        /// <summary>
        /// Gets the maximum length of the ssd hardware id.
        /// </summary>
        public const int MaxSsdIdLength = 50;

        /// <summary>
        /// Gets the length of the version number string.
        /// </summary>
        public const int VersionNumberLength = 2;

        /// <summary>
        /// Gets the length of the mac address string.
        /// </summary>
        public const int MacAddressLength = 12;

        /// <summary>
        /// Gets the key padding boundary.
        /// </summary>
        public const int KeyPaddingBoundary = 4;        

        /// <summary>
        /// Gets the length of the licence key string.
        /// </summary>
        public const int LicenceKeyStringLength = 32;

        /// <summary>
        /// Gets the minimum number of days the licence needs to be valid for.
        /// </summary>
        public const int MinDaysToExpiry = 5;

        /// <summary>
        /// Gets the Managed Licence Key
        /// </summary>
        /// <value>
        /// The Managed Licence Key
        /// </value>
        public static IReadOnlyList<byte> ManagedKey
        {
            // Returns the backing array as a read-only view, so callers cannot assign elements
            // through this property.
            get
            {
                return s_managedKey;
            }
        }

        /// <summary>
        /// Gets the Managed Licence Vector
        /// </summary>
        /// <value>
        /// The Managed Licence Vector
        /// </value>
        public static IReadOnlyList<byte> ManagedVector
        {
            get
            {
                return s_managedVector;
            }
        }

        /// <summary>
        /// Gets the licence base line date.
        /// </summary>
        public static DateTime LicenceBaseLineDate { get; } = new DateTime(2017, 1, 1);

        /// <summary>
        /// Gets the maximum date a licence can have.
        /// </summary>
        public static DateTime LicenceMaxDate { get; } = LicenceBaseLineDate.AddDays(short.MaxValue);

        /// <summary>
        /// Must stay 32 bytes long; ManagedKey exposes this array to the licence code.
        /// </summary>
        private static readonly byte[] s_managedKey =
        {
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };

        /// <summary>
        /// Must stay 16 bytes long; ManagedVector exposes this array to the licence code.
        /// </summary>
        private static readonly byte[] s_managedVector =
        {
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };

        /// <summary>
        /// Generate a console ID from two byte strings.
        /// </summary>
        /// <param name="macAddressHardwareId">The MAC address in string format.</param>
        /// <param name="ssdHardwareId">The SSD number in string format.</param>
        /// <returns>The Console ID, with seperators and the padding length.</returns>
        public static Tuple<string, int> GenerateConsoleId(string macAddressHardwareId, string ssdHardwareId)
        {
            // The parts are: the two-digit version ("02"), exactly 12 MAC characters, and at most
            // 50 SSD characters. That is 64 characters at most before padding. For example, MAC
            // "00:1a:2b:3c:4d:5e" becomes "001A2B3C4D5E".
            string consoleStr =
                GetVersionStringForConsoleId() +
                GetMacAddressStringForConsoleId(macAddressHardwareId) +
                GetSsdHardwareIdStringForConsoleId(ssdHardwareId);

            // Record the length of the consoleStr.
            int actualLength = consoleStr.Length;

            // Find padding.
            string paddedStr = PadToKeyPaddingBoundary(consoleStr);

            // This is measured before truncation and separators are applied, so it counts only the
            // zeros added by padding.
            int paddingLength = paddedStr.Length - actualLength;

            // Separators are inserted last so they are not counted against MaxConsoleIdLength. For
            // example, "0200AB12" becomes "0200-AB12".
            return new Tuple<string, int>(AddSeperatorCharacter(TruncateToMaxConsoleIdLength(paddedStr)), paddingLength);
        }

        /// <summary>
        /// Standardises the input string by removing unused characters and making all characters uppercase
        /// </summary>
        /// <param name="input">Input string either to be used as a console ID or show ID</param>
        /// <returns>Standardised console ID string</returns>
        public static string StandardiseInputString(string input)
        {
            // Splitting with a null separator array splits on whitespace, so this strips all
            // whitespace. A null input throws here.
            string tempStr = string.Join(string.Empty, input.Split((string[])null, StringSplitOptions.RemoveEmptyEntries));
            Regex rx = new Regex("[^a-zA-Z0-9]");

            // The result keeps only ASCII letters and digits, in invariant upper case. For
            // example, "ab-12 cd" becomes "AB12CD".
            return rx.Replace(tempStr, string.Empty).ToUpper(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Splits an input console ID
        /// </summary>
        /// <param name="input">The input string to split.</param>
        /// <returns>A tuple containing the three parts of the input string</returns>
        public static Tuple<int, string, string> SplitConsoleId(string input)
        {
            string formattedConsoleId = StandardiseInputString(input);
            // The input must hold at least 14 characters after standardising, and the first two
            // must be digits. Otherwise Substring or int.Parse throws.
            return new Tuple<int, string, string>(
                int.Parse(formattedConsoleId.Substring(0, 2), CultureInfo.InvariantCulture),
                formattedConsoleId.Substring(2, 12),
                formattedConsoleId.Substring(LicenceConstants.ExpiryDatePart2Index));
        }

        private static string GetVersionStringForConsoleId()
        {
            byte versionByte = LicenceConstants.VersionNumber;
            // "D2" gives two digits with a leading zero, so version 2 is written as "02".
            return versionByte.ToString("D2", CultureInfo.InvariantCulture);
        }

        private static string GetMacAddressStringForConsoleId(string input)
        {
            string formattedHardwareId = StandardiseInputString(input);
            // The MAC part is always exactly MacAddressLength characters: it is zero-padded on the
            // right or truncated. This keeps the SSD part at a fixed offset.
            if (formattedHardwareId.Length == LicenceConstants.MacAddressLength)
            {
                return formattedHardwareId;
            }
            else if (formattedHardwareId.Length < LicenceConstants.MacAddressLength)
            {
                return formattedHardwareId.PadRight(LicenceConstants.MacAddressLength, '0');
            }
            else //// Truncate to max length.
            {
                return StringHelperFunctions.Truncate(formattedHardwareId, LicenceConstants.MacAddressLength);
            }
        }

        private static string GetSsdHardwareIdStringForConsoleId(string input)
        {
            string formattedHardwareId = StandardiseInputString(input);
            // Only the SSD part varies in length; it is capped at MaxSsdIdLength characters.
            return StringHelperFunctions.Truncate(formattedHardwareId, MaxSsdIdLength);
        }

        private static string PadToKeyPaddingBoundary(string input)
        {
            // The remainder is used as the pad count. For example, a 30-character string has
            // remainder 2 and becomes 32 characters.
            int numToPad = input.Length % LicenceConstants.KeyPaddingBoundary;

            if (numToPad > 0)
            {
                // Pad string.
                return input.PadRight(input.Length + numToPad, '0');
            }

            return input;
        }

        private static string TruncateToMaxConsoleIdLength(string input)
        {
            return StringHelperFunctions.Truncate(input, MaxConsoleIdLength);
        }

        private static string AddSeperatorCharacter(string input)
        {
            // Inserts "-" after each group of four characters, except a group that ends the
            // string. This means no trailing separator is added.
            return Regex.Replace(input, ".{4}(?!$)", "$0-");
        }
    }
}
