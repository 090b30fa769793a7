namespace PRIRORA.IxmeZo.Assigner {
    using System;
    using System.Diagnostics;
    using System.Threading;
    using AssignerLib;
    using DspParameters;
    using GenericFunctionLib;
    using Network;
    using NetworkTypes;
    using Severity;

    /// <summary>
    /// Relates a specific BoolDspParameter to an AssignerFunction.
    /// DSP values (BoolDspParameter and BoolValueEventArgs) are translated to and from UI stuff (VarBoolMeter and BoolValueEventArgs).
    /// </summary>
    public class ParameterBoolGenericFunction : BoolGenericFunction, IParameterFunction {
        private readonly BoolDspParameter m_parameter;
        private readonly OnConnectionDataFlow m_onConnectionFlow;
        /// <summary>
        /// Managed thread id that is delivering a DSP value, else null; UpdateHardware compares
        /// against it to tell echoed DSP changes from local ones.
        /// </summary>
        private int? m_dspThreadId;

        public event EventHandler ParameterChanged;

        public ParameterBoolGenericFunction(BoolDspParameter parameter, FunctionId functionId, BoolValueEventArgs initValue, string[] legends, GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow)
            : base(initValue: initValue, immutable: true) {

            SetFunctions(new SwitchGenericAssignerFunction(functionId, legends, this),
                GenericFunctionResources.MakeGenericStorage(storageClass, this, functionId.Regularity),
                new NoGenericGrouping(this)
            );
            // Input stays invalid until the DSP first reports its value and flags.
            GenericAssignerFunction.SetValidity(inputValid: false);

            m_parameter = parameter;
            m_onConnectionFlow = onConnectionFlow;

            m_parameter.NewValueFromDsp += ParameterOnNewValueFromDsp;

            SynchroniseDspValue();
        }

        private void ParameterOnNewValueFromDsp(object sender, BoolDspParameter.BoolDspParameterEventArgs e) {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "ParameterOnNewValueFromDsp: {0} Got new value [{1}].", GenericAssignerFunction.Id, e);

            // Record the thread before SetValue, since that call can reach UpdateHardware on this
            // same thread and must not echo the value back.
            m_dspThreadId = Thread.CurrentThread.ManagedThreadId;

            // synchronize false keeps this DSP-origin value from being treated as a fresh local
            // change.
            SetValue(BoolValueEventArgs.GetBoolValueEventArgs(e.Value), synchronize: false);
            GenericAssignerFunction.SetValidity(
                inputValid: e.InputValid ? InputValidity.InputOk : InputValidity.InputInvalid,
                outputValid: e.OutputValid ? OutputValidity.OutputOk : OutputValidity.OutputInvalid);
            m_dspThreadId = null;
        }

        /// <summary>
        /// ParameterChanged always fires; only sending is suppressed. While no DSP value is being
        /// applied the id is treated as 0, so every call sends.
        /// </summary>
        protected override void UpdateHardware() {
            // send our value to the hardware, but ONLY if the change doesn't originate from the DSP (otherwise this creates an infinite loop)
            // a) fire ParameterChanged event
            ParameterChanged?.Invoke(this, EventArgs.Empty);
            // b) send to DSP (if it's a change from somehwere the BoolFunction doesn't know about)
            if ((m_dspThreadId ?? 0) != Thread.CurrentThread.ManagedThreadId) {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "UpdateHardware: {0} Sends new value [{1}] to the DSP.", GenericAssignerFunction.Id, CurrentBoolValue.BoolValue);
                m_parameter.SendParameter(CurrentBoolValue.BoolValue);
            }
        }

        /// <summary>
        /// If required, send/request our value last known to us.
        /// This will ensure the value after boot matches between GUI and DSP.
        /// </summary>
        private void SynchroniseDspValue() {
            // SendOurValueToDsp pushes the stored value; RequestValueFromDsp waits for the DSP
            // reply through ParameterOnNewValueFromDsp. Any other mode does nothing.
            if (m_onConnectionFlow == OnConnectionDataFlow.SendOurValueToDsp) {
                UpdateHardware();
            } else if (m_onConnectionFlow == OnConnectionDataFlow.RequestValueFromDsp) {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "DspHasConnected: {0} Requests current value from the DSP.", GenericAssignerFunction.Id);
                m_parameter.RequestValueFromDsp();
            }
        }

        /// <summary>
        /// Called on each reconnect to redo the same synchronisation as at construction.
        /// </summary>
        public void DspHasConnected() {
            SynchroniseDspValue();
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(ParameterBoolGenericFunction), SourceLevels.Information);
    }
}
