/*
 * Binds a selection DSP parameter, which is carried as a ushort, to an enum-valued assigner
 * function through two convertors supplied by the caller. ParameterOnNewValueFromDsp maps the
 * DSP's ushort to a TEnum and applies it. UpdateHardware maps the current enum entry back to a
 * ushort and sends it. A value that either convertor cannot map is logged as an error and is not
 * applied or sent. As in the other parameter functions, m_dspThreadId marks the thread applying a
 * DSP value so that changes reached from it are not echoed to the DSP. The interface these classes
 * implement and the connection setting that SynchroniseDspValue consults are declared alongside.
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
    public class ParameterSelectionGenericFunction<TEnum> : EnumGenericFunction<TEnum>, IParameterFunction where TEnum : struct, Enum
    {
        private readonly SelectionDspParameter m_parameter;
        private readonly OnConnectionDataFlow m_onConnectionFlow;
        private int? m_dspThreadId;
        /// <summary>
        /// Returns null for an enum entry that has no DSP value; UpdateHardware then sends nothing.
        /// </summary>
        private Func<TEnum, ushort?> m_enumToUshortConvertor;
        /// <summary>
        /// Returns null for a DSP value that has no matching enum entry; the handler then keeps the
        /// current entry.
        /// </summary>
        private Func<ushort, TEnum?> m_ushortToEnumConvertor;
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("ParameterSelectionGenericFunction", System.Diagnostics.SourceLevels.Information);

        public event EventHandler ParameterChanged;

        /// <summary>
        /// Built by DspParameterStore. Starts at the enum's default entry and invalid until the DSP
        /// reports a value, as the other parameter functions do.
        /// </summary>
        public ParameterSelectionGenericFunction(SelectionDspParameter parameter, FunctionId functionId, IReadOnlyList<string> legends,
            GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow,
            Func<ushort, TEnum?> ushortToEnumConvertor, Func<TEnum, ushort?> enumToUshortConvertor)
            : base(EnumValueEventArgs<TEnum>.GetEnumValueEventArgs(default(TEnum)))
        {
            m_ushortToEnumConvertor = ushortToEnumConvertor;
            m_enumToUshortConvertor = enumToUshortConvertor;
            SetFunctions(
                new EnumGenericAssignerFunction<TEnum>(functionId, legends?.ToArray(), this),
                GenericFunctionResources.MakeGenericStorage(storageClass, this, functionId.Regularity),
                new NoGenericGrouping(this));

            GenericAssignerFunction.SetValidity(false);
            GenericAssignerFunction.SetValidity(InputValidity.Invalid, OutputValidity.Invalid);

            m_parameter = parameter;
            m_onConnectionFlow = onConnectionFlow;
            // m_parameter is assigned and the handler subscribed before SynchroniseDspValue, which
            // may call UpdateHardware or RequestValueFromDsp on it.
            m_parameter.NewValueFromDsp += ParameterOnNewValueFromDsp;
            SynchroniseDspValue();
        }

        private void ParameterOnNewValueFromDsp(object sender, SelectionDspParameter.SelectionDspParameterEventArgs e)
        {
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "ParameterOnNewValueFromDsp: {0} Got new value [{1}].",
                GenericAssignerFunction.Id, e);
            m_dspThreadId = Thread.CurrentThread.ManagedThreadId;

            // The convertors come from the constructor and are called without a null check.
            var enumValue = m_ushortToEnumConvertor(e.Value);
            // On a failed mapping the current entry is kept, but the validity flags below are
            // applied either way.
            if (enumValue == null)
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, "ParameterOnNewValueFromDsp: Couldn't convert {0} to enum value",
                    e.Value);
            }
            else
            {
                // Unlike the int and gain versions, no range or initial value is set; only the
                // entry and the validity come from the DSP.
                var enumParameter = EnumValueEventArgs<TEnum>.GetEnumValueEventArgs(enumValue.Value);
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "ParameterOnNewValueFromDsp: {0} SetValue to [{1}].",
                    GenericAssignerFunction.Id, enumParameter);

                SetValue(enumParameter, false, FunctionNewValueOrigin.Other);
            }

            GenericAssignerFunction.SetValidity(e.InputValid ? InputValidity.Valid : InputValidity.Invalid,
                e.OutputValid ? OutputValidity.Valid : OutputValidity.Invalid);
            m_dspThreadId = null;
        }

        protected override void UpdateHardware()
        {
            // Raised before both the echo check and the conversion, so listeners are notified even
            // when nothing is sent.
            ParameterChanged?.Invoke(this, EventArgs.Empty);

            if ((m_dspThreadId.HasValue) && (m_dspThreadId == Thread.CurrentThread.ManagedThreadId))
            {
                //Someone else has set it in the DSP and we are currently revising our parameters from the new value
                return;
            }

            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "UpdateHardware: {0} Has new value [{1}] to send to the DSP.",
                GenericAssignerFunction.Id, CurrentEnumValue.EnumValue);

            var enumValue = CurrentEnumValue.EnumValue;
            var value = m_enumToUshortConvertor(enumValue);
            // A null result means the entry has no DSP value, so only an error is logged.
            if (value != null)
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "UpdateHardware: {0} Sends new value [{1}] to the DSP.",
                    GenericAssignerFunction.Id, value);
                m_parameter.SendParameter(value.Value);
            }
            else
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, "UpdateHardware: Failed to find DSP value for enum entry {0}",
                    enumValue);
            }
        }

        private void SynchroniseDspValue()
        {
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

    /// <summary>
    /// The common surface of the parameter functions: DspHasConnected reruns their connection
    /// synchronisation, and ParameterChanged fires whenever UpdateHardware runs.
    /// </summary>
    internal interface IParameterFunction
    {
        void DspHasConnected();
        event EventHandler ParameterChanged;
    }

    /// <summary>
    /// Chooses what SynchroniseDspValue does on construction and on each DSP connection.
    /// </summary>
    public enum OnConnectionDataFlow
    {
        /// <summary>
        /// Matches neither branch of SynchroniseDspValue, so nothing is sent or requested.
        /// </summary>
        DoNothing,
        /// <summary>
        /// Asks the DSP for its current value through RequestValueFromDsp.
        /// </summary>
        RequestValueFromDsp,
        /// <summary>
        /// Pushes the local value by calling UpdateHardware directly.
        /// </summary>
        SendOurValueToDsp
    }
}
