/*
 * Builds an outgoing message that sets a selection parameter, appending a ushort choice after the
 * parameter header.
 */
using System.IO;
using PRIRORA.IxmeZo.DspMessages;

namespace PRIRORA.IxmeZo.DspParameterMessages
{
    public class UpdateSelectionParameterDspMessage : ParameterDspMessage
    {
        public UpdateSelectionParameterDspMessage(ushort parameterNumber, ushort parameterIndex, ushort selection)
            : base(DspMessageCodes.PARAM_UPDATE_SELECTION, parameterNumber, parameterIndex)
        {
            m_selection = selection;
        }

        protected override int GetMessageSize(int sizeSoFar)
        {
            // The ushort adds two bytes, so the total is 2 + 4 + 2 = 8 bytes.
            return base.GetMessageSize(sizeSoFar + 2);
        }

        protected override void FillMessageBuffer(BinaryWriter binaryWriter)
        {
            base.FillMessageBuffer(binaryWriter);
            binaryWriter.Write(m_selection);
        }
        
        private readonly ushort m_selection;
    }
}
