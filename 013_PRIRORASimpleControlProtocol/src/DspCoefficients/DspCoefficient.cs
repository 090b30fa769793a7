/*
 * Abstract base for DSP coefficients that pairs a coefficient identity with the connection used to
 * send it. Each subclass must be able to resend its last value.
 */
using PRIRORA.SimpleControlProtocol.Connection;


namespace PRIRORA.SimpleControlProtocol.DspCoefficients
{
    public abstract class DspCoefficient
    {
        #region Methods

        public abstract void ResendLastValue();

        #endregion
        #region Properties

        public CoefficientIdentity CoefficientId { get; }
        protected DspConnection DspConnection { get; }

        #endregion

        #region Constructors

        protected DspCoefficient(DspConnection dspConnection, CoefficientIdentity coefficientId)
        {
            DspConnection = dspConnection;
            CoefficientId = coefficientId;
        }

        #endregion
    }
}
