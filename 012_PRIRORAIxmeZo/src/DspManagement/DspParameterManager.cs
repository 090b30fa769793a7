/*
 * Defines a non-generic abstract base for creating parameter generic functions, which the store
 * can call without knowing the concrete parameter enum. It also defines a generic implementation
 * bound to one DspItemNumber subclass and its enum. The generic class turns each base-typed call
 * into a TParam call and forwards it to a DspParameterStore. That store reference starts as null
 * and must be set by a derived class before any method here uses it. When constructed, the generic
 * class also adds a SendParameter terminal command. The command parses a parameter number, index
 * and value, validates the first two, and sends the value through the typed parameter matching the
 * item's send message code.
 */
#nullable enable
using System;
using PRIRORA.CmdInterp;
using PRIRORA.GenericFunctionLib;
using PRIRORA.IxmeZo.Assigner;
using PRIRORA.IxmeZo.DspMessages;
using PRIRORA.IxmeZo.DspParameters;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.IxmeZo.DspManagement
{
    /// <summary>
    /// Its signatures take the base DspItemNumber, so a DspManagerStore can invoke them on any
    /// registered manager; the concrete type is restored by a cast in the generic subclass.
    /// </summary>
    public abstract class DspParameterManager
    {
        public abstract ParameterBoolGenericFunction CreateParameterBoolGenericFunction(DspItemNumber parameterNumber, ushort parameterIndex, FunctionId functionId, BoolValueEventArgs initValue, string[]? legends, GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow);
        public abstract ParameterLinearGainGenericFunction CreateParameterLinearGainGenericFunction(DspItemNumber parameterNumber, ushort parameterIndex, FunctionId functionId, string[]? legends, GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow);
        public abstract ParameterIntGenericFunction CreateParameterIntGenericFunction(DspItemNumber parameterNumber, ushort parameterIndex, FunctionId functionId, string[]? legends, GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow);
        public abstract ParameterSelectionGenericFunction<TEnum> CreateParameterSelectionGenericFunction<TEnum>(DspItemNumber parameterNumber, ushort parameterIndex, FunctionId functionId, string[]? legends, GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow, Func<ushort, TEnum?> ushortToEnumConvertor, Func<TEnum, ushort?> enumToUshortConvertor) where TEnum : struct, Enum;
    }

    /// <summary>
    /// TParam is the concrete item-number class and TParamEnum is the enum it wraps. SendParamCmd
    /// relies on this pairing when it builds a TParam from a parsed enum value.
    /// </summary>
    public class DspParameterManager<TParam, TParamEnum> : DspParameterManager
        where TParam : DspItemNumber<TParamEnum>
        where TParamEnum : Enum
    {
        /// <summary>
        /// Set to null! here and never assigned in this class. A derived class has to assign it
        /// before any command or factory call, or those calls will dereference null.
        /// </summary>
        protected DspParameterStore m_parameterStore = null!;

        /// <summary>
        /// The constructor is protected, so only derived classes can create a manager. Command
        /// registration happens at construction time, once per instance.
        /// </summary>
        protected DspParameterManager(string unitName, int? unitNumber = null)
        {
            AddTerminalCommands(unitName, unitNumber);
        }

        private void AddTerminalCommands(string unitName, int? unitNumber)
        {
            // Finds or creates a shared top-level command level named after the unit, for example
            // "FooDsp" for unitName "Foo". Managers with the same unitName therefore share that
            // level.
            var dspCmdLevel = Interp.Instance.FindOrAddLevel($"{unitName}Dsp", $"Commands for talking to the {unitName}'s DSP");

            // When a unit number is given, commands go one level deeper. For example, unitName
            // "Foo" and unitNumber 2 give "FooDsp" > "Unit2" > "SendParameter", which keeps
            // several units of the same kind apart.
            if (unitNumber.HasValue)
            {
                var dspUnitCmdLevel = new CmdLevel($"Unit{unitNumber}", $"Commands for unit {unitNumber}'s DSP");
                dspCmdLevel.AddCmd(dspUnitCmdLevel);
                dspCmdLevel = dspUnitCmdLevel;
            }

            // All three arguments are mandatory. The ParamVal text is parsed later in
            // SendParamCmd, and its type depends on the parameter's message code.
            dspCmdLevel.AddCmd(new Cmd("SendParameter", "Send a parameter value to the DSP", SendParamCmd,
                new MandatoryArgument("ParamNo", "The parameter number"),
                new MandatoryArgument("ParamIdx", "The parameter index"),
                new MandatoryArgument("ParamVal", "The parameter value")));
        }

        /// <summary>
        /// Terminal handler: it reports problems on the console and returns, so an invalid number
        /// or index sends nothing to the DSP.
        /// </summary>
        private void SendParamCmd(UserArgumentValues args)
        {
            args.GetEnumValueForArgument<TParamEnum>("ParamNo", out var paramNumberEnum);

            // The enum value is checked before a TParam is built from it.
            if (!DspItemNumber<TParamEnum>.IsValidItemNumber(paramNumberEnum))
            {
                Console.WriteLine($"Invalid parameter number: {paramNumberEnum}");
                return;
            }
            
            // Activator.CreateInstance needs TParam to have a public constructor taking a single
            // TParamEnum argument. Without one, this line throws at run time.
            var paramNumber = (TParam) Activator.CreateInstance(typeof(TParam), paramNumberEnum)!;
            
            args.GetUshortValueForArgument("ParamIdx", out var paramIdx);

            // On a bad index, the valid indices are printed so the user can retry.
            if (!paramNumber.IsIndexValid(paramIdx))
            {
                Console.WriteLine($"Invalid parameter index {paramIdx} try one of [{paramNumber.ValidIndices().AsString()}]");
                return;
            }

            // The message code picks both how ParamVal is parsed (bool, double, Int32 or ushort)
            // and which typed parameter the value is sent through.
            switch (paramNumber.GetSendMessageCode())
            {
                case DspMessageCodes.PARAM_UPDATE_BOOL:
                {
                    args.GetBoolValueForArgument("ParamVal", out var paramVal);
                    Console.WriteLine($"Sending {paramVal} to {paramNumberEnum} index {paramIdx}");
                    GetBoolDspParameter(paramNumber, paramIdx).SendParameter(paramVal);
                    break;
                }
                case DspMessageCodes.PARAM_UPDATE_LINEAR_GAIN:
                {
                    args.GetDoubleValueForArgument("ParamVal", out var paramVal);
                    Console.WriteLine($"Sending {paramVal} to {paramNumberEnum} index {paramIdx}");
                    GetLinearGainDspParameter(paramNumber, paramIdx).SendParameter(paramVal);
                    break;
                }
                case DspMessageCodes.PARAM_UPDATE_INT:
                {
                    args.GetInt32ValueForArgument("ParamVal", out var paramVal);
                    Console.WriteLine($"Sending {paramVal} to {paramNumberEnum} index {paramIdx}");
                    GetIntDspParameter(paramNumber, paramIdx).SendParameter(paramVal);
                    break;
                }
                case DspMessageCodes.PARAM_UPDATE_SELECTION:
                {
                    args.GetUshortValueForArgument("ParamVal", out var paramVal);
                    Console.WriteLine($"Sending {paramVal} to {paramNumberEnum} index {paramIdx}");
                    GetSelectionDspParameter(paramNumber, paramIdx).SendParameter(paramVal);
                    break;
                }

                // Codes other than the four parameter-update codes are reported and nothing is
                // sent.
                default:
                    Console.WriteLine($"Message code type {paramNumber.GetSendMessageCode()} for {paramNumberEnum} unsupported by this command.");
                    break;
            }
        }

        /// <summary>
        /// Looks up the parameter in the store by parameter class, short item number and index,
        /// then casts it to the specific class. The cast throws if the store holds a different
        /// class for that key.
        /// </summary>
        private BoolDspParameter GetBoolDspParameter(TParam parameterNumber, ushort parameterIndex)
        {
            return (BoolDspParameter) m_parameterStore.GetParameter(typeof(BoolDspParameter), parameterNumber.ItemNumberShort, parameterIndex);
        }

        /// <summary>
        /// Takes initValue before functionId, an order that differs from the public override; the
        /// store call below uses the store's own order.
        /// </summary>
        private ParameterBoolGenericFunction CreateParameterBoolGenericFunction(TParam parameterNumber, ushort parameterIndex, BoolValueEventArgs initValue, FunctionId functionId, string[]? legends, GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow)
        {
            return m_parameterStore.CreateParameterBoolGenericFunctionForParameter(parameterNumber.ItemNumberShort, parameterIndex, functionId, initValue, legends, storageClass, onConnectionFlow);
        }

        /// <summary>
        /// The cast to TParam throws InvalidCastException for any other item-number type. The store
        /// looks managers up by the item's runtime type, so it reaches this method only if this
        /// manager was registered under a type the cast accepts. Because the argument is now
        /// TParam, overload resolution picks the private overload rather than calling this override
        /// again.
        /// </summary>
        public override ParameterBoolGenericFunction CreateParameterBoolGenericFunction(DspItemNumber parameterNumber, ushort parameterIndex, FunctionId functionId, BoolValueEventArgs initValue, string[]? legends, GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow)
        {
            return CreateParameterBoolGenericFunction((TParam) parameterNumber, parameterIndex, initValue, functionId, legends, storageClass, onConnectionFlow);
        }

        /// <summary>
        /// Typed lookup for linear gain parameters, used by the LinearGain case of the terminal
        /// command.
        /// </summary>
        private LinearGainDspParameter GetLinearGainDspParameter(TParam parameterNumber, ushort parameterIndex)
        {
            return (LinearGainDspParameter) m_parameterStore.GetParameter(typeof(LinearGainDspParameter), parameterNumber.ItemNumberShort, parameterIndex);
        }

        /// <summary>
        /// Forwards to the store using the short item number, so the store never sees the TParam
        /// type.
        /// </summary>
        private ParameterLinearGainGenericFunction CreateParameterLinearGainGenericFunction(TParam parameterNumber, ushort parameterIndex, FunctionId functionId, string[]? legends, GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow)
        {
            return m_parameterStore.CreateParameterLinearGainGenericFunctionForParameter(parameterNumber.ItemNumberShort, parameterIndex, functionId, legends, storageClass, onConnectionFlow);
        }

        /// <summary>
        /// Casts to TParam so the call resolves to the private overload above, as in the bool
        /// override.
        /// </summary>
        public override ParameterLinearGainGenericFunction CreateParameterLinearGainGenericFunction(DspItemNumber parameterNumber, ushort parameterIndex, FunctionId functionId, string[]? legends, GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow)
        {
            return CreateParameterLinearGainGenericFunction((TParam)parameterNumber, parameterIndex, functionId, legends, storageClass, onConnectionFlow);
        }

        /// <summary>
        /// Typed lookup for Int parameters, used by the Int case of the terminal command.
        /// </summary>
        private IntDspParameter GetIntDspParameter(TParam parameterNumber, ushort parameterIndex)
        {
            return (IntDspParameter) m_parameterStore.GetParameter(typeof(IntDspParameter), parameterNumber.ItemNumberShort, parameterIndex);
        }

        /// <summary>
        /// Forwards to the store using the short item number.
        /// </summary>
        private ParameterIntGenericFunction CreateParameterIntGenericFunction(TParam parameterNumber, ushort parameterIndex, FunctionId functionId, string[]? legends, GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow)
        {
            return m_parameterStore.CreateParameterIntGenericFunctionForParameter(parameterNumber.ItemNumberShort, parameterIndex, functionId, legends, storageClass, onConnectionFlow);
        }

        /// <summary>
        /// Casts to TParam so the call resolves to the private overload.
        /// </summary>
        public override ParameterIntGenericFunction CreateParameterIntGenericFunction(DspItemNumber parameterNumber, ushort parameterIndex, FunctionId functionId, string[]? legends, GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow)
        {
            return CreateParameterIntGenericFunction((TParam) parameterNumber, parameterIndex, functionId, legends, storageClass, onConnectionFlow);
        }

        /// <summary>
        /// Typed lookup for Selection parameters. The terminal command sends a raw ushort through
        /// it, without any enum conversion.
        /// </summary>
        private SelectionDspParameter GetSelectionDspParameter(TParam parameterNumber, ushort parameterIndex)
        {
            return (SelectionDspParameter) m_parameterStore.GetParameter(typeof(SelectionDspParameter), parameterNumber.ItemNumberShort, parameterIndex);
        }

        /// <summary>
        /// Passes both enum converters through unchanged, so the store can map between raw ushort
        /// values and TEnum.
        /// </summary>
        private ParameterSelectionGenericFunction<TEnum> CreateParameterSelectionGenericFunction<TEnum>(TParam parameterNumber, ushort parameterIndex, FunctionId functionId, string[]? legends, GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow, Func<ushort, TEnum?> ushortToEnumConvertor, Func<TEnum, ushort?> enumToUshortConvertor)
            where TEnum : struct, Enum
        {
            return m_parameterStore.CreateParameterSelectionGenericFunctionForParameter(parameterNumber.ItemNumberShort, parameterIndex, functionId, legends, storageClass, onConnectionFlow, ushortToEnumConvertor, enumToUshortConvertor);
        }

        /// <summary>
        /// Casts to TParam so the call resolves to the private generic overload, with TEnum
        /// inferred from the converter arguments.
        /// </summary>
        public override ParameterSelectionGenericFunction<TEnum> CreateParameterSelectionGenericFunction<TEnum>(DspItemNumber parameterNumber, ushort parameterIndex, FunctionId functionId, string[]? legends, GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow, Func<ushort, TEnum?> ushortToEnumConvertor, Func<TEnum, ushort?> enumToUshortConvertor)
        {
            return CreateParameterSelectionGenericFunction((TParam) parameterNumber, parameterIndex, functionId, legends, storageClass, onConnectionFlow, ushortToEnumConvertor, enumToUshortConvertor);
        }
    }
}
