/*
 * Builds an outgoing message that sets a boolean parameter, appending the value after the six-byte
 * parameter header.
 */
using System.IO;
using PRIRORA.IxmeZo.DspMessages;

namespace PRIRORA.IxmeZo.DspParameterMessages
{
    public class UpdateBoolParameterDspMessage : ParameterDspMessage
    {
        public UpdateBoolParameterDspMessage(ushort parameterNumber, ushort parameterIndex, bool value)
            : base(DspMessageCodes.PARAM_UPDATE_BOOL, parameterNumber, parameterIndex)
        {
            m_value = value;
        }

        protected override int GetMessageSize(int sizeSoFar)
        {
            // BinaryWriter writes a bool as one byte, so the size is 1 + 4 + 2 = 7 bytes.
            return base.GetMessageSize(sizeSoFar + 1);
        }

        protected override void FillMessageBuffer(BinaryWriter binaryWriter)
        {
            base.FillMessageBuffer(binaryWriter);
            binaryWriter.Write(m_value);
        }
        
        private readonly bool m_value;
    }
}
