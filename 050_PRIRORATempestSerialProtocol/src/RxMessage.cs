using System;
using PRIRORA.UtilsLib.MemoryPool;

namespace PRIRORA.TempestSerialProtocol
{
    /// <summary>
    /// A tile message received, read into place by the receiver: once it has found the 0xFF start
    /// byte it reads HeaderLength bytes (code, payload length) into HeaderBuffer, then
    /// PayloadLength + 1 bytes (payload, checksum) into PayloadBuffer, and asks CheckCrc. The Get
    /// methods then read the payload in order, values wider than a byte low byte first. Messages
    /// come from a pool: Return each one once it has been handled.
    /// </summary>
    public class RxMessage : IMemoryPoolable
    {
        private const int CodeIndex = 0;
        private const int LengthIndex = 1;

        private static readonly MemoryPool<RxMessage> s_pool = new MemoryPool<RxMessage>();

        private int m_readPosition;

        public static RxMessage Allocate()
        {
            return s_pool.Get();
        }

        /// <summary>
        /// The message must not be used after this, as the pool hands it out again.
        /// </summary>
        public static void Return(RxMessage message)
        {
            s_pool.Free(message);
        }

        public byte[] HeaderBuffer { get; } = new byte[2];

        public uint HeaderLength => (uint)HeaderBuffer.Length;

        /// <summary>
        /// The payload followed by the checksum byte; room for the longest payload.
        /// </summary>
        public byte[] PayloadBuffer { get; } = new byte[TempestFrame.MaxPayloadLength + 1];

        public byte Code => HeaderBuffer[CodeIndex];

        public uint PayloadLength => HeaderBuffer[LengthIndex];

        /// <summary>
        /// True when the byte after the payload equals the low 8 bits of the sum of the code,
        /// length and payload bytes.
        /// </summary>
        public bool CheckCrc()
        {
            int sum = TempestFrame.Sum(HeaderBuffer, 0, HeaderBuffer.Length) + TempestFrame.Sum(PayloadBuffer, 0, (int)PayloadLength);
            return (byte)sum == PayloadBuffer[PayloadLength];
        }

        public byte GetByte()
        {
            return PayloadBuffer[m_readPosition++];
        }

        public sbyte GetSByte()
        {
            return (sbyte)GetByte();
        }

        public ushort GetUShort()
        {
            byte low = GetByte();
            byte high = GetByte();
            return (ushort)(low | (high << 8));
        }

        public uint GetUInt()
        {
            uint low = GetUShort();
            uint high = GetUShort();
            return low | (high << 16);
        }

        public void Reset()
        {
            m_readPosition = 0;
            Array.Clear(HeaderBuffer, 0, HeaderBuffer.Length);
        }

        public void Free()
        {
            Return(this);
        }

        public override string ToString()
        {
            return $"RxMessage code {Code} payload {PayloadLength} bytes: {BitConverter.ToString(PayloadBuffer, 0, (int)PayloadLength)}";
        }
    }
}
