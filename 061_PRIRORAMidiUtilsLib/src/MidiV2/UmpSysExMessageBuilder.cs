using System;
using System.Collections.Generic;

namespace PRIRORA.MidiUtilsLib.MidiV2
{
    /// <summary>
    /// Builds 64-bit system exclusive Universal MIDI Packets (message type 3), most significant
    /// byte first: type and group, status and byte count, then up to six data bytes with unused
    /// ones zero.
    /// </summary>
    public static class UmpSysExMessageBuilder
    {
        public const int MaxDataBytesPerPacket = 6;
        private const int PacketLength = 8;
        private const byte SysEx7MessageType = 0x3;

        public static byte[] MakeUmpSysExMessage(int group, UmpSysExStatus status, int numBytes, int payloadIndex, IReadOnlyList<byte> payload)
        {
            if (numBytes < 0 || numBytes > MaxDataBytesPerPacket || payloadIndex < 0 || payloadIndex + numBytes > payload.Count)
                throw new ArgumentOutOfRangeException(nameof(numBytes), $"Cannot take {numBytes} bytes from index {payloadIndex} of a {payload.Count} byte payload.");

            var packet = new byte[PacketLength];
            packet[0] = (byte)((SysEx7MessageType << 4) | (group & 0x0F));
            packet[1] = (byte)(((byte)status << 4) | numBytes);
            for (int i = 0; i < numBytes; i++)
            {
                packet[2 + i] = (byte)(payload[payloadIndex + i] & 0x7F);
            }

            return packet;
        }
    }
}
