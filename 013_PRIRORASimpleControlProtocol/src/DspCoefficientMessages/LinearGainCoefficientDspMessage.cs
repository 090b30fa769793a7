/*
 * Carries a linear gain coefficient update as a 32-bit unsigned value placed after the coefficient
 * number and index. The size override adds 4 bytes, and the fill override writes the value after
 * the base fields in that order.
 */
using System.IO;
using PRIRORA.SimpleControlProtocol.DspMessages;


namespace PRIRORA.SimpleControlProtocol.DspCoefficientMessages
{
    public class LinearGainCoefficientDspMessage : CoefficientDspMessage
    {
        private readonly uint m_linearGainCoefficientValue;

        public LinearGainCoefficientDspMessage(ushort coefficientNumber, ushort coefficientIndex, uint linearGain)
            : base(DspMessageCodes.COEFFICIENT_UPDATE_LINEAR_GAIN, coefficientNumber, coefficientIndex)
        {
            m_linearGainCoefficientValue = linearGain;
        }

        protected override int GetMessageSize(int sizeSoFar)
        {
            // A uint takes four bytes, so this message's coefficient part comes to 2 + 2 + 4 = 8
            // bytes on top of what DspMessage counts.
            return base.GetMessageSize(sizeSoFar + 4);
        }

        protected override void FillMessageBuffer(BinaryWriter binaryWriter)
        {
            base.FillMessageBuffer(binaryWriter);
            binaryWriter.Write(m_linearGainCoefficientValue);
        }
    }
}
