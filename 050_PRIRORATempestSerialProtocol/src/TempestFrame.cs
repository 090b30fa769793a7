namespace PRIRORA.TempestSerialProtocol
{
    /// <summary>
    /// The frame every tile message travels in, in both directions: a 0xFF start byte, the message
    /// code, one byte of payload length, the payload, then a checksum byte that is the sum of the
    /// code, length and payload bytes, kept to its low 8 bits. For example a code 0x4E reply
    /// carrying 01 00 goes as FF 4E 02 01 00 51.
    /// </summary>
    internal static class TempestFrame
    {
        public const byte StartByte = 0xFF;

        /// <summary>
        /// The length travels in one byte.
        /// </summary>
        public const int MaxPayloadLength = byte.MaxValue;

        public static int Sum(byte[] bytes, int offset, int count)
        {
            int sum = 0;
            for (int i = offset; i < offset + count; i++)
            {
                sum += bytes[i];
            }
            return sum;
        }
    }
}
