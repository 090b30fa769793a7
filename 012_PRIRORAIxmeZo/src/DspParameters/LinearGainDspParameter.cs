/*
 * Links one linear gain DSP parameter to the connection. SendParameter passes a double to
 * UpdateLinearGainParameterDspMessage, which converts it to the unsigned Q-format word that goes
 * on the wire. ReceiveValue takes the already decoded doubles from
 * ValueLinearGainParameterDspMessage and raises NewValueFromDsp. Any other message type only gets
 * an error trace.
 */
using System;
using System.Diagnostics;
using PRIRORA.IxmeZo.Connection;
using PRIRORA.IxmeZo.DspMessages;
using PRIRORA.IxmeZo.DspParameterMessages;
using PRIRORA.Severity;

namespace PRIRORA.IxmeZo.DspParameters
{
    public class LinearGainDspParameter : DspParameter
    {
        public LinearGainDspParameter(DspConnection dspConnection, ParameterIdentity parameterId)
            : base(dspConnection, parameterId)
        {
        }

        /// <summary>
        /// Scaling happens inside the message constructor, so the caller passes a plain linear
        /// gain. The connection decides whether the message goes out.
        /// </summary>
        public void SendParameter(double value)
        {
            var updateParameterDspMessage = new UpdateLinearGainParameterDspMessage(ParameterId.Number, ParameterId.Index, value);
            DspConnection.SendMessageIfReady(updateParameterDspMessage);
        }

        /// <summary>
        /// The pattern match both tests the type and binds the variable. A null message fails the
        /// match and reaches the else branch, where GetType throws.
        /// </summary>
        public override void ReceiveValue(DspMessage dspMessage)
        {
            if(dspMessage is ValueLinearGainParameterDspMessage linearGainMessage)
            {
                // The doubles are passed on unchanged: the value, the initial value, the minimum
                // and maximum, and the two flags. If nothing subscribes, the event does not fire
                // and the value is lost.
                NewValueFromDsp?.Invoke(this, new LinearGainDspParameterEventArgs(linearGainMessage.Value, linearGainMessage.InitialValue, linearGainMessage.MinAllowedValue, linearGainMessage.MaxAllowedValue, linearGainMessage.InputValid, linearGainMessage.OutputValid));
            }
            else
            {
                // Only a trace is written; no event is raised for a mismatched message.
                s_trace.TraceEvent(TraceEventType.Error, 0, $"ReceiveValue: Param {ParameterId} expected message of type {typeof(ValueLinearGainParameterDspMessage)} but got message of type {dspMessage.GetType()}");
            }
        }

        public event EventHandler<LinearGainDspParameterEventArgs> NewValueFromDsp;
     
        /// <summary>
        /// Holds the decoded gain, its initial value and its allowed range as doubles, plus the
        /// validity flags from the base class.
        /// </summary>
        public class LinearGainDspParameterEventArgs : DspParameterEventArgs
        {
            public LinearGainDspParameterEventArgs(double value, double initValue, double minValue, double maxValue, bool inputValid,
                bool outputValid) 
                : base(inputValid, outputValid)
            {
                Value = value;
                InitialValue = initValue;
                MinAllowedValue = minValue;
                MaxAllowedValue = maxValue;
            }

            public double Value { get; }

            public double InitialValue { get; }

            public double MinAllowedValue { get; }

            public double MaxAllowedValue { get; }

            public override string ToString()
            {
                return $"LinearGainDspParameterEventArgs[Value:{Value} Min Allowed:{MinAllowedValue} Max Allowed:{MaxAllowedValue} Initial Value:{InitialValue} {base.ToString()}]";
            }
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("LinearGainDspParameter", SourceLevels.Information);
        
    }
}
