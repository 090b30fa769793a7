/*
 * Adds a parameter number and a parameter index, each a ushort, right after the message code. The
 * same six-byte header is written by FillMessageBuffer, read by the buffer constructor, and
 * counted by GetMessageSize.
 */
using System.IO;
using PRIRORA.IxmeZo.DspMessages;

namespace PRIRORA.IxmeZo.DspParameterMessages
{
    public abstract class ParameterDspMessage : DspMessage
    {
        protected ParameterDspMessage(DspMessageCodes messageCode, ushort parameterNumber, ushort parameterIndex)
            : base(messageCode)
        {
            ParameterNumber = parameterNumber;
            ParameterIndex = parameterIndex;
        }

        /// <summary>
        /// Reads the two fields straight after the code that the base constructor consumed.
        /// </summary>
        protected ParameterDspMessage(byte[] buffer)                
            : base(buffer)
        {
            ParameterNumber = BufferBinaryReader.ReadUInt16();
            ParameterIndex = BufferBinaryReader.ReadUInt16();
        }

        public ushort ParameterNumber { get; }

        public ushort ParameterIndex { get; }
        
        protected override int GetMessageSize(int sizeSoFar)
        {
            // For example, with no further fields, 0 becomes 4, and base adds 2, giving a 6-byte
            // message.
            return base.GetMessageSize(sizeSoFar + 2 + 2);
        }

        protected override void FillMessageBuffer(BinaryWriter binaryWriter)
        {
            base.FillMessageBuffer(binaryWriter);
            binaryWriter.Write(ParameterNumber);
            binaryWriter.Write(ParameterIndex);
        }
    }
}
