/*
 * Builds the message that updates a boolean DSP coefficient. It writes the base fields first: the
 * update code, then the coefficient number and index. The bool value follows as one extra byte,
 * and the size and fill overrides keep that same order.
 */
using System.IO;
using PRIRORA.SimpleControlProtocol.DspMessages;


namespace PRIRORA.SimpleControlProtocol.DspCoefficientMessages
{
    public class BoolCoefficientDspMessage : CoefficientDspMessage
    {
        #region Fields

        private readonly bool m_value;

        #endregion
        #region Constructors

        public BoolCoefficientDspMessage(ushort coefficientNumber, ushort coefficientIndex, bool value)
            : base(DspMessageCodes.COEFFICIENT_UPDATE_BOOL, coefficientNumber, coefficientIndex)
        {
            m_value = value;
        }

        #endregion

        #region Methods

        protected override int GetMessageSize(int sizeSoFar)
        {
            // BinaryWriter writes a bool as one byte, so one byte is added to the running size
            // before the base adds its own fields.
            return base.GetMessageSize(sizeSoFar + 1);
        }

        protected override void FillMessageBuffer(BinaryWriter binaryWriter)
        {
            base.FillMessageBuffer(binaryWriter);
            binaryWriter.Write(m_value);
        }

        #endregion
    }
}
