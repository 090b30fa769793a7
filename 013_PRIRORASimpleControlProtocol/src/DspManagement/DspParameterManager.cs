/*
 * Declares the factory methods a concrete parameter manager must supply to create generic
 * functions of four value kinds, each bound to one parameter number and index. DspManagerStore
 * picks a manager by item type and unit, resolves exactly one index, and then calls one of these;
 * a null return is treated there as failure.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.SimpleControlProtocol.Assigner;
using System;
using System.Collections.Generic;

namespace PRIRORA.SimpleControlProtocol.DspManagement
{
    public abstract partial class DspParameterManager
    {
        /// <summary>
        /// Only the bool factory takes an initial value, given as BoolValueEventArgs.
        /// </summary>
        public abstract ParameterBoolGenericFunction CreateParameterBoolGenericFunction(DspItemNumber parameterNumber, ushort parameterIndex, FunctionId functionId,
                            BoolValueEventArgs initValue, IReadOnlyList<string> legends, GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow);

        public abstract ParameterLinearGainGenericFunction CreateParameterLinearGainGenericFunction(DspItemNumber parameterNumber, ushort parameterIndex, FunctionId functionId,
            IReadOnlyList<string> legends, GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow);

        public abstract ParameterIntGenericFunction CreateParameterIntGenericFunction(DspItemNumber parameterNumber, ushort parameterIndex, FunctionId functionId,
            IReadOnlyList<string> legends, GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow);

        /// <summary>
        /// TEnum is limited to enum value types so that TEnum? is a nullable value, which the
        /// ushort-to-enum converter uses to report an unmapped number.
        /// </summary>
        public abstract ParameterSelectionGenericFunction<TEnum> CreateParameterSelectionGenericFunction<TEnum>(DspItemNumber parameterNumber, ushort parameterIndex, FunctionId functionId,
            IReadOnlyList<string> legends, GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow,
            Func<ushort, TEnum?> ushortToEnumConvertor, Func<TEnum, ushort?> enumToUshortConvertor) where TEnum : struct, Enum;
    }
}
