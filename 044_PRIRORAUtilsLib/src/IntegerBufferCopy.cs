/*
 * Little-endian packing helpers: each CopyToByteArray overload writes a fixed-width integer into a
 * byte array at an offset, and each Copy...FromByteArray method reads one back. BitConverter's
 * bytes are reversed on big-endian machines, so the layout is the same on every platform.
 */
namespace PRIRORA.UtilsLib
{
    using System;

    public static class IntegerBufferCopy
    {
        /// <summary>
        /// Copies the source value into the destination array as Little Endian
        /// </summary>
        public static void CopyToByteArray(uint source, byte[] destination, int offset)
        {
            // For example, 0x11223344 becomes the bytes 44 33 22 11 at offset through offset + 3.
            var bytes = BitConverter.GetBytes(source);
            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            // The destination needs offset + 4 bytes; a shorter array throws
            // IndexOutOfRangeException after the earlier bytes have already been written.
            for (int i = 0; i < 4; i++)
            {
                destination[offset + i] = bytes[i];
            }
        }

        /// <summary>
        /// Copies the source value into the destination array as Little Endian
        /// </summary>
        public static void CopyToByteArray(long source, byte[] destination, int offset)
        {
            // GetBytes of a long gives 8 bytes, and the value is treated as signed, so -1 writes
            // eight 0xFF bytes.
            var bytes = BitConverter.GetBytes(source);
            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            for (int i = 0; i < 8; i++)
            {
                destination[offset + i] = bytes[i];
            }
        }

        /// <summary>
        /// Two-byte variant: 0x1234 is stored as 34 12.
        /// </summary>
        public static void CopyToByteArray(ushort source, byte[] destination, int offset)
        {
            var bytes = BitConverter.GetBytes(source);
            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            for (int i = 0; i < 2; i++)
            {
                destination[offset + i] = bytes[i];
            }
        }

        /// <summary>
        /// Extracts a Little Endian long out of the byte array starting at the given offset
        /// </summary>
        public static long CopyInt64FromByteArray(byte[] source, int offset)
        {
            var bytes = new byte[8];
            // Copying into a scratch array lets the reversal happen without changing the caller's
            // buffer; Array.Copy throws if fewer than 8 bytes remain after offset.
            Array.Copy(source, offset, bytes, 0, 8);

            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            return BitConverter.ToInt64(bytes, 0);
        }

        public static ushort CopyUInt16FromByteArray(byte[] source, int offset)
        {
            var bytes = new byte[2];
            Array.Copy(source, offset, bytes, 0, 2);

            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            return BitConverter.ToUInt16(bytes, 0);
        }

        public static uint CopyUInt32FromByteArray(byte[] source, int offset)
        {
            var bytes = new byte[4];
            Array.Copy(source, offset, bytes, 0, 4);

            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            return BitConverter.ToUInt32(bytes, 0);
        }
    }
}
