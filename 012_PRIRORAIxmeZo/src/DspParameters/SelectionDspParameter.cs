/*
 * Links one selection DSP parameter to the connection. SendParameter wraps a ushort choice in an
 * eight-byte update message for this parameter's number and index. ReceiveValue accepts only
 * ValueSelectionParameterDspMessage: it raises NewValueFromDsp with the selection and the validity
 * flags, and traces any other message type as an error.
 */
using System;
using System.Diagnostics;
using PRIRORA.IxmeZo.Connection;
using PRIRORA.IxmeZo.DspMessages;
using PRIRORA.IxmeZo.DspParameterMessages;
using PRIRORA.Severity;

namespace PRIRORA.IxmeZo.DspParameters
{
    public class SelectionDspParameter : DspParameter
    {
        public SelectionDspParameter(DspConnection dspConnection, ParameterIdentity coefficientId)
            : base(dspConnection, coefficientId)
        {
        }

        /// <summary>
        /// The selection is sent unchecked, and delivery is left to
        /// DspConnection.SendMessageIfReady.
        /// </summary>
        public void SendParameter(ushort value)
        {
            var updateParameterDspMessage = new UpdateSelectionParameterDspMessage(ParameterId.Number, ParameterId.Index, value);
            DspConnection.SendMessageIfReady(updateParameterDspMessage);
        }

        /// <summary>
        /// The as-cast turns a mismatched type into null. A null message also reaches the else
        /// branch, where GetType throws.
        /// </summary>
        public override void ReceiveValue(DspMessage dspMessage)
        {
            var coefficientMessage = dspMessage as ValueSelectionParameterDspMessage;
            if(null != coefficientMessage)
            {
                // The event is raised only when there are subscribers; otherwise the received
                // selection is discarded.
                NewValueFromDsp?.Invoke(this, new SelectionDspParameterEventArgs(coefficientMessage.Selection, coefficientMessage.InputValid, coefficientMessage.OutputValid));
            }
            else
            {
                // Includes the parameter identity and both type names so that a mismatched reply
                // can be traced.
                s_trace.TraceEvent(TraceEventType.Error, 0, $"ReceiveValue: Parameter {ParameterId} Expected message of type {typeof(ValueSelectionParameterDspMessage)} but got message of type {dspMessage.GetType()}");
            }
        }

        public event EventHandler<SelectionDspParameterEventArgs> NewValueFromDsp;

        /// <summary>
        /// Carries the received ushort selection, with the validity flags from
        /// DspParameterEventArgs.
        /// </summary>
        public class SelectionDspParameterEventArgs : DspParameterEventArgs
        {
            public SelectionDspParameterEventArgs(ushort value, bool inputValid, bool outputValid) 
                : base(inputValid, outputValid)
            {
                Value = value;
            }
            
            public ushort Value { get; }

            public override string ToString()
            {
                return $"SelectionDspParameterEventArgs[Value:{Value} {base.ToString()}]";
            }
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SelectionDspParameter", SourceLevels.Information);
    }
}
