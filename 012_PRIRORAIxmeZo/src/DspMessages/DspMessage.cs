/*
 * Builds outgoing messages and parses incoming ones; every buffer starts with a two-byte message
 * code. An outgoing message keeps only its code until GetData first runs; GetData then sizes a
 * buffer by walking the GetMessageSize overrides, fills it through the FillMessageBuffer
 * overrides, and caches it. An incoming message takes the received bytes, reads the code, and
 * leaves BufferBinaryReader positioned so derived constructors can read their own fields in wire
 * order.
 */
using System;
using System.IO;
using PRIRORA.UtilsLib;

namespace PRIRORA.IxmeZo.DspMessages
{
    public abstract class DspMessage : IDisposable
    {
        /// <summary>
        /// Outgoing form: no buffer exists until GetData is called.
        /// </summary>
        protected DspMessage(DspMessageCodes messageCode)
        {
            m_messageCode = messageCode;
        }

        /// <summary>
        /// Incoming form: a buffer shorter than two bytes makes ReadUInt16 throw
        /// EndOfStreamException.
        /// </summary>
        protected DspMessage(byte[] buffer)
        {            
            m_messageBuffer = buffer;
            BufferBinaryReader = new BinaryReader(new MemoryStream(m_messageBuffer));
            m_messageCode = (DspMessageCodes)BufferBinaryReader.ReadUInt16();
        }
        
        /// <summary>
        /// Each override adds its own field bytes to sizeSoFar and then calls base, so the two-byte
        /// code is added last.
        /// </summary>
        protected virtual int GetMessageSize(int sizeSoFar)
        {
            return sizeSoFar + 2;
        }
        
        private void CreateMessageBuffer()
        {
            // Allocate the buffer from the expected length.
            if(null == m_messageBuffer)
            {
                // A MemoryStream over a fixed array cannot grow, so writing more bytes than
                // GetMessageSize reported throws.
                m_messageBuffer = new byte[GetMessageSize(0)];
                m_binaryWriter = new BinaryWriter(new MemoryStream(m_messageBuffer));
            }
        }

        /// <summary>
        /// Overrides call base first, so the code comes before the fields, in the same order the
        /// sizes were counted.
        /// </summary>
        protected virtual void FillMessageBuffer(BinaryWriter binaryWriter)
        {
            binaryWriter.Write((ushort)m_messageCode);
        }

        public byte[] GetData()
        {
            // If the message buffer is null, create it using CreateMessageBuffer then fill it using FillMessageBuffer.
            if(null == m_messageBuffer)
            {
                CreateMessageBuffer();
                FillMessageBuffer(m_binaryWriter);
            }

            // Later calls return the same cached array, and an incoming message returns the bytes
            // it was built from.
            return m_messageBuffer;
        }

        /// <summary>
        /// When the argument is false, nothing is released; when it is true, the writer and reader
        /// are disposed if they exist.
        /// </summary>
        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if(canDisposeManagedResources)
            {
                m_binaryWriter?.Dispose();
                BufferBinaryReader?.Dispose();
            }
        }
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Dump()
        {
            Console.WriteLine(HexDump.Dump(GetData(), 16));
        }

        protected BinaryReader BufferBinaryReader { get; }

        private readonly DspMessageCodes m_messageCode;         
        private byte[] m_messageBuffer;                         
        private BinaryWriter m_binaryWriter;                    
    }
}
