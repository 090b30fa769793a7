/*
 * Builds the byte packets this namespace sends. Each starts with a 24-byte header holding a fixed
 * constant and an authentication id, followed by a body of lengths, a message type, a target id
 * and the value bytes. CreateMessagePacket copies a header made by CreateMessagePacketHeader and
 * overwrites its two zero size placeholders with the real lengths.
 */
using System;
using PRIRORA.UtilsLib;
namespace PRIRORA.DrameTia
{
    public static class CommsUtils
    {
        /// <summary>
        /// A packet is 36 bytes plus the value. For 10 value bytes, valueByteLength is 22,
        /// priroraProtocolLength is 38 and the array is 46 bytes. The header must hold at least 24
        /// bytes, or the first copy throws.
        /// </summary>
        public static byte[] CreateMessagePacket(EMessageEventType messageType, Int64 whereTo, byte[] messagePacketHeader, byte[] valueBytes)
        {
            uint valueByteLength = 4 + (8 + (uint)valueBytes.Length);
            uint priroraProtocolLength = 16 + valueByteLength;

            var packetBytes = new byte[8 + priroraProtocolLength];
            Buffer.BlockCopy(messagePacketHeader, 0, packetBytes, 0, 24);
            // Offsets 4 and 20 are the two zero size slots written by UpdateMessagePacketHeader,
            // so the header's length fields are replaced here rather than appended. The message
            // type sits at 24, the target id at 28 and the value bytes start at 36.
            int offset = 4;

            // priroraProtocolLength
            IntegerBufferCopy.CopyToByteArray(priroraProtocolLength, packetBytes, offset);
            offset += 16;

            // valueByteLength
            IntegerBufferCopy.CopyToByteArray(valueByteLength, packetBytes, offset);
            offset += 4;

            // messageType
            IntegerBufferCopy.CopyToByteArray((uint)messageType, packetBytes, offset);
            offset += 4;

            // whereTo
            IntegerBufferCopy.CopyToByteArray(whereTo, packetBytes, offset);
            offset += 8;

            Buffer.BlockCopy(valueBytes, 0, packetBytes, offset, valueBytes.Length);
            return packetBytes;
        }

        public static byte[] CreateMessagePacketHeader(uint authenticationId)
        {
            var dataBytes = new byte[24];
            UpdateMessagePacketHeader(dataBytes, authenticationId);
            return dataBytes;
        }

        public static void UpdateMessagePacketHeader(byte[] buffer, uint authenticationId)
        {
            int offset = 0;
            uint packetSizeGuess = 0;

            IntegerBufferCopy.CopyToByteArray(5356783u, buffer, offset);
            offset += 4;

            IntegerBufferCopy.CopyToByteArray(packetSizeGuess, buffer, offset);
            offset += 4;

            IntegerBufferCopy.CopyToByteArray(16u, buffer, offset);
            offset += 4;

            IntegerBufferCopy.CopyToByteArray((ushort)1, buffer, offset);
            offset += 2;

            IntegerBufferCopy.CopyToByteArray((ushort)0, buffer, offset);
            offset += 2;

            IntegerBufferCopy.CopyToByteArray(authenticationId, buffer, offset);
            offset += 4;

            IntegerBufferCopy.CopyToByteArray(packetSizeGuess, buffer, offset);
            offset += 4;

            PriroraAssert.Assert(offset == 24);
        }
    }
}
