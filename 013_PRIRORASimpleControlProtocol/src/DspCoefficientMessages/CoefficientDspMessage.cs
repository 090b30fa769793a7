/*
 * Base for coefficient-update messages that holds a coefficient number and index. Its overrides
 * add both values, as two ushorts, after whatever the DspMessage base writes. Each subclass calls
 * base first in both overrides, so its value lands after these fields. Each subclass also adds its
 * own byte count to sizeSoFar before passing the total up.
 */
using System.IO;
using PRIRORA.SimpleControlProtocol.DspMessages;


namespace PRIRORA.SimpleControlProtocol.DspCoefficientMessages
{
    public abstract class CoefficientDspMessage : DspMessage
    {
        // Fields

        private readonly ushort m_coefficientNumber;
        private readonly ushort m_coefficientIndex;

        // Constructors

        protected CoefficientDspMessage(DspMessageCodes messageCode, ushort coefficientNumber, ushort coefficientIndex)
            : base(messageCode)
        {
            m_coefficientNumber = coefficientNumber;
            m_coefficientIndex = coefficientIndex;
        }

        // Methods

        protected override int GetMessageSize(int sizeSoFar)
        {
            // Each ushort takes two bytes, so the number and index together add 4 to the running
            // size.
            return base.GetMessageSize(sizeSoFar + 2 + 2);
        }

        protected override void FillMessageBuffer(BinaryWriter binaryWriter)
        {
            base.FillMessageBuffer(binaryWriter);
            binaryWriter.Write(m_coefficientNumber);
            binaryWriter.Write(m_coefficientIndex);
        }
    }
}
