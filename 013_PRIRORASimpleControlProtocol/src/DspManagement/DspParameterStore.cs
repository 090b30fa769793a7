/*
 * Registry of DSP parameters keyed by number and index, each paired with at most one generic
 * function that drives it. GetParameterInfo creates a parameter on its first request, whether that
 * comes from the manager's send path or a Create...ForParameter call, and later calls get the same
 * object. The store listens to the connection and routes value messages of the four parameter
 * kinds to the matching parameter. When the connection reports connected and ready, every attached
 * function is told. Every access to the dictionary happens under a lock on it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.SimpleControlProtocol.Assigner;
using PRIRORA.SimpleControlProtocol.Connection;
using PRIRORA.SimpleControlProtocol.DspMessages;
using PRIRORA.SimpleControlProtocol.DspParameterMessages;
using PRIRORA.SimpleControlProtocol.DspParameters;
using PRIRORA.UtilsLib;


namespace PRIRORA.SimpleControlProtocol.DspManagement
{
    public class DspParameterStore
    {
        #region Fields

        /// <summary>
        /// Shared by all stores. At Information level, the Verbose traces below are filtered out
        /// unless the level is changed.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("DspParameterStore", SourceLevels.Information);
        private readonly DspConnection m_dspConnection;
        /// <summary>
        /// One entry per ParameterIdentity; the Function part stays null until a
        /// Create...ForParameter call fills it.
        /// </summary>
        private readonly Dictionary<ParameterIdentity, ParameterInfo> m_parameters = new Dictionary<ParameterIdentity, ParameterInfo>();

        #endregion
        #region Constructors

        public DspParameterStore(DspConnection dspConnection)
        {
            m_dspConnection = dspConnection;
            // Subscribed in the constructor, so the store sees every readiness change that happens
            // after it is built.
            m_dspConnection.OnConnectedAndReadyStateChanged += ConnectedAndReadyStateChanged;
            // All four value message types share one handler, which finds the target parameter
            // from the number and index in the message.
            m_dspConnection.RegisterMessageHandler(typeof(ValueBoolParameterDspMessage),
                HandleIncomingMessages);
            m_dspConnection.RegisterMessageHandler(typeof(ValueLinearGainParameterDspMessage),
                HandleIncomingMessages);
            m_dspConnection.RegisterMessageHandler(typeof(ValueIntParameterDspMessage),
                HandleIncomingMessages);
            m_dspConnection.RegisterMessageHandler(typeof(ValueSelectionParameterDspMessage),
                HandleIncomingMessages);
        }

        #endregion

        /// <summary>
        /// A mutable pair, so that a function can be attached after the parameter has been created;
        /// Parameter stays fixed for the life of the entry.
        /// </summary>
        private class ParameterInfo
        {
            #region Properties

            public IParameterFunction Function { get; set; }
            public DspParameter Parameter { get; }

            #endregion

            #region Constructors

            public ParameterInfo(IParameterFunction function, DspParameter parameter)
            {
                Function = function;
                Parameter = parameter;
            }

            #endregion
        }

        #region Methods

        private void ConnectedAndReadyStateChanged(object sender, EventArgs e)
        {
            // Only a state of connected and ready triggers the update; a change to not ready does
            // nothing.
            if (m_dspConnection.DspIsConnectedAndReady)
            {
                InformDspConnected();
            }
        }

        private void InformDspConnected()
        {
            ICollection<ParameterInfo> paramInfos;
            // A snapshot is copied under the lock and the functions are called outside it. The
            // loop is then unaffected by parameters added meanwhile, and the lock is not held
            // during the callbacks.
            lock (m_parameters)
                paramInfos = new List<ParameterInfo>(m_parameters.Values);
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "Informing {0} parameters that DSP has connected...",
                paramInfos.Count);
            foreach (var paramInfo in paramInfos)
            {
                // A parameter fetched only through GetParameter, for example by the terminal
                // command, has no function, so it only logs a warning.
                if (paramInfo.Function != null)
                    paramInfo.Function.DspHasConnected();
                else
                    s_trace.TraceEvent(TraceEventType.Warning, 0,
                        $"No function exists for parameter {paramInfo.Parameter}");
            }
        }

        /// <summary>
        /// Runs for each registered value message. A message that is not a ParameterDspMessage is
        /// logged as an error. A message whose number and index have no entry is logged and
        /// dropped, so values reach only parameters that were created earlier.
        /// </summary>
        private void HandleIncomingMessages(DspMessage dspMessage)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"HandleIncomingMessages: Got incoming message {dspMessage}");
            if (dspMessage is ParameterDspMessage paramMsg)
            {
                var parameterIdentity = new ParameterIdentity(paramMsg.ParameterNumber, paramMsg.ParameterIndex);
                var parameter = FindParameter(parameterIdentity);
                if (parameter != null)
                {
                    parameter.ReceiveValue(paramMsg);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0,
                        $"HandleIncomingMessages: No parameter matches identity of incoming message {parameterIdentity}");
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    $"HandleIncomingMessages: Expected a parameter of type {typeof(ParameterDspMessage)} but got message of type {dspMessage.GetType()}");
            }
        }

        /// <summary>
        /// Lookup only: unlike GetParameterInfo, it never creates an entry, so an incoming message
        /// cannot add parameters.
        /// </summary>
        private DspParameter FindParameter(ParameterIdentity parameterIdentity)
        {
            lock (m_parameters)
            {
                if (m_parameters.TryGetValue(parameterIdentity, out var param))
                    return param.Parameter;
            }

            return null;
        }

        private ParameterInfo GetParameterInfo(Type parameterType, ushort parameterNumber, ushort parameterIndex)
        {
            // Guards the reflection below, which needs a DspParameter subclass with a constructor
            // that takes the connection and the identity.
            PriroraAssert.Assert(parameterType.IsSubclassOf(typeof(DspParameter)),
                "The type MUST be a type of DspParameter!");
            lock (m_parameters)
            {
                var paramId = new ParameterIdentity(parameterNumber, parameterIndex);
                // An existing entry is returned whatever parameterType asks for. A request for
                // another type at the same number and index gets the first type, and the caller's
                // cast fails.
                if (m_parameters.TryGetValue(paramId, out var paramFunc))
                    return paramFunc;
                // Creation happens inside the lock, so two threads asking at once still share one
                // parameter.
                var param = (DspParameter) Activator.CreateInstance(parameterType, m_dspConnection, paramId);
                m_parameters.Add(paramId, paramFunc = new ParameterInfo(null, param));
                return paramFunc;
            }
        }

        internal DspParameter GetParameter(Type parameterType, ushort parameterNumber, ushort parameterIndex)
        {
            var paramInfo = GetParameterInfo(parameterType, parameterNumber, parameterIndex);
            return paramInfo.Parameter;
        }

        #region BoolDspParameters

        /// <summary>
        /// Fetches or creates the bool parameter and attaches a new function to it. The assert
        /// checks that the number and index do not already have a function. Filling Function is
        /// what lets InformDspConnected reach this function later.
        /// </summary>
        public ParameterBoolGenericFunction CreateParameterBoolGenericFunctionForParameter(ushort parameterNumber,
            ushort parameterIndex, FunctionId functionId,
            BoolValueEventArgs initValue, IReadOnlyList<string> legends,
            GenericFunctionLib.GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow)
        {
            var paramInfo = GetParameterInfo(typeof(BoolDspParameter), parameterNumber, parameterIndex);
            PriroraAssert.Assert(paramInfo.Function == null,
                $"Function for parameter {paramInfo.Parameter} has already been created.");
            var paramFunc = new ParameterBoolGenericFunction((BoolDspParameter)paramInfo.Parameter, functionId,
                initValue, legends, storageClass, onConnectionFlow);
            paramInfo.Function = paramFunc;
            return paramFunc;
        }

        #endregion

        #region LinearGainDspParameters

        /// <summary>
        /// The same steps as the bool variant, without an initial value.
        /// </summary>
        public ParameterLinearGainGenericFunction
            CreateParameterLinearGainGenericFunctionForParameter(
                ushort parameterNumber, ushort parameterIndex, FunctionId functionId,
                IReadOnlyList<string> legends, GenericFunctionLib.GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow)
        {
            var paramInfo = GetParameterInfo(typeof(LinearGainDspParameter), parameterNumber, parameterIndex);
            PriroraAssert.Assert(paramInfo.Function == null,
                $"Function for parameter {paramInfo.Parameter} has already been created.");
            var paramFunc = new ParameterLinearGainGenericFunction((LinearGainDspParameter)paramInfo.Parameter,
                functionId, legends, storageClass, onConnectionFlow);
            paramInfo.Function = paramFunc;
            return paramFunc;
        }

        #endregion

        #region IntDspParameters

        /// <summary>
        /// The same steps again, for int parameters.
        /// </summary>
        public ParameterIntGenericFunction
            CreateParameterIntGenericFunctionForParameter(
                ushort parameterNumber, ushort parameterIndex, FunctionId functionId,
                IReadOnlyList<string> legends, GenericFunctionLib.GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow)
        {
            var paramInfo = GetParameterInfo(typeof(IntDspParameter), parameterNumber, parameterIndex);
            PriroraAssert.Assert(paramInfo.Function == null,
                $"Function for parameter {paramInfo.Parameter} has already been created.");
            var paramFunc = new ParameterIntGenericFunction((IntDspParameter)paramInfo.Parameter, functionId, legends,
                storageClass, onConnectionFlow);
            paramInfo.Function = paramFunc;
            return paramFunc;
        }

        #endregion

        #region SelectionDspParameters

        /// <summary>
        /// The same steps as the other kinds. The two converters go only to the new function, which
        /// translates between TEnum and the ushort that the selection parameter carries.
        /// </summary>
        public ParameterSelectionGenericFunction<TEnum> CreateParameterSelectionGenericFunctionForParameter<TEnum>(
            ushort parameterNumber, ushort parameterIndex, FunctionId functionId,
            IReadOnlyList<string> legends, GenericFunctionLib.GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow,
            Func<ushort, TEnum?> ushortToEnumConvertor, Func<TEnum, ushort?> enumToUshortConvertor) where TEnum : struct, Enum
        {
            PriroraAssert.Assert(typeof(TEnum).IsEnum, "The provided functionEnumType must be an Enum.");
            var paramInfo = GetParameterInfo(typeof(SelectionDspParameter), parameterNumber, parameterIndex);
            PriroraAssert.Assert(paramInfo.Function == null,
                $"Function for parameter {paramInfo.Parameter} has already been created.");
            var paramFunc =
                new ParameterSelectionGenericFunction<TEnum>((SelectionDspParameter)paramInfo.Parameter, functionId,
                    legends, storageClass, onConnectionFlow, ushortToEnumConvertor, enumToUshortConvertor);
            paramInfo.Function = paramFunc;
            return paramFunc;
        }

        #endregion

        #endregion
    }
}
