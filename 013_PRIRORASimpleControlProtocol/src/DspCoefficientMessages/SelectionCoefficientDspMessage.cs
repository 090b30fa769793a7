/*
 * Carries a selection coefficient update as a ushort placed after the coefficient number and
 * index. The size override counts its 2 bytes, and the fill override writes the selection last,
 * after the base fields.
 */
using System.IO;
using PRIRORA.SimpleControlProtocol.DspMessages;


namespace PRIRORA.SimpleControlProtocol.DspCoefficientMessages
{
    public class SelectionCoefficientDspMessage : CoefficientDspMessage
    {
        // Fields

        private readonly ushort m_selection;

        // Constructors

        public SelectionCoefficientDspMessage(ushort coefficientNumber, ushort coefficientIndex, ushort selection)
            : base(DspMessageCodes.COEFFICIENT_UPDATE_SELECTION, coefficientNumber, coefficientIndex)
        {
            m_selection = selection;
        }

        // Methods

        protected override int GetMessageSize(int sizeSoFar)
        {
            // The selection is a ushort of two bytes, giving 2 + 2 + 2 = 6 bytes on top of the
            // DspMessage part.
            return base.GetMessageSize(sizeSoFar + 2);
        }

        protected override void FillMessageBuffer(BinaryWriter binaryWriter)
        {
            base.FillMessageBuffer(binaryWriter);
            binaryWriter.Write(m_selection);
        }
    }
}
