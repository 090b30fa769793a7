/*
 * Builds an outgoing message that sets a linear gain parameter; the double is converted to an
 * unsigned Q-format value once, at construction.
 */
using System.IO;
using PRIRORA.IxmeZo.DspMessages;
using PRIRORA.UtilsLib;

namespace PRIRORA.IxmeZo.DspParameterMessages
{
    public class UpdateLinearGainParameterDspMessage : ParameterDspMessage
    {
        public UpdateLinearGainParameterDspMessage(ushort parameterNumber, ushort parameterIndex, double linearGain)
            : base(DspMessageCodes.PARAM_UPDATE_LINEAR_GAIN, parameterNumber, parameterIndex)
        {
            // The same 25 is passed when ValueLinearGainParameterDspMessage decodes values, so the
            // two must change together.
            m_linearGainParameterValue = QNumberConversion.ToQFormatUint(linearGain, 25);
        }

        protected override int GetMessageSize(int sizeSoFar)
        {
            // Four bytes for the uint, making 10 bytes in total.
            return base.GetMessageSize(sizeSoFar + 4);
        }

        protected override void FillMessageBuffer(BinaryWriter binaryWriter)
        {
            base.FillMessageBuffer(binaryWriter);
            binaryWriter.Write(m_linearGainParameterValue);
        }
        
        private readonly uint m_linearGainParameterValue;
    }
}
