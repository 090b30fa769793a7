/*
 * Links one integer DSP parameter to the connection. SendParameter builds a ten-byte update
 * message from this parameter's number and index and passes it to the connection. ReceiveValue
 * casts an incoming message to ValueIntParameterDspMessage. On a match, it raises NewValueFromDsp
 * with the value, the initial value, the allowed range and the validity flags; on a mismatch, it
 * logs an error trace.
 */
using System;
using System.Diagnostics;
using PRIRORA.IxmeZo.Connection;
using PRIRORA.IxmeZo.DspMessages;
using PRIRORA.IxmeZo.DspParameterMessages;
using PRIRORA.Severity;

namespace PRIRORA.IxmeZo.DspParameters
{
    public class IntDspParameter : DspParameter
    {
        public IntDspParameter(DspConnection dspConnection, ParameterIdentity parameterId)
            : base(dspConnection, parameterId)
        {
        }

        /// <summary>
        /// The value is sent as given; nothing here checks it against the minimum and maximum the
        /// DSP reports.
        /// </summary>
        public void SendParameter(int value)
        {
            var updateParameterDspMessage = new UpdateIntParameterDspMessage(ParameterId.Number, ParameterId.Index, value);
            DspConnection.SendMessageIfReady(updateParameterDspMessage);
        }

        /// <summary>
        /// The as-cast yields null for any other type. A null message also falls to the else
        /// branch, where GetType throws.
        /// </summary>
        public override void ReceiveValue(DspMessage dspMessage)
        {
            var coefficientMessage = dspMessage as ValueIntParameterDspMessage;
            if(null != coefficientMessage)
            {
                // The message's fields are copied one to one into the event args. If nobody has
                // subscribed, the value is dropped.
                NewValueFromDsp?.Invoke(this, new IntDspParameterEventArgs(coefficientMessage.Value, coefficientMessage.InitialValue, coefficientMessage.MinAllowedValue, coefficientMessage.MaxAllowedValue, coefficientMessage.InputValid, coefficientMessage.OutputValid));
            }
            else
            {
                // The message carries the parameter identity and both type names, so a mismatch
                // can be traced to its source.
                s_trace.TraceEvent(TraceEventType.Error, 0, $"ReceiveValue: Param {ParameterId} expected message of type {typeof(ValueIntParameterDspMessage)} but got message of type {dspMessage.GetType()}");
            }
        }

        public event EventHandler<IntDspParameterEventArgs> NewValueFromDsp;

        /// <summary>
        /// Holds the received integer value, its initial value and its allowed range, with the
        /// validity flags coming from DspParameterEventArgs.
        /// </summary>
        public class IntDspParameterEventArgs : DspParameterEventArgs
        {
            public IntDspParameterEventArgs(int value, int initValue, int minValue, int maxValue, bool inputValid, bool outputValid) 
                : base(inputValid, outputValid)
            {
                Value = value;
                InitialValue = initValue;
                MinAllowedValue = minValue;
                MaxAllowedValue = maxValue;
            }

            public int Value { get; }

            public int InitialValue { get; }

            public int MinAllowedValue { get; }

            public int MaxAllowedValue { get; }

            public override string ToString()
            {
                return $"IntDspParameterEventArgs[Value:{Value} Min Allowed:{MinAllowedValue} Max Allowed:{MaxAllowedValue} Initial Value:{InitialValue} {base.ToString()}]";
            }
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("IntDspParameter", SourceLevels.Information);
    }
}
