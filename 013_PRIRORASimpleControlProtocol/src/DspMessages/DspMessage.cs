using PRIRORA.UtilsLib;
using System;
using System.IO;

namespace PRIRORA.SimpleControlProtocol.DspMessages
{
   /// <summary>
   /// Base class for all messages exchanged with the DSP. A message starts with a
   /// 2 byte message code, optionally followed by parameters.
   /// </summary>
   public abstract class DspMessage : IDisposable
   {
      #region Private Data
      private readonly DspMessageCodes m_messageCode;
      private byte[] m_messageBuffer;
      private BinaryWriter m_binaryWriter;
      #endregion

      #region Properties
      /// <summary>
      /// Set only by the constructor for received messages; it is null for messages built here for
      /// sending.
      /// </summary>
      protected BinaryReader BufferBinaryReader { get; }
      #endregion


      #region Constructors
      // Used for messages that are built here and sent to the DSP.
      protected DspMessage(DspMessageCodes messageCode)
      {
         m_messageCode = messageCode;
      }

      // Used for messages received from the DSP; the message code is read from the buffer.
      protected DspMessage(byte[] buffer)
      {
         m_messageBuffer = buffer;
         // The reader starts at offset 0, so after the code is read it sits at byte 2. Subclass
         // constructors then read their parameters in order from there.
         BufferBinaryReader = new BinaryReader(new MemoryStream(m_messageBuffer));
         m_messageCode = (DspMessageCodes)BufferBinaryReader.ReadUInt16();
      }
      #endregion

      #region Message Building
      /// <summary>
      /// Subclasses add their parameter sizes to sizeSoFar and call this base, which adds the 2
      /// byte code. For example, one UInt16 parameter gives 2 + 2 = 4 bytes.
      /// </summary>
      protected virtual Int32 GetMessageSize(Int32 sizeSoFar)
      {
         return sizeSoFar + sizeof(UInt16);
      }

      private void CreateMessageBuffer()
      {
         if (m_messageBuffer == null)
         {
            // The buffer is sized exactly, so the stream cannot grow. A fill that writes past
            // GetMessageSize throws.
            m_messageBuffer = new byte[GetMessageSize(0)];
            m_binaryWriter = new BinaryWriter(new MemoryStream(m_messageBuffer));
         }
      }

      /// <summary>
      /// Overrides must call this base first so that the code lands at offset 0, ahead of the
      /// parameters.
      /// </summary>
      protected virtual void FillMessageBuffer(BinaryWriter binaryWriter)
      {
         binaryWriter.Write((UInt16)m_messageCode);
      }

      /// <summary>
      /// Built once and then cached, so later calls return the same array. For a received message
      /// this returns the received buffer.
      /// </summary>
      public byte[] GetData()
      {
         if (m_messageBuffer == null)
         {
            CreateMessageBuffer();
            FillMessageBuffer(m_binaryWriter);
         }
         return m_messageBuffer;
      }
      #endregion

      #region IDisposable
      protected virtual void Dispose(bool canDisposeManagedResources)
      {
         if (canDisposeManagedResources)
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
      #endregion

      #region Diagnostics
      public void Dump()
      {
         Console.WriteLine(HexDump.Dump(GetData(), 16, null));
      }
      #endregion
   }
}
