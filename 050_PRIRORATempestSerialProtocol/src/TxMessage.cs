using System;
using PRIRORA.UtilsLib.MemoryPool;

namespace PRIRORA.TempestSerialProtocol
{
    /// <summary>
    /// A tile message to send, built in place as its wire frame. Allocate writes the start byte and
    /// code, the Add methods append to the payload (values wider than a byte low byte first) and
    /// End writes the length and checksum, after which the first Length bytes of Buffer are the
    /// frame. Messages come from a pool: Return each one once it has been sent.
    /// </summary>
    public class TxMessage : IMemoryPoolable
    {
        private const int CodeIndex = 1;
        private const int LengthIndex = 2;
        private const int PayloadIndex = 3;

        private static readonly MemoryPool<TxMessage> s_pool = new MemoryPool<TxMessage>();

        private int m_payloadLength;

        public static TxMessage Allocate(byte code)
        {
            TxMessage message = s_pool.Get();
            message.Buffer[0] = TempestFrame.StartByte;
            message.Buffer[CodeIndex] = code;
            return message;
        }

        /// <summary>
        /// The message must not be used after this, as the pool hands it out again.
        /// </summary>
        public static void Return(TxMessage message)
        {
            s_pool.Free(message);
        }

        public byte[] Buffer { get; } = new byte[PayloadIndex + TempestFrame.MaxPayloadLength + 1];

        /// <summary>
        /// Number of bytes of Buffer to send; 0 until End is called.
        /// </summary>
        public int Length { get; private set; }

        /// <summary>
        /// Throws once the payload already holds the 255 bytes its length byte can count.
        /// </summary>
        public void AddByte(byte value)
        {
            if (m_payloadLength == TempestFrame.MaxPayloadLength)
            {
                throw new InvalidOperationException($"Tile message {Buffer[CodeIndex]} payload cannot exceed {TempestFrame.MaxPayloadLength} bytes.");
            }
            Buffer[PayloadIndex + m_payloadLength++] = value;
        }

        public void AddSByte(sbyte value)
        {
            AddByte((byte)value);
        }

        public void AddBool(bool value)
        {
            AddByte(value ? (byte)1 : (byte)0);
        }

        public void AddUShort(ushort value)
        {
            AddByte((byte)value);
            AddByte((byte)(value >> 8));
        }

        public void AddUInt(uint value)
        {
            AddUShort((ushort)value);
            AddUShort((ushort)(value >> 16));
        }

        public void AddInt(int value)
        {
            AddUInt((uint)value);
        }

        /// <summary>
        /// Appends count bytes of buffer from offset; with no count, everything from offset on.
        /// </summary>
        public void AddBuffer(byte[] buffer, int offset = 0, int? count = null)
        {
            int end = offset + (count ?? buffer.Length - offset);
            for (int i = offset; i < end; i++)
            {
                AddByte(buffer[i]);
            }
        }

        /// <summary>
        /// Completes the frame. The checksum covers the code, length and payload bytes, not the
        /// start byte.
        /// </summary>
        public void End()
        {
            Buffer[LengthIndex] = (byte)m_payloadLength;
            Buffer[PayloadIndex + m_payloadLength] = (byte)TempestFrame.Sum(Buffer, CodeIndex, m_payloadLength + 2);
            Length = PayloadIndex + m_payloadLength + 1;
        }

        public void Reset()
        {
            m_payloadLength = 0;
            Length = 0;
        }

        public void Free()
        {
            Return(this);
        }

        public override string ToString()
        {
            return $"TxMessage code {Buffer[CodeIndex]} payload {m_payloadLength} bytes: {BitConverter.ToString(Buffer, PayloadIndex, m_payloadLength)}";
        }
    }
}
