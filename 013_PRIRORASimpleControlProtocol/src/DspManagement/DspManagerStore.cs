/*
 * Acts as one registry that routes coefficient and parameter requests to managers registered per
 * item-number type and unit number. Managers are found first by the runtime type of the
 * DspItemNumber passed in, then by unit, so registration must use that exact concrete type.
 * Single-unit getters resolve one manager and forward the call, yielding null when none is found.
 * Regularity-based getters first ask the item number for its indices and units, then collect
 * results from every unit's manager. Parameter getters instead require exactly one index and one
 * unit and hand creation of the generic function to that DspParameterManager.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.SimpleControlProtocol.Assigner;
using PRIRORA.SimpleControlProtocol.DspCoefficients;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace PRIRORA.SimpleControlProtocol.DspManagement
{
    public class DspManagerStore : Singleton<DspManagerStore>
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("DspManagerStore", SourceLevels.Information);

        /// <summary>
        /// Two-level map from concrete item-number Type, then unit number, to its manager; an inner
        /// dictionary is created on the first registration for a type.
        /// </summary>
        private readonly Dictionary<Type, Dictionary<int, DspCoefficientManager>> m_dspCoefficientManagers = new Dictionary<Type, Dictionary<int, DspCoefficientManager>>();
        /// <summary>
        /// Kept apart from the coefficient map, so one type and unit can have both a coefficient
        /// manager and a parameter manager.
        /// </summary>
        private readonly Dictionary<Type, Dictionary<int, DspParameterManager>> m_dspParameterManagers = new Dictionary<Type, Dictionary<int, DspParameterManager>>();

        /// <summary>
        /// Registering the same unit twice for one type throws ArgumentException from
        /// Dictionary.Add; an existing manager is never replaced.
        /// </summary>
        public void RegisterCoefficientManager(Type dspItemType, int unitNumber, DspCoefficientManager manager)
        {
            if (m_dspCoefficientManagers.TryGetValue(dspItemType, out Dictionary<int, DspCoefficientManager> dict))
            {
                dict.Add(unitNumber, manager);
            }
            else
            {
                // The collection initializer creates the inner dictionary already holding this
                // first manager.
                m_dspCoefficientManagers.Add(dspItemType, new Dictionary<int, DspCoefficientManager> { { unitNumber, manager } });
            }
        }

        public void RegisterParameterManager(Type dspItemType, int unitNumber, DspParameterManager manager)
        {
            if (m_dspParameterManagers.TryGetValue(dspItemType, out var dict))
            {
                dict.Add(unitNumber, manager);
            }
            else
            {
                m_dspParameterManagers.Add(dspItemType, new Dictionary<int, DspParameterManager> { { unitNumber, manager } });
            }
        }

        /// <summary>
        /// Looks up by itemNumber.GetType(), the runtime class, so a manager registered under a
        /// base type will not be found for a derived instance. A miss at either level is traced and
        /// gives null.
        /// </summary>
        private DspCoefficientManager GetCoefficientManager(DspItemNumber itemNumber, int unitNumber)
        {
            if (m_dspCoefficientManagers.TryGetValue(itemNumber.GetType(), out var dict) && dict.TryGetValue(unitNumber, out var manager))
            {
                return manager;
            }
            s_trace.TraceEvent(TraceEventType.Error, 0, $"GetManager: No coefficient manager registered for items of type {itemNumber.GetType()} on unit {unitNumber}");
            return null;
        }

        private DspParameterManager GetParameterManager(DspItemNumber itemNumber, int unitNumber)
        {
            if (m_dspParameterManagers.TryGetValue(itemNumber.GetType(), out var dict) && dict.TryGetValue(unitNumber, out var manager))
            {
                return manager;
            }
            s_trace.TraceEvent(TraceEventType.Error, 0, $"GetManager: No parameter manager registered for items of type {itemNumber.GetType()} on unit {unitNumber}");
            return null;
        }

        public BoolDspCoefficient GetBoolDspCoefficient(int unitNumber, DspItemNumber coefficientNumber, ushort coefficientIndex)
        {
            var coefficientManager = GetCoefficientManager(coefficientNumber, unitNumber);
            // The null-conditional call turns a missing manager into a null result instead of an
            // exception.
            return coefficientManager?.GetBoolDspCoefficient(coefficientNumber, coefficientIndex);
        }

        public IReadOnlyList<BoolDspCoefficient> GetBoolDspCoefficients(int unitNumber, DspItemNumber coefficientNumber, IReadOnlyList<ushort> coefficientIndices)
        {
            var coefficientManager = GetCoefficientManager(coefficientNumber, unitNumber);
            return coefficientManager?.GetBoolDspCoefficients(coefficientNumber, coefficientIndices);
        }

        /// <summary>
        /// Example: if GetIndicesAndUnits gives indices [4, 5] and units [1, 2], the manager for
        /// unit 1 is asked for [4, 5], then the manager for unit 2, and the two results are joined
        /// in unit order.
        /// </summary>
        public bool GetBoolDspCoefficients(DspItemNumber coefficientNumber, AssignerRegularity regularity, int regular, out IReadOnlyList<BoolDspCoefficient> coefficients, int instanceNumber = 0)
        {
            if (coefficientNumber.GetIndicesAndUnits(regularity, regular, out var coefficientIndices, out var unitNumbers, instanceNumber))
            {
                var results = new List<BoolDspCoefficient>();
                // Units without a registered manager are skipped, leaving only the trace from
                // GetCoefficientManager, so a partial result can still return true.
                foreach (var unitNumber in unitNumbers)
                {
                    var coefficientManager = GetCoefficientManager(coefficientNumber, unitNumber);
                    if (coefficientManager != null)
                    {
                        results.AddRange(coefficientManager.GetBoolDspCoefficients(coefficientNumber, coefficientIndices));
                    }
                }

                // An empty total, whether no manager was found or the managers returned nothing,
                // falls through to false with no further trace.
                if (results.Count > 0)
                {
                    coefficients = results;
                    return true;
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, $"Failed to find coefficient indices and units for {coefficientNumber} for {regularity} regular:{regular} instanceNumber:{instanceNumber}");
            }
            coefficients = null;
            return false;
        }

        public LinearGainDspCoefficient GetLinearGainDspCoefficient(int unitNumber, DspItemNumber coefficientNumber, ushort coefficientIndex)
        {
            var coefficientManager = GetCoefficientManager(coefficientNumber, unitNumber);
            return coefficientManager?.GetLinearGainDspCoefficient(coefficientNumber, coefficientIndex);
        }

        public IReadOnlyList<LinearGainDspCoefficient> GetLinearGainDspCoefficients(int unitNumber, DspItemNumber coefficientNumber, IReadOnlyList<ushort> coefficientIndices)
        {
            var coefficientManager = GetCoefficientManager(coefficientNumber, unitNumber);
            return coefficientManager?.GetLinearGainDspCoefficients(coefficientNumber, coefficientIndices);
        }

        /// <summary>
        /// Collects linear-gain coefficients across units exactly as the bool variant does,
        /// including skipping units without a manager.
        /// </summary>
        public bool GetLinearGainDspCoefficients(DspItemNumber coefficientNumber, AssignerRegularity regularity, int regular, out IReadOnlyList<LinearGainDspCoefficient> coefficients, int instanceNumber = 0)
        {
            if (coefficientNumber.GetIndicesAndUnits(regularity, regular, out var coefficientIndices, out var unitNumbers, instanceNumber))
            {
                var results = new List<LinearGainDspCoefficient>();
                foreach (var unitNumber in unitNumbers)
                {
                    var coefficientManager = GetCoefficientManager(coefficientNumber, unitNumber);
                    if (coefficientManager != null)
                    {
                        results.AddRange(coefficientManager.GetLinearGainDspCoefficients(coefficientNumber, coefficientIndices));
                    }
                }

                if (results.Count > 0)
                {
                    coefficients = results;
                    return true;
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, $"Failed to find coefficient indices and units for {coefficientNumber} for {regularity} regular:{regular} instanceNumber:{instanceNumber}");
            }
            coefficients = null;
            return false;
        }

        public IReadOnlyList<SelectionDspCoefficient> GetSelectionDspCoefficients(int unitNumber, DspItemNumber coefficientNumber, IReadOnlyList<ushort> coefficientIndices)
        {
            var coefficientManager = GetCoefficientManager(coefficientNumber, unitNumber);
            return coefficientManager?.GetSelectionDspCoefficients(coefficientNumber, coefficientIndices);
        }

        /// <summary>
        /// Collects selection coefficients across units in the same way as the bool and linear-gain
        /// variants.
        /// </summary>
        public bool GetSelectionDspCoefficients(DspItemNumber coefficientNumber, AssignerRegularity regularity, int regular, out IReadOnlyList<SelectionDspCoefficient> coefficients, int instanceNumber = 0)
        {
            if (coefficientNumber.GetIndicesAndUnits(regularity, regular, out var coefficientIndices, out var unitNumbers, instanceNumber))
            {
                var results = new List<SelectionDspCoefficient>();
                foreach (var unitNumber in unitNumbers)
                {
                    var coefficientManager = GetCoefficientManager(coefficientNumber, unitNumber);
                    if (coefficientManager != null)
                    {
                        results.AddRange(coefficientManager.GetSelectionDspCoefficients(coefficientNumber, coefficientIndices));
                    }
                }

                if (results.Count > 0)
                {
                    coefficients = results;
                    return true;
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, $"Failed to find coefficient indices and units for {coefficientNumber} for {regularity} regular:{regular} instanceNumber:{instanceNumber}");
            }
            coefficients = null;
            return false;
        }

        /// <summary>
        /// Builds a bool generic function bound to a single parameter, using
        /// parameterRegularAndRegularity for the position when it is given and functionId
        /// otherwise.
        /// </summary>
        public bool GetParameterBoolGenericFunction(DspItemNumber parameterNumber, FunctionId functionId, BoolValueEventArgs initValue,
                                                         IReadOnlyList<string> legends, GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow,
                                                         out ParameterBoolGenericFunction function, int instanceNumber = 0, RegularAndRegularity parameterRegularAndRegularity = null)
        {
            // When the override object is null, both regularity and regular come from functionId.
            var parameterRegularity = parameterRegularAndRegularity?.Regularity ?? functionId.Regularity;
            var parameterRegular = parameterRegularAndRegularity?.Regular ?? functionId.Regular;
            if (parameterNumber.GetIndicesAndUnits(parameterRegularity, parameterRegular, out var parameterIndices, out var unitNumbers, instanceNumber))
            {
                // Only element 0 of each list is used below; any further indices or units would
                // not be used.
                PriroraAssert.Assert((parameterIndices.Count == 1 && unitNumbers.Count == 1), "We expect Regular, Regularity and Instance to map to a single parameter.");
                // A missing manager falls through to null and false, with the failure traced by
                // GetParameterManager.
                var parameterManager = GetParameterManager(parameterNumber, unitNumbers[0]);
                if (parameterManager != null)
                {
                    function = parameterManager.CreateParameterBoolGenericFunction(parameterNumber, parameterIndices[0], functionId, initValue, legends, storageClass, onConnectionFlow);
                    // True only when the manager actually created a function.
                    return (function != null);
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, $"Failed to find parameter indices and units for {parameterNumber} for {functionId.Regularity} regular:{functionId.Regular} instanceNumber:{instanceNumber}");
            }
            function = null;
            return false;
        }

        /// <summary>
        /// Same flow as the bool variant, but there is no initial value to pass to the manager.
        /// </summary>
        public bool GetParameterLinearGainGenericFunction(DspItemNumber parameterNumber, FunctionId functionId,
                                                               IReadOnlyList<string> legends, GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow,
                                                               out ParameterLinearGainGenericFunction function, int instanceNumber = 0, RegularAndRegularity parameterRegularAndRegularity = null)
        {
            var parameterRegularity = parameterRegularAndRegularity?.Regularity ?? functionId.Regularity;
            var parameterRegular = parameterRegularAndRegularity?.Regular ?? functionId.Regular;
            if (parameterNumber.GetIndicesAndUnits(parameterRegularity, parameterRegular, out var parameterIndices, out var unitNumbers, instanceNumber))
            {
                PriroraAssert.Assert((parameterIndices.Count == 1 && unitNumbers.Count == 1), "We expect Regular, Regularity and Instance to map to a single parameter.");

                var parameterManager = GetParameterManager(parameterNumber, unitNumbers[0]);
                if (parameterManager != null)
                {
                    function = parameterManager.CreateParameterLinearGainGenericFunction(parameterNumber, parameterIndices[0], functionId, legends, storageClass, onConnectionFlow);
                    return function != null;
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, $"Failed to find parameter indices and units for {parameterNumber} for {functionId.Regularity} regular:{functionId.Regular} instanceNumber:{instanceNumber}");
            }
            function = null;
            return false;
        }

        /// <summary>
        /// legends arrives as a string array and is passed to a manager parameter typed
        /// IReadOnlyList&lt;string&gt;, which arrays satisfy.
        /// </summary>
        public bool GetParameterIntGenericFunction(DspItemNumber parameterNumber, FunctionId functionId,
                                                        string[] legends, GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow,
                                                        out ParameterIntGenericFunction function, int instanceNumber = 0, RegularAndRegularity parameterRegularAndRegularity = null)
        {
            var parameterRegularity = parameterRegularAndRegularity?.Regularity ?? functionId.Regularity;
            var parameterRegular = parameterRegularAndRegularity?.Regular ?? functionId.Regular;
            if (parameterNumber.GetIndicesAndUnits(parameterRegularity, parameterRegular, out var parameterIndices, out var unitNumbers, instanceNumber))
            {
                PriroraAssert.Assert((parameterIndices.Count == 1 && unitNumbers.Count == 1), "We expect Regular, Regularity and Instance to map to a single parameter.");

                var parameterManager = GetParameterManager(parameterNumber, unitNumbers[0]);
                if (parameterManager != null)
                {
                    function = parameterManager.CreateParameterIntGenericFunction(parameterNumber, parameterIndices[0], functionId, legends, storageClass, onConnectionFlow);
                    return function != null;
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, $"Failed to find parameter indices and units for {parameterNumber} for {functionId.Regularity} regular:{functionId.Regular} instanceNumber:{instanceNumber}");
            }
            function = null;
            return false;
        }

        /// <summary>
        /// The two converters map between the raw ushort parameter value and TEnum; their nullable
        /// results let either side report a value with no counterpart. Both are passed to the
        /// manager as given.
        /// </summary>
        public bool GetParameterSelectionGenericFunction<TEnum>(DspItemNumber parameterNumber, FunctionId functionId,
                                                              string[] legends, GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow,
                                                              out ParameterSelectionGenericFunction<TEnum> function, Func<ushort, TEnum?> ushortToEnumConvertor, Func<TEnum, ushort?> enumToUshortConvertor,
                                                              int instanceNumber = 0, RegularAndRegularity parameterRegularAndRegularity = null)
            where TEnum : struct, Enum
        {
            var parameterRegularity = parameterRegularAndRegularity?.Regularity ?? functionId.Regularity;
            var parameterRegular = parameterRegularAndRegularity?.Regular ?? functionId.Regular;
            if (parameterNumber.GetIndicesAndUnits(parameterRegularity, parameterRegular, out var parameterIndices, out var unitNumbers, instanceNumber))
            {
                PriroraAssert.Assert((parameterIndices.Count == 1 && unitNumbers.Count == 1), "We expect Regular, Regularity and Instance to map to a single parameter.");
                var parameterManager = GetParameterManager(parameterNumber, unitNumbers[0]);
                if (parameterManager != null)
                {
                    // The type argument is stated explicitly and the converters travel with it, so
                    // the manager builds a function for the same TEnum the caller asked for.
                    function = parameterManager.CreateParameterSelectionGenericFunction<TEnum>(parameterNumber, parameterIndices[0], functionId, legends, storageClass, onConnectionFlow, ushortToEnumConvertor, enumToUshortConvertor);
                    return function != null;
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, $"Failed to find parameter indices and units for {parameterNumber} for {functionId.Regularity} regular:{functionId.Regular} instanceNumber:{instanceNumber}");
            }
            function = null;
            return false;
        }
    }
}
