/*
 * Keeps one DspParameter, and at most one function, for each parameter number and index on a
 * DspConnection. Parameters are created lazily by GetParameterInfo the first time any caller asks
 * for an identity, and a Create method then attaches the function for that parameter. Incoming
 * parameter value messages are routed by their number and index to the stored parameter, and each
 * time the connection becomes ready every stored function is told through DspHasConnected. The
 * constructor registers ordinary handlers for four message types, and the connection rejects a
 * second registration per type, so only the first store built on a connection receives those
 * messages.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.GenericFunctionLib;
using PRIRORA.IxmeZo.Assigner;
using PRIRORA.IxmeZo.Connection;
using PRIRORA.IxmeZo.DspMessages;
using PRIRORA.IxmeZo.DspParameterMessages;
using PRIRORA.IxmeZo.DspParameters;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.IxmeZo.DspManagement
{
    public class DspParameterStore
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(DspParameterStore), SourceLevels.Information);
        private readonly DspConnection m_dspConnection;
        /// <summary>
        /// Guarded by locking on itself; entries are added but never removed, and Function stays
        /// null until a Create method sets it.
        /// </summary>
        private readonly Dictionary<ParameterIdentity, ParameterInfo> m_parameters = new Dictionary<ParameterIdentity, ParameterInfo>();

        public DspParameterStore(DspConnection dspConnection)
        {
            m_dspConnection = dspConnection;
            // Subscribed before the handlers are registered; the store has no matching
            // unsubscription.
            m_dspConnection.OnConnectedAndReadyStateChanged += ConnectedAndReadyStateChanged;
            m_dspConnection.RegisterMessageHandler(typeof(ValueBoolParameterDspMessage), HandleIncomingMessages);
            m_dspConnection.RegisterMessageHandler(typeof(ValueLinearGainParameterDspMessage), HandleIncomingMessages);
            m_dspConnection.RegisterMessageHandler(typeof(ValueIntParameterDspMessage), HandleIncomingMessages);
            m_dspConnection.RegisterMessageHandler(typeof(ValueSelectionParameterDspMessage), HandleIncomingMessages);
        }

        /// <summary>
        /// Acts only on the change to ready; the event raised on disconnect finds the flag false
        /// and does nothing.
        /// </summary>
        private void ConnectedAndReadyStateChanged(object sender, EventArgs e)
        {
            if (m_dspConnection.DspIsConnectedAndReady)
            {
                InformDspConnected();
            }
        }

        /// <summary>
        /// Parameters created through GetParameter with no function attached reach the warning
        /// branch on every connect.
        /// </summary>
        private void InformDspConnected()
        {
            ICollection<ParameterInfo> parameterInfos;
            lock (m_parameters)
            {
                // Values is copied here, so the loop below runs outside the lock over a snapshot
                // that GetParameterInfo cannot add to on another thread.
                parameterInfos = m_parameters.Values.ToList();
            }
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "Informing {0} parameters that DSP has connected...", parameterInfos.Count);
            foreach (ParameterInfo parameterInfo in parameterInfos)
            {
                if (parameterInfo.Function != null)
                {
                    parameterInfo.Function.DspHasConnected();
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, $"No function exists for parameter {parameterInfo.Parameter}");
                }
            }
        }

        /// <summary>
        /// Handles the four registered parameter message types alike, finding the parameter by
        /// identity only; the stored parameter then interprets the message through ReceiveValue.
        /// </summary>
        private void HandleIncomingMessages(DspMessage dspMessage)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"HandleIncomingMessages: Got incoming message {dspMessage}");
            if (dspMessage is ParameterDspMessage parameterDspMessage)
            {
                var parameterIdentity = new ParameterIdentity(parameterDspMessage.ParameterNumber, parameterDspMessage.ParameterIndex);
                DspParameter dspParameter = FindParameter(parameterIdentity);
                if (dspParameter != null)
                {
                    dspParameter.ReceiveValue(parameterDspMessage);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, $"HandleIncomingMessages: No parameter matches identity of incoming message {parameterIdentity}");
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"HandleIncomingMessages: Expected a parameter of type {typeof(ParameterDspMessage)} but got message of type {dspMessage.GetType()}");
            }
        }

        /// <summary>
        /// Only looks up; an unknown identity returns null rather than creating a parameter, so
        /// values for parameters nobody requested are logged and dropped.
        /// </summary>
        private DspParameter FindParameter(ParameterIdentity parameterIdentity)
        {
            lock (m_parameters)
            {
                if (m_parameters.TryGetValue(parameterIdentity, out var parameterInfo))
                {
                    return parameterInfo.Parameter;
                }
            }
            return null;
        }

        /// <summary>
        /// Get-or-create under one lock, so two threads asking for the same identity share one
        /// ParameterInfo. An existing entry is returned without comparing its parameter type with
        /// parameterType.
        /// </summary>
        private ParameterInfo GetParameterInfo(Type parameterType, ushort parameterNumber, ushort parameterIndex)
        {
            PriroraAssert.Assert(parameterType.IsSubclassOf(typeof(DspParameter)), "The type MUST be a type of DspParameter!");
            lock (m_parameters)
            {
                var parameterIdentity = new ParameterIdentity(parameterNumber, parameterIndex);
                if (m_parameters.TryGetValue(parameterIdentity, out var parameterInfo))
                {
                    return parameterInfo;
                }
                // Activator needs parameterType to have a public constructor taking a
                // DspConnection and a ParameterIdentity, or this throws.
                var dspParameter = (DspParameter)Activator.CreateInstance(parameterType, m_dspConnection, parameterIdentity);
                // New entries start with no function; the Create methods fill it in.
                m_parameters.Add(parameterIdentity, parameterInfo = new ParameterInfo(null, dspParameter));
                return parameterInfo;
            }
        }

        /// <summary>
        /// Gives access to the parameter without attaching a function.
        /// </summary>
        internal DspParameter GetParameter(Type parameterType, ushort parameterNumber, ushort parameterIndex)
        {
            return GetParameterInfo(parameterType, parameterNumber, parameterIndex).Parameter;
        }

        /// <summary>
        /// Gets or creates a BoolDspParameter, asserts no function exists yet, then attaches and
        /// returns the new function; the cast throws InvalidCastException if this identity was
        /// first created with another parameter type.
        /// </summary>
        public ParameterBoolGenericFunction CreateParameterBoolGenericFunctionForParameter(ushort parameterNumber, ushort parameterIndex, FunctionId functionId, BoolValueEventArgs initValue, string[] legends, GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow)
        {
            ParameterInfo parameterInfo = GetParameterInfo(typeof(BoolDspParameter), parameterNumber, parameterIndex);
            PriroraAssert.Assert(parameterInfo.Function == null, $"Function for parameter {parameterInfo.Parameter} has already been created.");
            var functionToReturn = new ParameterBoolGenericFunction((BoolDspParameter)parameterInfo.Parameter, functionId, initValue, legends, storageClass, onConnectionFlow);
            parameterInfo.Function = functionToReturn;
            return functionToReturn;
        }

        /// <summary>
        /// Same steps as the bool variant, for a LinearGainDspParameter.
        /// </summary>
        public ParameterLinearGainGenericFunction CreateParameterLinearGainGenericFunctionForParameter(ushort parameterNumber, ushort parameterIndex, FunctionId functionId, string[] legends, GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow)
        {
            ParameterInfo parameterInfo = GetParameterInfo(typeof(LinearGainDspParameter), parameterNumber, parameterIndex);
            PriroraAssert.Assert(parameterInfo.Function == null, $"Function for parameter {parameterInfo.Parameter} has already been created.");
            var functionToReturn = new ParameterLinearGainGenericFunction((LinearGainDspParameter)parameterInfo.Parameter, functionId, legends, storageClass, onConnectionFlow);
            parameterInfo.Function = functionToReturn;
            return functionToReturn;
        }

        /// <summary>
        /// Same steps as the bool variant, for an IntDspParameter.
        /// </summary>
        public ParameterIntGenericFunction CreateParameterIntGenericFunctionForParameter(ushort parameterNumber, ushort parameterIndex, FunctionId functionId, string[] legends, GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow)
        {
            ParameterInfo parameterInfo = GetParameterInfo(typeof(IntDspParameter), parameterNumber, parameterIndex);
            PriroraAssert.Assert(parameterInfo.Function == null, $"Function for parameter {parameterInfo.Parameter} has already been created.");
            var functionToReturn = new ParameterIntGenericFunction((IntDspParameter)parameterInfo.Parameter, functionId, legends, storageClass, onConnectionFlow);
            parameterInfo.Function = functionToReturn;
            return functionToReturn;
        }

        /// <summary>
        /// Same steps as the bool variant, for a SelectionDspParameter, with the two convertors
        /// passed through unchanged to the function.
        /// </summary>
        public ParameterSelectionGenericFunction<TEnum> CreateParameterSelectionGenericFunctionForParameter<TEnum>(ushort parameterNumber, ushort parameterIndex, FunctionId functionId, string[] legends, GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow,
            Func<ushort, TEnum?> ushortToEnumConvertor, Func<TEnum, ushort?> enumToUshortConvertor) where TEnum : struct, Enum
        {
            PriroraAssert.Assert(typeof(TEnum).IsEnum, "The provided functionEnumType must be an Enum.");
            ParameterInfo parameterInfo = GetParameterInfo(typeof(SelectionDspParameter), parameterNumber, parameterIndex);
            PriroraAssert.Assert(parameterInfo.Function == null, $"Function for parameter {parameterInfo.Parameter} has already been created.");
            var functionToReturn = new ParameterSelectionGenericFunction<TEnum>((SelectionDspParameter)parameterInfo.Parameter, functionId, legends, storageClass, onConnectionFlow, ushortToEnumConvertor, enumToUshortConvertor);
            parameterInfo.Function = functionToReturn;
            return functionToReturn;
        }

        /// <summary>
        /// Pairs a parameter with its optional function; Function is settable so it can be attached
        /// after the entry exists.
        /// </summary>
        private class ParameterInfo
        {
            public IParameterFunction Function { get; set; }
            public DspParameter Parameter { get; }

            public ParameterInfo(IParameterFunction function, DspParameter parameter)
            {
                Function = function;
                Parameter = parameter;
            }
        }
    }
}
