/*
 * Sends a selection coefficient as a ushort in a SelectionCoefficientDspMessage addressed by this
 * coefficient's number and index. It keeps the value so ResendLastValue can send it again; before
 * any send the replayed value is 0.
 */
using System;
using PRIRORA.SimpleControlProtocol.Connection;
using PRIRORA.SimpleControlProtocol.DspCoefficientMessages;
using PRIRORA.UtilsLib;


namespace PRIRORA.SimpleControlProtocol.DspCoefficients
{
    public class SelectionDspCoefficient : DspCoefficient
    {
        #region Fields

        private ushort m_lastValue;

        #endregion
        #region Constructors

        public SelectionDspCoefficient(DspConnection dspConnection, CoefficientIdentity coefficientId)
            : base(dspConnection, coefficientId)
        {
        }

        #endregion

        #region Methods

        public void SendCoefficient(ushort selection)
        {
            // Recorded before the send is attempted, so a later resend repeats the newest
            // selection.
            m_lastValue = selection;
            var msg = new SelectionCoefficientDspMessage(CoefficientId.Number, CoefficientId.Index, selection);
            DspConnection.SendMessageIfReady(msg);
        }
        public override void ResendLastValue()
        {
            SendCoefficient(m_lastValue);
        }

        #endregion
    }
}
