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
    /// Binds an integer DSP parameter to a knob, taking range, value, validity and initial value
    /// from the DSP.
    /// </summary>
    public class ParameterIntGenericFunction : IntRealGenericFunction, IParameterFunction {
        private readonly IntDspParameter m_parameter;
        private readonly OnConnectionDataFlow m_onConnectionFlow;
        private int? m_dspThreadId;

        public event EventHandler ParameterChanged;

        private static readonly RealValueEventArgs s_initOutputLevel = new RealValueEventArgs(0d);

        /// <summary>
        /// Placeholder range of -1 to 1 until the DSP reports real limits in
        /// ParameterOnNewValueFromDsp.
        /// </summary>
        private const double DefaultMinOutputLevel = -1d;
        private const double DefaultMaxOutputLevel = 1d;

        public ParameterIntGenericFunction(IntDspParameter parameter, FunctionId functionId			  , string[] legends,
										   GenericFunctionStorageClass storageClass
										  , OnConnectionDataFlow onConnectionFlow)
            : base(initOutputLevel: s_initOutputLevel,
                   minOutputLevel: DefaultMinOutputLevel, maxOutputLevel: DefaultMaxOutputLevel,
                   scopeMinOutputLevel: double.NaN, scopeMaxOutputLevel: double.NaN, immutable: true
                   ) {

            SetFunctions(new KnobGenericAssignerFunction(functionId, DisplayAs.Base, legends, this),
                GenericFunctionResources.MakeGenericStorage(storageClass, this, functionId.Regularity),
                new NoGenericGrouping(this)
            );
			// Both calls leave input and output invalid until the DSP reports flags.
			GenericAssignerFunction.SetValidity(false);
            GenericAssignerFunction.SetValidity(InputValidity.InputInvalid, OutputValidity.OutputInvalid);

            m_parameter = parameter;
            m_onConnectionFlow = onConnectionFlow;

            m_parameter.NewValueFromDsp += ParameterOnNewValueFromDsp;

            SynchroniseDspValue();
        }

        /// <summary>
        /// Process value and flags coming from the DSP, translate to and update control.
        /// </summary>
        /// <param name="sender">Which parameter instance sent the new data.</param>
        /// <param name="e">New data - value and validity flags.</param>
        private void ParameterOnNewValueFromDsp(object sender, IntDspParameter.IntDspParameterEventArgs e) {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "ParameterOnNewValueFromDsp: {0} Got new value [{1}].", GenericAssignerFunction.Id, e);

            // Set first so that SetValue and the calls after it, on this thread, do not send the
            // value back to the DSP.
            m_dspThreadId = Thread.CurrentThread.ManagedThreadId;

            // Limits are set before the value so the new value is not clamped to the previous
            // range.
            SetGroupedMinMax(e.MinAllowedValue, e.MaxAllowedValue);
            SetValue(new RealValueEventArgs(e.Value), synchronize: false);
            GenericAssignerFunction.SetValidity(
                inputValid: e.InputValid ? InputValidity.InputOk : InputValidity.InputInvalid,
                outputValid: e.OutputValid ? OutputValidity.OutputOk : OutputValidity.OutputInvalid
            );

            // The DSP also supplies the reset value, which replaces the zero used at construction.
            SetInitialValue(new RealValueEventArgs(e.InitialValue));
            m_dspThreadId = null;
        }

        protected override void UpdateHardware() {
            // send our value to the hardware, but ONLY if the change doesn't originate from the DSP (otherwise this creates an infinite loop)
            // a) fire ParameterChanged event
            ParameterChanged?.Invoke(this, EventArgs.Empty);
            // b) send to DSP (if it's a change from somehwere the IntFunction doesn't know about)
            if ((m_dspThreadId ?? 0) != Thread.CurrentThread.ManagedThreadId) {
                int val = CurrentIntValue;
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "UpdateHardware: {0} Sends new value [{1}] to the DSP.", GenericAssignerFunction.Id, val);
                m_parameter.SendParameter(val);
            }
        }

        /// <summary>
        /// If required, send/request our value last known to us.
        /// This will ensure the value after boot matches between GUI and DSP.
        /// </summary>
        private void SynchroniseDspValue() {
            // Send mode pushes the current value, which before any DSP data is the initial zero.
            if (m_onConnectionFlow == OnConnectionDataFlow.SendOurValueToDsp) {
                UpdateHardware();
            } else if (m_onConnectionFlow == OnConnectionDataFlow.RequestValueFromDsp) {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "DspHasConnected: {0} Requests current value from the DSP.", GenericAssignerFunction.Id);
                m_parameter.RequestValueFromDsp();
            }
        }

        /// <summary>
        /// Re-runs synchronisation on every reconnect.
        /// </summary>
        public void DspHasConnected() {
            SynchroniseDspValue();
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(ParameterIntGenericFunction), SourceLevels.Information);
    }
}
