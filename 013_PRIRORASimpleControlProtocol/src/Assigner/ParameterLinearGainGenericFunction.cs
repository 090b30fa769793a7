/*
 * Binds a linear gain DSP parameter to a knob displayed as gain; the knob holds its value in dB
 * while the DSP works in linear gain. DSP reports arrive in ParameterOnNewValueFromDsp, which
 * converts the value, the limits and the initial value to dB and applies them. Local changes leave
 * through UpdateHardware, which converts the current dB value back to linear before sending it.
 * m_dspThreadId is set only while a report is being applied, so UpdateHardware can skip resending
 * a DSP value on that thread. The constructor and DspHasConnected share SynchroniseDspValue to
 * push or request the value, as OnConnectionDataFlow says.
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
    public class ParameterLinearGainGenericFunction : RealGenericFunction, IParameterFunction
    {
        private readonly LinearGainDspParameter m_parameter;
        private readonly OnConnectionDataFlow m_onConnectionFlow;
        private int? m_dspThreadId;
        /// <summary>
        /// Readonly and set to true in the constructor, so DSP values are converted to dB on the
        /// way in and back to linear on the way out.
        /// </summary>
        private readonly bool m_convertLinearGainTodB;
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("ParameterLinearGainGenericFunction", System.Diagnostics.SourceLevels.Information);
        private static readonly RealValueEventArgs s_initOutputLevel = new RealValueEventArgs(0.0);
        /// <summary>
        /// Placeholder range of -0.1 to 0.1, in force until the first DSP report supplies real
        /// limits.
        /// </summary>
        private const double DefaultMinOutputLevel = -0.1;
        private const double DefaultMaxOutputLevel = 0.1;
        public event EventHandler ParameterChanged;

        public ParameterLinearGainGenericFunction(LinearGainDspParameter parameter, FunctionId functionId, IReadOnlyList<string> legends,
            GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow) : base(s_initOutputLevel,
            DefaultMinOutputLevel, DefaultMaxOutputLevel)
        {
            m_convertLinearGainTodB = true;
            SetFunctions(
                new KnobGenericAssignerFunction(functionId, DisplayAs.DisplayAsGain, legends?.ToArray(),
                    this,
                    false, ScaleType.Linear, double.NaN, double.NaN, 1.0,
                    DisplayUnits.None),
                GenericFunctionResources.MakeGenericStorage(storageClass, this, functionId.Regularity,
                    GenericStorageProjectItemType.Normal,
                    FileStorageCategory.Misc,
                    AutoSection.NotSet),
                new NoGenericGrouping(this));

            GenericAssignerFunction.SetValidity(false);
            GenericAssignerFunction.SetValidity(InputValidity.Invalid, OutputValidity.Invalid);

            m_parameter = parameter;
            m_onConnectionFlow = onConnectionFlow;
            // m_parameter is assigned and the handler subscribed before SynchroniseDspValue, since
            // both of its branches go through m_parameter.
            m_parameter.NewValueFromDsp += ParameterOnNewValueFromDsp;

            SynchroniseDspValue();
        }

        /// <summary>
        /// Inverse of LinearGainTodB, computed as 10 to the power dB/20: -6 dB gives 10^-0.3, about
        /// 0.501, and 0 dB gives 1.0.
        /// </summary>
        public static double DBToLinearGain(double dbValue)
        {
            var linearGain = Math.Pow(10, dbValue / 20);
            return linearGain;
        }
        
        /// <summary>
        /// Computed as 20 times log10 of the gain: 0.5 gives about -6.02 dB and 1.0 gives 0.
        /// Math.Log10 returns negative infinity for 0 and NaN for negative input, and these pass
        /// through unchanged.
        /// </summary>
        public static double LinearGainTodB(double linearGain)
        {
            var dbValue = 20 * Math.Log10(linearGain);
            return dbValue;
        }

        private void ParameterOnNewValueFromDsp(object sender, LinearGainDspParameter.LinearGainDspParameterEventArgs e)
        {
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "ParameterOnNewValueFromDsp: {0} Got new value [{1}].",
                GenericAssignerFunction.Id, e);
            // Marks this thread so that UpdateHardware calls reached from the Set calls below do
            // not send the value back to the DSP.
            m_dspThreadId = Thread.CurrentThread.ManagedThreadId;

            var currentValue = m_convertLinearGainTodB ? LinearGainTodB(e.Value) : e.Value;
            var minAllowedValue = m_convertLinearGainTodB ? LinearGainTodB(e.MinAllowedValue) : e.MinAllowedValue;
            var maxAllowedValue = m_convertLinearGainTodB ? LinearGainTodB(e.MaxAllowedValue) : e.MaxAllowedValue;
            // All four DSP values are converted the same way, so the limits, the value and the
            // default stay in one unit.
            var defaultValue = m_convertLinearGainTodB ? LinearGainTodB(e.InitialValue) : e.InitialValue;

            // With conversion on and a minimum below -85 dB, -85 is passed as the override point;
            // otherwise NaN is passed. A DSP minimum of linear 0 becomes negative infinity dB and
            // gets -85, while a minimum of 0.001 becomes -60 dB and gets NaN.
            var overridePoint = m_convertLinearGainTodB && minAllowedValue < -85.0 ? -85.0 : double.NaN;
            SetGroupedMinMax(minAllowedValue, maxAllowedValue, overridePoint);
            SetValue(new RealValueEventArgs(currentValue), false, FunctionNewValueOrigin.Other);
            GenericAssignerFunction.SetValidity(e.InputValid ? InputValidity.Valid : InputValidity.Invalid,
                e.OutputValid ? OutputValidity.Valid : OutputValidity.Invalid);
            SetInitialValue(new RealValueEventArgs(defaultValue));
            // Clearing the marker lets later local changes on this thread reach the DSP again.
            m_dspThreadId = null;
        }

        protected override void UpdateHardware()
        {
            // Raised before the echo check, so listeners are told of DSP-originated changes as
            // well as local ones.
            ParameterChanged?.Invoke(this, EventArgs.Empty);

            if ((m_dspThreadId.HasValue) && (m_dspThreadId == Thread.CurrentThread.ManagedThreadId))
            {
                //Someone else has set it in the DSP and we are currently revising our parameters from the new value
                return;
            }

            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "UpdateHardware: {0} Sends new value [{1}] to the DSP.",
                GenericAssignerFunction.Id, CurrentRealValue.RealValue);

            // The knob holds dB, so the value is converted back before sending: a knob value of
            // -20 dB sends 0.1.
            var linearValue = m_convertLinearGainTodB ? DBToLinearGain(CurrentRealValue.RealValue) : CurrentRealValue.RealValue;
            m_parameter.SendParameter(linearValue);
        }

        private void SynchroniseDspValue()
        {
            // DoNothing matches neither branch, so connection leaves both sides alone.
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

        public void DspHasConnected()
        {
            SynchroniseDspValue();
        }
    }
}
