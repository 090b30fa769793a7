using System.Text;

namespace PRIRORA.DawControl
{
	public static class AsciiStringUtils
	{
		/// <summary>
		/// The string terminator, and the ASCII digit zero.
		/// </summary>
		public const byte NullChar = 0;
		public const byte ZeroChar = (byte)'0';

		/// <summary>
		/// Edits the array in place and stops at the first zero byte, leaving any bytes after it as
		/// they are. A null array throws.
		/// </summary>
		public static void ReplaceNonChars(byte[] bytes, byte replacementChar, out bool foundNonChars)
		{
			foundNonChars = false;
			int len = bytes.Length;
			for (int i = 0; i < len; i++)
			{
				byte byteVal = bytes[i];
				if (byteVal == 0)
				{
					break; // Assume a 0 means end of string.
				}

				if (!IsChar(byteVal))
				{
					bytes[i] = replacementChar;
					foundNonChars = true;
				}
			}
		}

		/// <summary>
		/// Returns true for an empty array, or for one that starts with a zero byte.
		/// </summary>
		public static bool IsChars(byte[] bytes)
		{
			int len = bytes.Length;
			for (int i = 0; i < len; i++)
			{
				byte byteVal = bytes[i];
				if (byteVal == 0)
				{
					break; // Assume a 0 means end of string.
				}

				if (!IsChar(byteVal))
				{
					return false;
				}
			}

			return true;
		}

		public static bool IsChar(byte b)
		{
			// Accepts printable ASCII only, so 0x7F and every byte above it are rejected.
			return b >= 0x20 && b <= 0x7E;
		}

		public static string ByteArrayToString(byte[] bytes)
		{
			int len = bytes.Length;
			int i = 0;
			for (; i < len; i++)
			{
				if (bytes[i] == 0)
				{
					break; // Assume a 0 means end of string.
				}
			}

			// Example: {0x48, 0x69, 0x00, 0x41} gives "Hi".
			return Encoding.ASCII.GetString(bytes, 0, i);
		}

		// Trailing dot style indicates that there is a dot after the character underneath.
		// Known affected characters:
		// Digits 0x30-0x39
		// A-Z 0x41-5A
		// P (0x70)
		public static char TranslateMcuMidiByteToAscii(byte rawMidiByte, out bool trailingDot)
		{
			// Example: 0x41 becomes 0x01 with a trailing dot and then maps to 'A'. A plain 0x01
			// also gives 'A', but without the dot.
			if (rawMidiByte > 0x3F)
			{
				rawMidiByte -= 0x40;
				trailingDot = true;
			}
			else
			{
				trailingDot = false;
			}

			char charToTransmit;
			if (rawMidiByte >= 0x20)
			{
				// 0x20 - 0x3F values are passed through untouched.
				charToTransmit = (char)rawMidiByte;
			}
			else
			{
				//  for 0x00 - 0x1F the sequence @A-Z[\]^_ is added.
				charToTransmit = (char)(rawMidiByte + 0x40);
			}

			return charToTransmit;
		}
	}
}
