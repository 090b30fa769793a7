/*
 * Binds an integer DSP parameter to a knob-style assigner function that is displayed as an
 * integer. DSP reports come in through ParameterOnNewValueFromDsp, which applies range, value,
 * validity and initial value. Local changes go out through UpdateHardware, which sends
 * CurrentIntValue to the DSP. The two share m_dspThreadId so that updates reached on the same
 * thread while a DSP value is being applied are not echoed back. On construction and on each
 * DspHasConnected call, the OnConnectionDataFlow setting chooses whether to push the local value,
 * request the DSP's value, or do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.SimpleControlProtocol.DspParameters;

namespace PRIRORA.SimpleControlProtocol.Assigner
{
    public class ParameterIntGenericFunction : IntRealGenericFunction, IParameterFunction
    {
        private readonly IntDspParameter m_parameter;
        private readonly OnConnectionDataFlow m_onConnectionFlow;
        /// <summary>
        /// Managed id of the thread that is applying a DSP value, or null when none is;
        /// UpdateHardware compares against it to suppress echoes.
        /// </summary>
        private int? m_dspThreadId;
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("ParameterIntGenericFunction", System.Diagnostics.SourceLevels.Information);
        private static readonly RealValueEventArgs s_initOutputLevel = new RealValueEventArgs(0.0);
        /// <summary>
        /// Placeholder output range of -1 to 1, used until the first DSP report replaces it through
        /// SetGroupedMinMax.
        /// </summary>
        private const double DefaultMinOutputLevel = -1.0;
        private const double DefaultMaxOutputLevel = 1.0;
        public event EventHandler ParameterChanged;

        public ParameterIntGenericFunction(IntDspParameter parameter, FunctionId functionId, IReadOnlyList<string> legends,
            GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow) : base(s_initOutputLevel,
            DefaultMinOutputLevel, DefaultMaxOutputLevel)
        {
            SetFunctions(
                new KnobGenericAssignerFunction(functionId, DisplayAs.DisplayAsIntReal, legends?.ToArray(),
                    this,
                    false, ScaleType.Linear, double.NaN, double.NaN, 1.0,
                    DisplayUnits.None),
                GenericFunctionResources.MakeGenericStorage(storageClass, this, functionId.Regularity,
                    GenericStorageProjectItemType.Normal,
                    FileStorageCategory.Misc,
                    AutoSection.NotSet),
                new NoGenericGrouping(this));

            // Starts invalid in both directions, so the function reads as invalid until a DSP
            // report supplies the real validity flags.
            GenericAssignerFunction.SetValidity(false);
            GenericAssignerFunction.SetValidity(InputValidity.Invalid, OutputValidity.Invalid);

            m_parameter = parameter;
            m_onConnectionFlow = onConnectionFlow;
            // m_parameter is assigned and the handler subscribed before SynchroniseDspValue
            // because UpdateHardware and RequestValueFromDsp both use m_parameter.
            m_parameter.NewValueFromDsp += ParameterOnNewValueFromDsp;

            SynchroniseDspValue();
        }

        private void ParameterOnNewValueFromDsp(object sender, IntDspParameter.IntDspParameterEventArgs e)
        {
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "ParameterOnNewValueFromDsp: {0} Got new value [{1}].",
                GenericAssignerFunction.Id, e);
            // The thread is marked before anything changes, so any UpdateHardware reached from the
            // Set calls below returns without sending the value straight back.
            m_dspThreadId = Thread.CurrentThread.ManagedThreadId;
            try
            {
                // Only min and max are given; both extra arguments are null, whereas the linear
                // gain version passes an override point.
                SetGroupedMinMax(e.MinAllowedValue, e.MaxAllowedValue, null, null);
                SetValue(new RealValueEventArgs(e.Value), false, FunctionNewValueOrigin.Other);
                GenericAssignerFunction.SetValidity(e.InputValid ? InputValidity.Valid : InputValidity.Invalid,
                    e.OutputValid ? OutputValidity.Valid : OutputValidity.Invalid);
                SetInitialValue(new RealValueEventArgs(e.InitialValue));
            }
            finally
            {
                // The finally clears the marker even if a Set call throws, so later local changes
                // on this thread are not skipped.
                m_dspThreadId = null;
            }
        }

        protected override void UpdateHardware()
        {
            // Raised before the echo check, so listeners hear of every change that reaches here,
            // including ones that came from the DSP.
            ParameterChanged?.Invoke(this, EventArgs.Empty);

            // Only updates made on the delivering thread while a DSP value is being applied are
            // skipped.
            if ((m_dspThreadId.HasValue) && (m_dspThreadId == Thread.CurrentThread.ManagedThreadId))
            {
                //Someone else has set it in the DSP and we are currently revising our parameters from the new value
                return;
            }

            var intValue = CurrentIntValue;

            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "UpdateHardware: {0} Sends new value [{1}] to the DSP.",
                GenericAssignerFunction.Id, intValue);
            m_parameter.SendParameter(intValue);
        }

        private void SynchroniseDspValue()
        {
            // DoNothing matches neither branch, so nothing is sent or requested.
            if (m_onConnectionFlow == OnConnectionDataFlow.SendOurValueToDsp)
            {
                UpdateHardware();
            }
            else if (m_onConnectionFlow == OnConnectionDataFlow.RequestValueFromDsp)
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "DspHasConnected: {0} Requests current value from the DSP.",
                    GenericAssignerFunction.Id);
                m_parameter.RequestValueFromDsp();
            }
        }

        /// <summary>
        /// Repeats the constructor's synchronisation with the same OnConnectionDataFlow setting
        /// each time the DSP connects.
        /// </summary>
        public void DspHasConnected()
        {
            SynchroniseDspValue();
        }
    }
}
