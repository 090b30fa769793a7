/*
 * Links one boolean DSP parameter to the connection. SendParameter wraps a value in an update
 * message for this parameter's number and index. ReceiveValue turns a matching value message into
 * a NewValueFromDsp event, and traces any other message type as an error.
 */
using System;
using System.Diagnostics;
using PRIRORA.IxmeZo.Connection;
using PRIRORA.IxmeZo.DspMessages;
using PRIRORA.IxmeZo.DspParameterMessages;
using PRIRORA.Severity;

namespace PRIRORA.IxmeZo.DspParameters
{
    public class BoolDspParameter : DspParameter
    {
        public BoolDspParameter(DspConnection dspConnection, ParameterIdentity coefficientId)
            : base(dspConnection, coefficientId)
        {
        }

        /// <summary>
        /// The message is handed to DspConnection.SendMessageIfReady; nothing here checks whether
        /// it was sent.
        /// </summary>
        public void SendParameter(bool value)
        {
            var updateParameterDspMessage = new UpdateBoolParameterDspMessage(ParameterId.Number, ParameterId.Index, value);
            DspConnection.SendMessageIfReady(updateParameterDspMessage);
        }

        /// <summary>
        /// Any message of another type is only traced. A null message also takes the else branch,
        /// where GetType throws.
        /// </summary>
        public override void ReceiveValue(DspMessage dspMessage)
        {
            var coefficientMessage = dspMessage as ValueBoolParameterDspMessage;
            if(null != coefficientMessage)
            {
                // With no subscribers, the received value is dropped.
                NewValueFromDsp?.Invoke(this, new BoolDspParameterEventArgs(coefficientMessage.State, coefficientMessage.InputValid, coefficientMessage.OutputValid));
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"ReceiveValue: Param {ParameterId} expected message of type {typeof(ValueBoolParameterDspMessage)} but got message of type {dspMessage.GetType()}");
            }
        }

        public event EventHandler<BoolDspParameterEventArgs> NewValueFromDsp;

        /// <summary>
        /// Carries the state together with the validity flags from the base event args.
        /// </summary>
        public class BoolDspParameterEventArgs : DspParameterEventArgs
        {
            public BoolDspParameterEventArgs(bool value, bool inputValid, bool outputValid) 
                : base(inputValid, outputValid)
            {
                Value = value;
            }
            
            public bool Value { get; }

            public override string ToString()
            {
                return $"BoolDspParameterEventArgs[Value:{Value} {base.ToString()}]";
            }
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("BoolDspParameter", SourceLevels.Information);
    }
}
