/*
 * Holds one boolean DSP coefficient. Each send records the value, then wraps it with the
 * coefficient's number and index in a BoolCoefficientDspMessage that goes to the connection.
 * ResendLastValue replays the recorded value, which is false before any send.
 */
using PRIRORA.SimpleControlProtocol.Connection;
using PRIRORA.SimpleControlProtocol.DspCoefficientMessages;


namespace PRIRORA.SimpleControlProtocol.DspCoefficients
{
    public class BoolDspCoefficient : DspCoefficient
    {
        #region Fields

        private bool m_lastValue;

        #endregion
        #region Constructors

        public BoolDspCoefficient(DspConnection dspConnection, CoefficientIdentity coefficientId) : base(dspConnection,
            coefficientId)
        {
        }

        #endregion

        #region Methods

        public void SendCoefficient(bool value)
        {
            // Recorded before the send is attempted, so ResendLastValue repeats this value
            // whatever the connection did with it.
            m_lastValue = value;
            var msg = new BoolCoefficientDspMessage(CoefficientId.Number, CoefficientId.Index, value);
            DspConnection.SendMessageIfReady(msg);
        }

        public override void ResendLastValue()
        {
            SendCoefficient(m_lastValue);
        }

        #endregion
    }
}
