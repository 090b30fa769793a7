/*
 * Builds an outgoing message that sets an integer parameter, appending a 32-bit signed value after
 * the parameter header.
 */
using System.IO;
using PRIRORA.IxmeZo.DspMessages;

namespace PRIRORA.IxmeZo.DspParameterMessages
{
    public class UpdateIntParameterDspMessage : ParameterDspMessage
    {
        public UpdateIntParameterDspMessage(ushort parameterNumber, ushort parameterIndex, int intValue)
            : base(DspMessageCodes.PARAM_UPDATE_INT, parameterNumber, parameterIndex)
        {
            m_intParameterValue = intValue;
        }

        protected override int GetMessageSize(int sizeSoFar)
        {
            // An int takes four bytes, so the total is 4 + 4 + 2 = 10 bytes, written in
            // little-endian order by BinaryWriter.
            return base.GetMessageSize(sizeSoFar + 4);
        }

        protected override void FillMessageBuffer(BinaryWriter binaryWriter)
        {
            base.FillMessageBuffer(binaryWriter);
            binaryWriter.Write(m_intParameterValue);
        }
        
        private readonly int m_intParameterValue;
    }
}
