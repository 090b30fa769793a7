/*
 * Keeps a table of DSP coefficient managers and parameter managers, keyed first by the runtime
 * type of a DspItemNumber and then by unit number, and routes requests to them. Managers are
 * registered up front through the two Register methods, and every later lookup goes through
 * GetCoefficientManager or GetParameterManager, which log an error and return null when no manager
 * is registered. The single-unit getters hand the call straight to one manager. The
 * regularity-based overloads first ask the item number to resolve indices and units through
 * GetIndicesAndUnits. They then either gather coefficients across all resolved units, or create
 * one parameter generic function on the single resolved unit.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.Assigner;
using PRIRORA.GenericFunctionLib;
using PRIRORA.Severity;
using PRIRORA.IxmeZo;
using PRIRORA.IxmeZo.DspCoefficients;
using PRIRORA.IxmeZo.Assigner;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.IxmeZo.DspManagement
{
    /// <summary>
    /// Both tables start empty, so registration has to happen before any getter can return a
    /// non-null result.
    /// </summary>
    public class DspManagerStore : Singleton<DspManagerStore>
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(DspManagerStore), SourceLevels.Information);

        /// <summary>
        /// The outer key is the concrete DspItemNumber subclass and the inner key is the unit
        /// number, so the same item type can have a separate manager on each unit.
        /// </summary>
        private readonly Dictionary<Type, Dictionary<int, DspCoefficientManager>> m_dspCoefficientManagers = new Dictionary<Type, Dictionary<int, DspCoefficientManager>>();
        /// <summary>
        /// Parameter managers are held through the non-generic DspParameterManager base, which lets
        /// managers built on different generic arguments share one table.
        /// </summary>
        private readonly Dictionary<Type, Dictionary<int, DspParameterManager>> m_dspParameterManagers = new Dictionary<Type, Dictionary<int, DspParameterManager>>();

        /// <summary>
        /// Registers a coefficient manager under an item type and a unit, creating the inner
        /// per-unit table on the first registration for that type. The inner Dictionary.Add throws
        /// ArgumentException if the same type and unit pair is registered twice.
        /// </summary>
        public void RegisterCoefficientManager(Type dspItemType, int unitNumber, DspCoefficientManager manager)
        {
            if (m_dspCoefficientManagers.TryGetValue(dspItemType, out var managersPerUnit))
                managersPerUnit.Add(unitNumber, manager);
            else
                m_dspCoefficientManagers.Add(dspItemType, new Dictionary<int, DspCoefficientManager>() { { unitNumber, manager } });
        }

        /// <summary>
        /// Works the same way as RegisterCoefficientManager, but fills the parameter table, and
        /// also throws on a duplicate type and unit pair.
        /// </summary>
        public void RegisterParameterManager(Type dspItemType, int unitNumber, DspParameterManager manager)
        {
            if (m_dspParameterManagers.TryGetValue(dspItemType, out var managersPerUnit))
                managersPerUnit.Add(unitNumber, manager);
            else
                m_dspParameterManagers.Add(dspItemType, new Dictionary<int, DspParameterManager>() { { unitNumber, manager } });
        }

        /// <summary>
        /// The lookup uses itemNumber.GetType(), so a manager is found only if it was registered
        /// with the item number's exact runtime type; registering under a base type will not match.
        /// When there is no match, the cast to TraceSource selects its three-argument TraceEvent
        /// overload with event id 0, logs an error and returns null.
        /// </summary>
        private DspCoefficientManager? GetCoefficientManager(DspItemNumber itemNumber, int unitNumber)
        {
            if (m_dspCoefficientManagers.TryGetValue(itemNumber.GetType(), out var managersPerUnit) && managersPerUnit.TryGetValue(unitNumber, out var manager))
                return manager;

            ((TraceSource) s_trace).TraceEvent(TraceEventType.Error, 0, $"GetManager: No coefficient manager registered for items of type {itemNumber.GetType()} on unit {unitNumber}");
            return null;
        }

        /// <summary>
        /// Mirrors GetCoefficientManager against the parameter table, logging and returning null
        /// when the type or unit is missing.
        /// </summary>
        private DspParameterManager? GetParameterManager(DspItemNumber itemNumber, int unitNumber)
        {
            if (m_dspParameterManagers.TryGetValue(itemNumber.GetType(), out var managersPerUnit) && managersPerUnit.TryGetValue(unitNumber, out var manager))
                return manager;

            ((TraceSource) s_trace).TraceEvent(TraceEventType.Error, 0, $"GetManager: No parameter manager registered for items of type {itemNumber.GetType()} on unit {unitNumber}");
            return null;
        }

        /// <summary>
        /// Returns null when no manager is registered for this item type and unit. Otherwise it
        /// returns whatever that manager returns for the single index.
        /// </summary>
        public BoolDspCoefficient? GetBoolDspCoefficient(int unitNumber, DspItemNumber coefficientNumber, ushort coefficientIndex)
        {
            return GetCoefficientManager(coefficientNumber, unitNumber)?.GetBoolDspCoefficient(coefficientNumber, coefficientIndex);
        }

        /// <summary>
        /// Passes the whole index list to the one manager for this unit, and returns null if no
        /// manager is registered.
        /// </summary>
        public IReadOnlyList<BoolDspCoefficient>? GetBoolDspCoefficients(int unitNumber, DspItemNumber coefficientNumber, IReadOnlyList<ushort> coefficientIndices)
        {
            return GetCoefficientManager(coefficientNumber, unitNumber)?.GetBoolDspCoefficients(coefficientNumber, coefficientIndices);
        }

        /// <summary>
        /// Resolves the regularity, regular and instance number into a set of indices and a set of
        /// units. The same index list is then requested from each unit's manager, and the results
        /// are concatenated in unit order. For example, with units [1, 2] and indices [0, 3], unit
        /// 1's coefficients are added before unit 2's; if each manager returns two, the output
        /// holds four.
        /// </summary>
        public bool GetBoolDspCoefficients(DspItemNumber coefficientNumber, AssignerRegularity regularity, int regular, out IReadOnlyList<BoolDspCoefficient>? coefficients, int instanceNumber = 0)
        {
            if (coefficientNumber.GetIndicesAndUnits(regularity, regular, out var coefficientIndices, out var regularComponents, instanceNumber))
            {
                var tempCoefficients = new List<BoolDspCoefficient>();
                // A unit without a registered manager is skipped after GetCoefficientManager logs
                // it, so the result can be partial.
                foreach (var unit in regularComponents!)
                {
                    var coefficientManager = GetCoefficientManager(coefficientNumber, unit);
                    if (coefficientManager is not null)
                        tempCoefficients.AddRange(coefficientManager.GetBoolDspCoefficients(coefficientNumber, coefficientIndices!)!);
                }

                // The method returns true only if at least one coefficient was gathered. When
                // every unit is missing a manager, or every manager returns an empty list, it
                // falls through and returns false with a null output.
                if (tempCoefficients.Count > 0)
                {
                    coefficients = tempCoefficients;
                    return true;
                }
            }
            else
                s_trace.TraceEvent(TraceEventType.Error, $"Failed to find coefficient indices and units for {coefficientNumber} for {regularity} regular:{regular} instanceNumber:{instanceNumber}");
            // This is also the path taken when GetIndicesAndUnits fails, after its error has been
            // logged.
            coefficients = null;
            return false;
        }

        /// <summary>
        /// Single-index linear gain lookup on one unit, returning null when no manager is
        /// registered.
        /// </summary>
        public LinearGainDspCoefficient? GetLinearGainDspCoefficient(int unitNumber, DspItemNumber coefficientNumber, ushort coefficientIndex)
        {
            return GetCoefficientManager(coefficientNumber, unitNumber)?.GetLinearGainDspCoefficient(coefficientNumber, coefficientIndex);
        }

        public IReadOnlyList<LinearGainDspCoefficient>? GetLinearGainDspCoefficients(int unitNumber, DspItemNumber coefficientNumber, IReadOnlyList<ushort> coefficientIndices)
        {
            return GetCoefficientManager(coefficientNumber, unitNumber)?.GetLinearGainDspCoefficients(coefficientNumber, coefficientIndices);
        }

        /// <summary>
        /// Uses the same gather-across-units scheme as the bool overload, with
        /// LinearGainDspCoefficient results. It returns false when resolution fails or nothing is
        /// gathered.
        /// </summary>
        public bool GetLinearGainDspCoefficients(DspItemNumber coefficientNumber, AssignerRegularity regularity, int regular, out IReadOnlyList<LinearGainDspCoefficient>? coefficients, int instanceNumber = 0)
        {
            if (coefficientNumber.GetIndicesAndUnits(regularity, regular, out var coefficientIndices, out var regularComponents, instanceNumber))
            {
                var tempCoefficients = new List<LinearGainDspCoefficient>();
                foreach (var unit in regularComponents!)
                {
                    var coefficientManager = GetCoefficientManager(coefficientNumber, unit);
                    if (coefficientManager is not null)
                        tempCoefficients.AddRange(coefficientManager.GetLinearGainDspCoefficients(coefficientNumber, coefficientIndices!)!);
                }

                if (tempCoefficients.Count > 0)
                {
                    coefficients = tempCoefficients;
                    return true;
                }
            }
            else
                s_trace.TraceEvent(TraceEventType.Error, $"Failed to find coefficient indices and units for {coefficientNumber} for {regularity} regular:{regular} instanceNumber:{instanceNumber}");
            coefficients = null;
            return false;
        }

        /// <summary>
        /// Selection coefficients are offered only as a list lookup; this class has no single-index
        /// selection getter.
        /// </summary>
        public IReadOnlyList<SelectionDspCoefficient>? GetSelectionDspCoefficients(int unitNumber, DspItemNumber coefficientNumber, IReadOnlyList<ushort> coefficientIndices)
        {
            return GetCoefficientManager(coefficientNumber, unitNumber)?.GetSelectionDspCoefficients(coefficientNumber, coefficientIndices);
        }

        /// <summary>
        /// Uses the same gather-across-units scheme as the bool overload, with
        /// SelectionDspCoefficient results.
        /// </summary>
        public bool GetSelectionDspCoefficients(DspItemNumber coefficientNumber, AssignerRegularity regularity, int regular, out IReadOnlyList<SelectionDspCoefficient>? coefficients, int instanceNumber = 0)
        {
            if (coefficientNumber.GetIndicesAndUnits(regularity, regular, out var coefficientIndices, out var regularComponents, instanceNumber))
            {
                var tempCoefficients = new List<SelectionDspCoefficient>();
                foreach (var unit in regularComponents!)
                {
                    var coefficientManager = GetCoefficientManager(coefficientNumber, unit);
                    if (coefficientManager is not null)
                        tempCoefficients.AddRange(coefficientManager.GetSelectionDspCoefficients(coefficientNumber, coefficientIndices!)!);
                }

                if (tempCoefficients.Count > 0)
                {
                    coefficients = tempCoefficients;
                    return true;
                }
            }
            else
                s_trace.TraceEvent(TraceEventType.Error, $"Failed to find coefficient indices and units for {coefficientNumber} for {regularity} regular:{regular} instanceNumber:{instanceNumber}");
            coefficients = null;
            return false;
        }

        /// <summary>
        /// Creates a bool generic function bound to exactly one parameter on one unit. It returns
        /// true only when the manager exists and its factory returns a non-null function. Otherwise
        /// the out value is null and the result is false.
        /// </summary>
        public bool GetParameterBoolGenericFunction(DspItemNumber parameterNumber, FunctionId functionId, BoolValueEventArgs initValue, string[]? legends, GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow, out ParameterBoolGenericFunction? function, int instanceNumber = 0, RegularAndRegularity? parameterRegularAndRegularity = null)
        {
            // A supplied parameterRegularAndRegularity overrides the function id's own regularity
            // and regular for the lookup, so a function can be bound to a parameter that sits on a
            // different regular.
            var regularity = parameterRegularAndRegularity?.Regularity ?? functionId.Regularity;
            var regular = parameterRegularAndRegularity?.Regular ?? functionId.Regular;

            if (parameterNumber.GetIndicesAndUnits(regularity, regular, out var parameterIndices, out var regularComponents, instanceNumber))
            {
                // Only the first index and the first unit are used below. The assertion states
                // that the resolution must give exactly one of each.
                PriroraAssert.Assert(parameterIndices!.Count == 1 && regularComponents!.Count == 1, $"We expect Regular, Regularity and Instance to map to a single parameter.");

                // If no parameter manager is registered for this type and unit,
                // GetParameterManager logs the error and execution falls through to return false.
                var parameterManager = GetParameterManager(parameterNumber, regularComponents![0]);
                if (parameterManager is not null)
                {
                    function = parameterManager.CreateParameterBoolGenericFunction(parameterNumber, parameterIndices![0], functionId, initValue, legends, storageClass, onConnectionFlow);
                    return function is not null;
                }
            }
            else
                s_trace.TraceEvent(TraceEventType.Error, $"Failed to find parameter indices and units for {parameterNumber} for {functionId.Regularity} regular:{functionId.Regular} instanceNumber:{instanceNumber}");
            
            // Reached when resolution fails or the manager is missing.
            function = null;
            return false;
        }

        /// <summary>
        /// Follows the same steps as the bool variant, without an initial value, and dispatches to
        /// CreateParameterLinearGainGenericFunction.
        /// </summary>
        public bool GetParameterLinearGainGenericFunction(DspItemNumber parameterNumber, FunctionId functionId, string[]? legends, GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow, out ParameterLinearGainGenericFunction? function, int instanceNumber = 0, RegularAndRegularity? parameterRegularAndRegularity = null)
        {
            var regularity = parameterRegularAndRegularity?.Regularity ?? functionId.Regularity;
            var regular = parameterRegularAndRegularity?.Regular ?? functionId.Regular;

            if (parameterNumber.GetIndicesAndUnits(regularity, regular, out var parameterIndices, out var regularComponents, instanceNumber))
            {
                PriroraAssert.Assert(parameterIndices!.Count == 1 && regularComponents!.Count == 1, $"We expect Regular, Regularity and Instance to map to a single parameter.");

                var parameterManager = GetParameterManager(parameterNumber, regularComponents![0]);
                if (parameterManager is not null)
                {
                    function = parameterManager.CreateParameterLinearGainGenericFunction(parameterNumber, parameterIndices![0], functionId, legends, storageClass, onConnectionFlow);
                    return function is not null;
                }
            }
            else
                s_trace.TraceEvent(TraceEventType.Error, $"Failed to find parameter indices and units for {parameterNumber} for {functionId.Regularity} regular:{functionId.Regular} instanceNumber:{instanceNumber}");
            
            function = null;
            return false;
        }

        /// <summary>
        /// Follows the same steps as the bool variant, without an initial value, and dispatches to
        /// CreateParameterIntGenericFunction.
        /// </summary>
        public bool GetParameterIntGenericFunction(DspItemNumber parameterNumber, FunctionId functionId, string[]? legends, GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow, out ParameterIntGenericFunction? function, int instanceNumber = 0, RegularAndRegularity? parameterRegularAndRegularity = null)
        {
            var regularity = parameterRegularAndRegularity?.Regularity ?? functionId.Regularity;
            var regular = parameterRegularAndRegularity?.Regular ?? functionId.Regular;

            if (parameterNumber.GetIndicesAndUnits(regularity, regular, out var parameterIndices, out var regularComponents, instanceNumber))
            {
                PriroraAssert.Assert(parameterIndices!.Count == 1 && regularComponents!.Count == 1, $"We expect Regular, Regularity and Instance to map to a single parameter.");

                var parameterManager = GetParameterManager(parameterNumber, regularComponents![0]);
                if (parameterManager is not null)
                {
                    function = parameterManager.CreateParameterIntGenericFunction(parameterNumber, parameterIndices![0], functionId, legends, storageClass, onConnectionFlow);
                    return function is not null;
                }
            }
            else
                s_trace.TraceEvent(TraceEventType.Error, $"Failed to find parameter indices and units for {parameterNumber} for {functionId.Regularity} regular:{functionId.Regular} instanceNumber:{instanceNumber}");
            
            function = null;
            return false;
        }

        /// <summary>
        /// Follows the same steps as the bool variant for an enum-valued selection parameter. The
        /// two converters are passed through unchanged to map between the raw ushort value and
        /// TEnum in each direction.
        /// </summary>
        public bool GetParameterSelectionGenericFunction<TEnum>(DspItemNumber parameterNumber, FunctionId functionId, string[]? legends, GenericFunctionStorageClass storageClass, OnConnectionDataFlow onConnectionFlow, out ParameterSelectionGenericFunction<TEnum>? function, Func<ushort, TEnum?> ushortToEnumConvertor, Func<TEnum, ushort?> enumToUshortConvertor, int instanceNumber = 0, RegularAndRegularity? parameterRegularAndRegularity = null)
            where TEnum : struct, Enum
        {
            var regularity = parameterRegularAndRegularity?.Regularity ?? functionId.Regularity;
            var regular = parameterRegularAndRegularity?.Regular ?? functionId.Regular;

            if (parameterNumber.GetIndicesAndUnits(regularity, regular, out var parameterIndices, out var regularComponents, instanceNumber))
            {
                PriroraAssert.Assert(parameterIndices!.Count == 1 && regularComponents!.Count == 1, $"We expect Regular, Regularity and Instance to map to a single parameter.");

                var parameterManager = GetParameterManager(parameterNumber, regularComponents![0]);
                if (parameterManager is not null)
                {
                    function = parameterManager.CreateParameterSelectionGenericFunction<TEnum>(parameterNumber, parameterIndices![0], functionId, legends, storageClass, onConnectionFlow, ushortToEnumConvertor, enumToUshortConvertor);
                    return function is not null;
                }
            }
            else
                s_trace.TraceEvent(TraceEventType.Error, $"Failed to find parameter indices and units for {parameterNumber} for {functionId.Regularity} regular:{functionId.Regular} instanceNumber:{instanceNumber}");
            
            function = null;
            return false;
        }
    }
}
