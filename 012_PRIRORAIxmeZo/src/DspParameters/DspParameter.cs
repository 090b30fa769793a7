/*
 * Shares what every typed parameter needs: the connection used to send, and the number and index
 * that identify the parameter. RequestValueFromDsp sends a value request for that identity. The
 * reply is meant to come back through the abstract ReceiveValue, which each typed subclass
 * implements by checking the message type and raising its own event.
 */
using System;
using PRIRORA.IxmeZo.Connection;
using PRIRORA.IxmeZo.DspMessages;
using PRIRORA.IxmeZo.DspParameterMessages;

namespace PRIRORA.IxmeZo.DspParameters
{
    public abstract class DspParameter
    {
        protected DspParameter(DspConnection dspConnection, ParameterIdentity parameterId)
        {
            DspConnection = dspConnection;
            ParameterId = parameterId;
        }

        /// <summary>
        /// Builds a six-byte request; any reply arrives separately through ReceiveValue, not as a
        /// return value here.
        /// </summary>
        public void RequestValueFromDsp()
        {
            var requestMessage = new ValueRequestParameterDspMessage(ParameterId.Number, ParameterId.Index);
            DspConnection.SendMessageIfReady(requestMessage);
        }

        /// <summary>
        /// Implementations accept only their matching value message type and trace anything else.
        /// </summary>
        public abstract void ReceiveValue(DspMessage dspMessage);

        protected ParameterIdentity ParameterId { get; }

        protected DspConnection DspConnection { get; }

        /// <summary>
        /// Base for every typed event args, holding the input and output validity flags that each
        /// value message carries.
        /// </summary>
        public class DspParameterEventArgs : EventArgs
        {
            public DspParameterEventArgs(bool inputValid, bool outputValid)

            {
                InputValid = inputValid;
                OutputValid = outputValid;
            }

            public bool InputValid { get; }

            public bool OutputValid { get; }

            public override string ToString()
            {
                return $"InputValid:{InputValid} OutputValid:{OutputValid}";
            }
        }
    }
}
