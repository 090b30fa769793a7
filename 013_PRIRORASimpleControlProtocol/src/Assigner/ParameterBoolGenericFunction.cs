/*
 * Keeps a bool generic function and a BoolDspParameter in step in both directions. Values from the
 * DSP arrive through NewValueFromDsp and are applied with SetValue. While that happens, the
 * handling thread's id is recorded so UpdateHardware does not echo the value back. Local changes
 * reach UpdateHardware, which raises ParameterChanged and sends the value to the DSP. On
 * construction and on each DspHasConnected call, the OnConnectionDataFlow choice decides whether
 * our value is pushed or the DSP's value is requested. Validity starts false and then follows the
 * flags carried by each DSP update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.SimpleControlProtocol.DspParameters;

namespace PRIRORA.SimpleControlProtocol.Assigner
{
    public class ParameterBoolGenericFunction : BoolGenericFunction, IParameterFunction
    {
        private readonly BoolDspParameter m_parameter;
        private readonly OnConnectionDataFlow m_onConnectionFlow;
        /// <summary>
        /// Holds a managed thread id only while a DSP value is being applied, and is null the rest
        /// of the time.
        /// </summary>
        private int? m_dspThreadId;

        public ParameterBoolGenericFunction(BoolDspParameter parameter, 
            FunctionId functionId, 
            BoolValueEventArgs initValue, 
            IReadOnlyList<string> legends, 
            GenericFunctionStorageClass storageClass, 
            OnConnectionDataFlow onConnectionFlow)
            : base(initValue, true)
        {
            SetFunctions(
                new SwitchGenericAssignerFunction(functionId, legends?.ToArray(), this),
                GenericFunctionResources.MakeGenericStorage(storageClass, this, functionId.Regularity),
                new NoGenericGrouping(this));

            // Stays invalid until the DSP reports a value together with its validity flags.
            GenericAssignerFunction.SetValidity(false);

            m_parameter = parameter;
            m_onConnectionFlow = onConnectionFlow;
            // Subscribed before SynchroniseDspValue, so the handler is attached before any value
            // request goes out.
            m_parameter.NewValueFromDsp += ParameterOnNewValueFromDsp;
            SynchroniseDspValue();
        }

        private void ParameterOnNewValueFromDsp(object sender, BoolDspParameter.BoolDspParameterEventArgs e)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "ParameterOnNewValueFromDsp: {0} Got new value [{1}].", GenericAssignerFunction.Id, e);

            // Set thread ID to indicate that any updates to the hardware (UI thread?) should not be sent to the DSP.
            m_dspThreadId = Thread.CurrentThread.ManagedThreadId;
            try
            {
                SetValue(BoolValueEventArgs.GetBoolValueEventArgs(e.Value), false, FunctionNewValueOrigin.Local);
            }
            finally
            {
                // Cleared in finally, so an exception from SetValue cannot leave later changes on
                // this thread suppressed.
                m_dspThreadId = null;
            }
            // Validity is applied after the value, with each bool flag mapped to Valid or Invalid.
            GenericAssignerFunction.SetValidity(e.InputValid ? InputValidity.Valid : InputValidity.Invalid, e.OutputValid ? OutputValidity.Valid : OutputValidity.Invalid);
        }

        protected override void UpdateHardware()
        {
            // Sync this value to the Assigner
            ParameterChanged?.Invoke(this, EventArgs.Empty);

            // Only a call on the thread that is applying the DSP value is suppressed; a local
            // change on another thread during that window is still sent.
            if (m_dspThreadId.HasValue && (m_dspThreadId.Value == Thread.CurrentThread.ManagedThreadId))
            {
                // I originated from the DSP, no need to send set command back to DSP!
                return;
            }

            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"UpdateHardware: {GenericAssignerFunction.Id} Sends new value [{CurrentBoolValue.BoolValue}] to the DSP.");
            m_parameter.SendParameter(CurrentBoolValue.BoolValue);
        }

        private void SynchroniseDspValue()
        {
            // Any other OnConnectionDataFlow value leaves both sides untouched.
            if (m_onConnectionFlow == OnConnectionDataFlow.SendOurValueToDsp)
            {
                // Send our value to the DSP.
                UpdateHardware();
            }
            else if (m_onConnectionFlow == OnConnectionDataFlow.RequestValueFromDsp)
            {
                // Query the DSP for it's value. We'll keep our current value until we receive a response.
                s_trace.TraceEvent(TraceEventType.Verbose, 0, $"DspHasConnected: {GenericAssignerFunction.Id} Requests current value from the DSP.");
                m_parameter.RequestValueFromDsp();
            }
        }

        /// <summary>
        /// Called from outside when the DSP connects again, and repeats the synchronisation done in
        /// the constructor.
        /// </summary>
        public void DspHasConnected()
        {
            SynchroniseDspValue();
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(ParameterBoolGenericFunction), SourceLevels.Information);
        public event EventHandler ParameterChanged;
    }
}
