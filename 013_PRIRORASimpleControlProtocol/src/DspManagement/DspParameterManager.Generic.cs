/*
 * Generic half of a DSP parameter manager keyed by a typed parameter enum. The constructor
 * registers a SendParameter terminal command that parses a number, index and value, checks them,
 * and sends the value through a parameter object fetched from m_parameterStore. The public
 * Create...GenericFunction overrides take an untyped DspItemNumber, cast it to TParam and forward
 * to the store, which builds one generic function per parameter and attaches it. m_parameterStore
 * must hold a store before any command runs or any function is created, since every lookup goes
 * through it.
 */
using System;
using System.Collections.Generic;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.SimpleControlProtocol.Assigner;
using PRIRORA.SimpleControlProtocol.DspMessages;
using PRIRORA.SimpleControlProtocol.DspParameters;
using PRIRORA.UtilsLib;


namespace PRIRORA.SimpleControlProtocol.DspManagement
{
    public partial class DspParameterManager<TParam, TParamEnum> : DspParameterManager
        where TParam : DspItemNumber<TParamEnum>
        where TParamEnum : struct, Enum
    {
        #region Fields

        /// <summary>
        /// Shared store that owns one parameter object per number and index; every Get and Create
        /// helper below dereferences it.
        /// </summary>
        protected DspParameterStore m_parameterStore;

        #endregion
        #region Constructors

        /// <summary>
        /// The terminal command is registered at construction, so it exists from the moment the
        /// manager does.
        /// </summary>
        protected DspParameterManager(string unitName, int? unitNumber = null)
        {
            AddTerminalCommands(unitName, unitNumber);
        }

        #endregion
        #region Methods

        /// <summary>
        /// With unitName "Amp" and unitNumber 2, the command sits at AmpDsp, then Unit2, then
        /// SendParameter. With no number, it sits directly under AmpDsp.
        /// </summary>
        private void AddTerminalCommands(string unitName, int? unitNumber)
        {
            CmdLevel parent = Singleton<Interp>.Instance.FindOrAddLevel($"{unitName}Dsp",
                $"Commands for talking to the {unitName}'s DSP");

            // A new Unit level is added under the Dsp level and becomes the parent for the
            // command.
            if (unitNumber != null)
            {
                var newParent = new CmdLevel($"Unit{unitNumber}", $"Commands for unit {unitNumber}'s DSP");
                parent.AddCmd(newParent);
                parent = newParent;
            }

            parent.AddCmd(new Cmd("SendParameter", "Send a parameter value to the DSP", SendParamCmd,
                new MandatoryArgument("ParamNo", "The parameter number"),
                new MandatoryArgument("ParamIdx", "The parameter index"),
                new MandatoryArgument("ParamVal", "The parameter value")));
        }

        /// <summary>
        /// Checks the number against the enum, builds a TParam for it, and checks the index against
        /// that parameter. It then picks the value parser and parameter type from the message code
        /// the parameter sends with. Each failed check prints a message and returns without
        /// sending.
        /// </summary>
        private void SendParamCmd(CmdInterp.UserArgumentValues args)
        {
            // Get parameter number
            args.GetEnumValueForArgument<TParamEnum>("ParamNo", out var paramNo);

            // The number is checked before any TParam is built from it.
            if (DspItemNumber<TParamEnum>.IsValidItemNumber(paramNo) == false)
            {
                Console.WriteLine($"Invalid parameter number: {paramNo}");
                return;
            }

            // TParam is built by reflection, so it needs a public constructor that takes a single
            // TParamEnum; otherwise Activator throws here.
            var param = (TParam) Activator.CreateInstance(typeof(TParam), paramNo);

            // Get param index
            args.GetUshortValueForArgument("ParamIdx", out var paramIdx);
            // On a bad index, the printed list comes from ValidIndices, so the user sees which
            // values are accepted.
            if (param.IsIndexValid(paramIdx) == false)
            {
                Console.WriteLine(
                    $"Invalid parameter index {paramIdx} try one of [{param.ValidIndices().AsString()}]");
                return;
            }

            // Get param value
            switch (param.GetSendMessageCode())
            {
                // The message code decides both how ParamVal is parsed and which parameter class
                // is fetched. For example, PARAM_UPDATE_SELECTION parses a ushort and sends it
                // through a SelectionDspParameter.
                case DspMessageCodes.PARAM_UPDATE_BOOL:
                {
                    args.GetBoolValueForArgument("ParamVal", out var paramVal);
                    Console.WriteLine($"Sending {paramVal} to {paramNo} index {paramIdx}");
                    // The store creates the parameter on first use, so this command can send to a
                    // parameter that no function has claimed yet.
                    GetBoolDspParameter(param, paramIdx).SendParameter(paramVal);
                    return;
                }
                case DspMessageCodes.PARAM_UPDATE_LINEAR_GAIN:
                {
                    args.GetDoubleValueForArgument("ParamVal", out var paramVal);
                    Console.WriteLine($"Sending {paramVal} to {paramNo} index {paramIdx}");
                    GetLinearGainDspParameter(param, paramIdx).SendParameter(paramVal);
                    return;
                }
                case DspMessageCodes.PARAM_UPDATE_INT:
                {
                    args.GetInt32ValueForArgument("ParamVal", out var paramVal);
                    Console.WriteLine($"Sending {paramVal} to {paramNo} index {paramIdx}");
                    GetIntDspParameter(param, paramIdx).SendParameter(paramVal);
                    return;
                }
                case DspMessageCodes.PARAM_UPDATE_SELECTION:
                {
                    args.GetUshortValueForArgument("ParamVal", out var paramVal);
                    Console.WriteLine($"Sending {paramVal} to {paramNo} index {paramIdx}");
                    GetSelectionDspParameter(param, paramIdx).SendParameter(paramVal);
                    return;
                }

            }

            // Reached only when the code is none of the four handled ones, so nothing is sent.
            Console.WriteLine(
                $"Message code type {param.GetSendMessageCode()} for {paramNo} unsupported by this command.");
        }

        #region BoolDspParameter

        /// <summary>
        /// Fetches or creates the BoolDspParameter for this number and index. If the store already
        /// holds a different parameter type there, the cast throws.
        /// </summary>
        private BoolDspParameter GetBoolDspParameter(TParam parameterNumber, ushort parameterIndex)
        {
            return (BoolDspParameter) m_parameterStore.GetParameter(typeof(BoolDspParameter),
                parameterNumber.ItemNumberShort, parameterIndex);
        }

        /// <summary>
        /// Passes the number in its ushort form and asks the store to attach a bool function. The
        /// store asserts that none exists yet, so each number and index is meant to get one
        /// function.
        /// </summary>
        private ParameterBoolGenericFunction CreateParameterBoolGenericFunction(TParam parameterNumber,
            ushort parameterIndex, BoolValueEventArgs initValue, FunctionId functionId,
            IReadOnlyList<string> legends, GenericFunctionLib.GenericFunctionStorageClass storageClass,
             OnConnectionDataFlow onConnectionFlow)
        {
            return m_parameterStore.CreateParameterBoolGenericFunctionForParameter(parameterNumber.ItemNumberShort,
                parameterIndex, functionId, initValue, legends, storageClass, onConnectionFlow);
        }
        /// <summary>
        /// Entry point for callers holding an untyped DspItemNumber; the cast throws
        /// InvalidCastException if the number is not a TParam. functionId and initValue swap places
        /// between this signature and the private one, and the call maps them across.
        /// </summary>
        public override ParameterBoolGenericFunction CreateParameterBoolGenericFunction(DspItemNumber parameterNumber,
            ushort parameterIndex, FunctionId functionId, BoolValueEventArgs initValue,
            IReadOnlyList<string> legends, GenericFunctionLib.GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow)
        {
            return CreateParameterBoolGenericFunction((TParam) parameterNumber, parameterIndex, initValue, functionId, legends, storageClass, onConnectionFlow);
        }

        #endregion

        #region LinearGainDspParameter

        /// <summary>
        /// The same fetch-or-create lookup as the bool case, for linear gain parameters, with the
        /// same cast rule.
        /// </summary>
        private LinearGainDspParameter GetLinearGainDspParameter(TParam parameterNumber,
            ushort parameterIndex)
        {
            return (LinearGainDspParameter) m_parameterStore.GetParameter(typeof(LinearGainDspParameter),
                parameterNumber.ItemNumberShort, parameterIndex);
        }

        /// <summary>
        /// Unlike the bool variant, no initial value is passed to the store.
        /// </summary>
        private ParameterLinearGainGenericFunction CreateParameterLinearGainGenericFunction(TParam parameterNumber,
            ushort parameterIndex, FunctionId functionId,
            IReadOnlyList<string> legends, GenericFunctionLib.GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow)
        {
            return m_parameterStore.CreateParameterLinearGainGenericFunctionForParameter(
                parameterNumber.ItemNumberShort, parameterIndex, functionId, legends, storageClass, onConnectionFlow);
        }
        public override ParameterLinearGainGenericFunction CreateParameterLinearGainGenericFunction(
            DspItemNumber parameterNumber, ushort parameterIndex, FunctionId functionId, IReadOnlyList<string> legends,
            GenericFunctionLib.GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow)
        {
            return CreateParameterLinearGainGenericFunction((TParam) parameterNumber, parameterIndex, functionId, legends, storageClass, onConnectionFlow);
        }

        #endregion

        #region IntDspParameter

        /// <summary>
        /// Fetch-or-create for int parameters; the cast throws if another parameter type holds this
        /// number and index.
        /// </summary>
        private IntDspParameter GetIntDspParameter(TParam parameterNumber, ushort parameterIndex)
        {
            return (IntDspParameter) m_parameterStore.GetParameter(typeof(IntDspParameter),
                parameterNumber.ItemNumberShort, parameterIndex);
        }

        private ParameterIntGenericFunction CreateParameterIntGenericFunction(TParam parameterNumber,
            ushort parameterIndex, FunctionId functionId,
            IReadOnlyList<string> legends, GenericFunctionLib.GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow)
        {
            return m_parameterStore.CreateParameterIntGenericFunctionForParameter(parameterNumber.ItemNumberShort,
                parameterIndex, functionId, legends, storageClass, onConnectionFlow);
        }
        public override ParameterIntGenericFunction CreateParameterIntGenericFunction(DspItemNumber parameterNumber,
            ushort parameterIndex, FunctionId functionId, IReadOnlyList<string> legends, GenericFunctionLib.GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow)
        {
            return CreateParameterIntGenericFunction((TParam) parameterNumber, parameterIndex, functionId, legends, storageClass, onConnectionFlow);
        }

        #endregion

        #region SelectionDspParameter

        /// <summary>
        /// Fetch-or-create for selection parameters, which carry a ushort value.
        /// </summary>
        private SelectionDspParameter GetSelectionDspParameter(TParam parameterNumber, ushort parameterIndex)
        {
            return (SelectionDspParameter) m_parameterStore.GetParameter(typeof(SelectionDspParameter),
                parameterNumber.ItemNumberShort, parameterIndex);
        }

        /// <summary>
        /// Forwards both converters unchanged. They map between TEnum and the parameter's ushort
        /// selection, and their nullable return types let either side report a value with no
        /// counterpart.
        /// </summary>
        private ParameterSelectionGenericFunction<TEnum> CreateParameterSelectionGenericFunction<TEnum>(
            TParam parameterNumber, ushort parameterIndex, FunctionId functionId, IReadOnlyList<string> legends,
            GenericFunctionLib.GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow, Func<ushort, TEnum?> ushortToEnumConvertor,
            Func<TEnum, ushort?> enumToUshortConvertor) where TEnum : struct, Enum
        {
            return m_parameterStore.CreateParameterSelectionGenericFunctionForParameter(
                parameterNumber.ItemNumberShort, parameterIndex, functionId, legends, storageClass, onConnectionFlow, ushortToEnumConvertor, enumToUshortConvertor);
        }

        /// <summary>
        /// An override inherits the struct and Enum constraints on TEnum, so they are not restated
        /// here.
        /// </summary>
        public override ParameterSelectionGenericFunction<TEnum> CreateParameterSelectionGenericFunction<TEnum>(
            DspItemNumber parameterNumber, ushort parameterIndex, FunctionId functionId, IReadOnlyList<string> legends,
            GenericFunctionLib.GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow, Func<ushort, TEnum?> ushortToEnumConvertor,
            Func<TEnum, ushort?> enumToUshortConvertor)
        {
            return CreateParameterSelectionGenericFunction((TParam) parameterNumber, parameterIndex, functionId,
                legends, storageClass, onConnectionFlow, ushortToEnumConvertor, enumToUshortConvertor);
        }

        #endregion

        #endregion
    }
}
