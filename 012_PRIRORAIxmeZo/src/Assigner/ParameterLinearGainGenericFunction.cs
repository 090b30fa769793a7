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
    /// Relates a specific LinearGainDspParameter to an AssignerFunction.
    /// DSP values (LinearGainDspParameter) are translated to and from UI stuff (VarFloatMeter).
    /// </summary>
    public class ParameterLinearGainGenericFunction : RealGenericFunction, IParameterFunction {
        /// <summary>
        /// Binds a linear gain DSP parameter to a knob that works in decibels, converting both
        /// ways.
        /// </summary>
        private readonly LinearGainDspParameter m_parameter;
        private readonly OnConnectionDataFlow m_onConnectionFlow;
        private int? m_dspThreadId;

        public event EventHandler ParameterChanged;

        private static readonly RealValueEventArgs s_initOutputLevel = new RealValueEventArgs(0d);

        /// <summary>
        /// Narrow placeholder range in dB until the DSP reports its limits.
        /// </summary>
        private const double DefaultMinOutputLevel = -0.1d;
        private const double DefaultMaxOutputLevel = 0.1d;

        private readonly bool m_convertLinearGainTodB;

        /// <summary>
        /// Amplitude dB: 0 dB gives 1.0, -6 dB about 0.501, -20 dB gives 0.1.
        /// </summary>
        public static double DBToLinearGain(double dbValue) => Math.Pow(10, dbValue / 20);
        /// <summary>
        /// Inverse of DBToLinearGain: gain 0.5 gives about -6.02 dB. Gain 0 gives negative infinity
        /// and negative gain gives NaN.
        /// </summary>
        public static double LinearGainTodB(double linearGain) => 20 * Math.Log10(linearGain);

        public ParameterLinearGainGenericFunction(LinearGainDspParameter parameter, FunctionId functionId, string[] legends,
										          GenericFunctionStorageClass storageClass
										         , OnConnectionDataFlow onConnectionFlow)
            : base(initOutputLevel: s_initOutputLevel,
                   minOutputLevel: DefaultMinOutputLevel, maxOutputLevel: DefaultMaxOutputLevel,
                   scopeMinOutputLevel: double.NaN, scopeMaxOutputLevel: double.NaN, immutable: true
                   ) {
            // Always true here, so every value crossing to or from the DSP is converted.
            m_convertLinearGainTodB = true;

            SetFunctions(new KnobGenericAssignerFunction(functionId, DisplayAs.Hex8, legends, this),
                GenericFunctionResources.MakeGenericStorage(storageClass, this, functionId.Regularity),
                new NoGenericGrouping(this)
            );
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
        private void ParameterOnNewValueFromDsp(object sender, LinearGainDspParameter.LinearGainDspParameterEventArgs e) {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "ParameterOnNewValueFromDsp: {0} Got new value [{1}].", GenericAssignerFunction.Id, e);

            // Recorded before SetValue so the dB value set below is not converted back and sent to
            // the DSP.
            m_dspThreadId = Thread.CurrentThread.ManagedThreadId;

            var targetModelValue = m_convertLinearGainTodB ? LinearGainTodB(e.Value) : e.Value;
            var mappedMin = m_convertLinearGainTodB ? LinearGainTodB(e.MinAllowedValue) : e.MinAllowedValue;
            var mappedMax = m_convertLinearGainTodB ? LinearGainTodB(e.MaxAllowedValue) : e.MaxAllowedValue;
            var mappedInitialValue = m_convertLinearGainTodB ? LinearGainTodB(e.InitialValue) : e.InitialValue;
            // A minimum gain of 0 maps to negative infinity dB, and the scope is then cut at -85
            // dB, e.g. a min of 0.00001 (-100 dB) shows from -85 dB. Above -85 dB there is no
            // cut-off.
            var scopeCutOff = m_convertLinearGainTodB && mappedMin < -85d ? -85d : double.NaN;

            // Range is set before the value so it is not clamped to the placeholder range.
            SetGroupedMinMax(min: mappedMin, max: mappedMax, scopeMin: scopeCutOff);

            SetValue(new RealValueEventArgs(targetModelValue), synchronize: false);
            GenericAssignerFunction.SetValidity(
                inputValid: e.InputValid ? InputValidity.InputOk : InputValidity.InputInvalid,
                outputValid: e.OutputValid ? OutputValidity.OutputOk : OutputValidity.OutputInvalid);

            // The initial value is converted to dB like the others so a reset gives the DSP's
            // initial gain.
            SetInitialValue(new RealValueEventArgs(mappedInitialValue));
            m_dspThreadId = null;
        }

        protected override void UpdateHardware() {
            // send our value to the hardware, but ONLY if the change doesn't originate from the DSP (otherwise this creates an infinite loop)
            // a) fire ParameterChanged event
            ParameterChanged?.Invoke(this, EventArgs.Empty);
            // b) send to DSP (if it's a change from somehwere the RealFunction doesn't know about)
            if ((m_dspThreadId ?? 0) != Thread.CurrentThread.ManagedThreadId) {
                // The knob holds dB; the DSP gets linear gain, so -20 dB is sent as 0.1. The trace
                // shows the dB value, not what is sent.
                var val = m_convertLinearGainTodB ? DBToLinearGain(CurrentRealValue.RealValue) : CurrentRealValue.RealValue;
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "UpdateHardware: {0} Sends new value [{1}] to the DSP.", GenericAssignerFunction.Id, CurrentRealValue.RealValue);
                m_parameter.SendParameter(val);
            }
        }

        /// <summary>
        /// If required, send/request our value last known to us.
        /// This will ensure the value after boot matches between GUI and DSP.
        /// </summary>
        private void SynchroniseDspValue() {
            // In send mode before any DSP data the value is 0 dB, which is sent as linear gain
            // 1.0.
            if (m_onConnectionFlow == OnConnectionDataFlow.SendOurValueToDsp) {
                UpdateHardware();
            } else if (m_onConnectionFlow == OnConnectionDataFlow.RequestValueFromDsp) {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "DspHasConnected: {0} Requests current value from the DSP.", GenericAssignerFunction.Id);
                m_parameter.RequestValueFromDsp();
            }
        }

        public void DspHasConnected() {
            SynchroniseDspValue();
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(ParameterLinearGainGenericFunction), SourceLevels.Information);
    }
}
