/*
 * Formats byte arrays as text hex dumps, one row per bytesPerLine bytes: an eight-digit hex
 * offset, then hex pairs with an extra gap after every eight bytes, then the bytes as characters.
 * The uint[] overload copies its values to bytes in machine byte order and reuses the byte[] Dump,
 * and IsEmpty tests whether every value is zero.
 */
namespace PRIRORA.UtilsLib
{
    using System;
    using System.Text;
    using System.Linq;

    public static class HexDump
    {
        public static string Dump(byte[] bytes, int bytesPerLine = 16, int? dumpLenth = null)
        {
            if (bytes == null)
            {
                return "<null>";
            }

            int bytesLength = bytes.Length;
            // A dump length caps how many bytes are shown and is clamped to the array length; a
            // negative value skips the loop and gives an empty string.
            if (dumpLenth != null)
            {
                bytesLength = dumpLenth.Value;
                if (bytesLength > bytes.Length)
                    bytesLength = bytes.Length;
            }
            var hexChars = "0123456789ABCDEF".ToCharArray();
            var offsetBlockSize = 11;
            // For 16 bytes per line this is 11 + 48 + 1 + 2 = 62, where the 1 is the extra gap
            // between the two groups of eight.
            var asciiStart = offsetBlockSize + bytesPerLine * 3 + (bytesPerLine - 1) / 8 + 2;
            var blockSize = asciiStart + bytesPerLine + Environment.NewLine.Length;
            // One row buffer of spaces ending in a newline is reused, and each row overwrites only
            // the offset, hex and character cells, so separators stay blank.
            var line = (new string(' ', blockSize - Environment.NewLine.Length) + Environment.NewLine).ToCharArray();
            var result = new StringBuilder((bytesLength + bytesPerLine - 1) / bytesPerLine * blockSize);

            for (int i = 0; i < bytesLength; i += bytesPerLine)
            {
                line[0] = hexChars[(i >> 28) & 0xF];
                line[1] = hexChars[(i >> 24) & 0xF];
                line[2] = hexChars[(i >> 20) & 0xF];
                line[3] = hexChars[(i >> 16) & 0xF];
                line[4] = hexChars[(i >> 12) & 0xF];
                line[5] = hexChars[(i >> 8) & 0xF];
                line[6] = hexChars[(i >> 4) & 0xF];
                line[7] = hexChars[(i >> 0) & 0xF];

                var hexColumn = offsetBlockSize;
                var asciiColumn = asciiStart;

                for (int j = 0; j < bytesPerLine; j++)
                {
                    // Each boundary of eight bytes shifts later hex pairs one column right, so
                    // byte 8 lands at column 36 instead of 35.
                    if (j > 0 && (j & 7) == 0) hexColumn += 1;
                    if (i + j >= bytesLength)
                    {
                        line[hexColumn] = ' ';
                        line[hexColumn + 1] = ' ';
                        line[asciiColumn] = ' ';
                    }
                    else
                    {
                        var b = bytes[i + j];
                        line[hexColumn] = hexChars[(b >> 4) & 0xF];
                        line[hexColumn + 1] = hexChars[b & 0xF];
                        // Control bytes below 0x20 show as a middle dot, and every other byte is
                        // cast straight to char.
                        line[asciiColumn] = b < ' ' ? '·' : (char)b;
                    }
                    hexColumn += 3;
                    asciiColumn++;
                }
                result.Append(line);
            }

            return result.ToString();
        }

        /// <summary>
        /// Using unsigned, because that is the common way of maintaining 32-bit values
        /// </summary>
        public static string Dump(uint[] ints, int bytesPerLine = 16, int? dumpLenth = null)
        {
            var bytes = new byte[ints.Length * 4];
            Buffer.BlockCopy(ints, 0, bytes, 0, bytes.Length);
            return Dump(bytes, bytesPerLine, dumpLenth);
        }

        public static bool IsEmpty(uint[] ints)
        {
            return ints.All(i => i == 0);
        }
    }
}
