/*
 * Sends a linear gain coefficient. The double is kept as given, converted by
 * QNumberConversion.ToQFormatUint with argument 25, and sent in a LinearGainCoefficientDspMessage.
 * ResendLastValue redoes the conversion from the stored double, which is 0.0 before any send.
 */
using PRIRORA.SimpleControlProtocol.Connection;
using PRIRORA.SimpleControlProtocol.DspCoefficientMessages;
using PRIRORA.UtilsLib;


namespace PRIRORA.SimpleControlProtocol.DspCoefficients
{
    public class LinearGainDspCoefficient : DspCoefficient
    {
        #region Fields

        private double m_lastValue;

        #endregion
        #region Constructors

        public LinearGainDspCoefficient(DspConnection dspConnection, CoefficientIdentity coefficientId)
            : base(dspConnection, coefficientId)
        {
        }

        #endregion

        #region Methods

        public void SendCoefficient(double value)
        {
            m_lastValue = value;
            // The stored double, not this converted uint, is what ResendLastValue sends again.
            var qValue = QNumberConversion.ToQFormatUint(m_lastValue, 25);
            var msg = new LinearGainCoefficientDspMessage(CoefficientId.Number, CoefficientId.Index, qValue);
            DspConnection.SendMessageIfReady(msg);
        }

        public override void ResendLastValue()
        {
            SendCoefficient(m_lastValue);
        }

        #endregion
    }
}
