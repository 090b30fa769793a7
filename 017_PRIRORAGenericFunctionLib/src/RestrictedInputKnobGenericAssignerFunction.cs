/*
 * A knob whose real input is limited to a set of allowed values taken from a
 * RestrictedInputIntRealGenericFunction. CollatePrepareData makes sure the prepare data is a
 * RestrictedRealPrepareEventArgs carrying that set and then lets the base fill in the rest.
 * AssignerAction lets the base knob compute the value and then marks the action as ignored when
 * the value is not in the set. A null set of allowed values places no restriction.
 */
using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// A generic assigner function for a knob that limits input to specific values
    /// </summary>
    public class RestrictedInputKnobGenericAssignerFunction : KnobGenericAssignerFunction
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("RestrictedInputKnobGenericAssignerFunction");
        /// <summary>
        /// The generic function is kept with its specific type, so ValidInputValues can be read
        /// without a cast.
        /// </summary>
        private readonly RestrictedInputIntRealGenericFunction m_restrictedInputIntRealGenericFunction;

        public RestrictedInputKnobGenericAssignerFunction(
            FunctionId functionId,
            DisplayAs displayAs,
            string[] legends,
            RestrictedInputIntRealGenericFunction genFunc,
            bool inverted = false,
            ScaleType scale = ScaleType.ScaleTypeLinear,
            double accelerateBelow = double.NaN,
            double accelerateAbove = double.NaN,
            double travelMultiplier = 1.0,
            DisplayUnits displayUnits = DisplayUnits.DisplayUnitsText,
            LinkBehaviour linkingBehaviour = LinkBehaviour.Auto)
            : base(
                functionId,
                displayAs,
                legends,
                genFunc,
                inverted,
                scale,
                accelerateBelow: accelerateBelow,
                accelerateAbove: accelerateAbove,
                travelMultiplier: travelMultiplier,
                displayUnits: displayUnits,
                linkingBehaviour: linkingBehaviour)
        {
            m_restrictedInputIntRealGenericFunction = genFunc;
        }
        public RestrictedInputKnobGenericAssignerFunction(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            DisplayAs displayAs,
            string[] legends,
            RestrictedInputIntRealGenericFunction genFunc,
            bool inverted = false,
            ScaleType scale = ScaleType.ScaleTypeLinear,
            double accelerateBelow = double.NaN,
            double accelerateAbove = double.NaN,
            double travelMultiplier = 1.0,
            DisplayUnits displayUnits = DisplayUnits.DisplayUnitsText,
            LinkBehaviour linkingBehaviour = LinkBehaviour.Auto)
            : this(
                new FunctionId(name, regularity, regular, index),
                displayAs,
                legends,
                genFunc,
                inverted,
                scale,
                accelerateBelow: accelerateBelow,
                accelerateAbove: accelerateAbove,
                travelMultiplier: travelMultiplier,
                displayUnits: displayUnits,
                linkingBehaviour: linkingBehaviour)
        {
        }

        protected override void CollatePrepareData()
        {
            // If PrepareData is null or of any other type, a new RestrictedRealPrepareEventArgs
            // replaces it, and prepare data of any other type is dropped.
            if (!(PrepareData is RestrictedRealPrepareEventArgs prepData))
            {
                prepData = new RestrictedRealPrepareEventArgs();
                PrepareData = prepData;
            }
            // With no restricted generic function, ValidValues is left as it was on the prepare
            // data object.
            if (m_restrictedInputIntRealGenericFunction != null)
            {
                prepData.ValidValues =
                    m_restrictedInputIntRealGenericFunction.ValidInputValues;
            }
            // The base collation runs last, on the restricted prepare data object that now holds
            // the valid values.
            base.CollatePrepareData();
        }

        public override ValueEventArgs AssignerAction(
            ValueEventArgs currentDisplayValue,
            ValueEventArgs currentUngroupedValue,
            ValueEventArgs linkedRawInputVal,
            out bool ignoreAction)
        {
            var baseVal = base.AssignerAction(currentDisplayValue, currentUngroupedValue, linkedRawInputVal, out ignoreAction);
            var preConvertVal = baseVal as RealValueEventArgs;
            // A non-real result cannot be checked against the set, so it is logged and returned
            // with whatever ignoreAction the base chose.
            if (preConvertVal == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Invalid ValueEventArgs.");
                return baseVal;
            }

            var validValues = m_restrictedInputIntRealGenericFunction.ValidInputValues;
            if (validValues != null)
            {
                // The OR keeps an ignore that the base already decided on. Example: with allowed
                // values {1, 2, 4}, a computed 3 sets ignoreAction to true, but the value is still
                // returned.
                ignoreAction = ignoreAction || !validValues.Contains(preConvertVal.RealValue);
            }
            return preConvertVal;
        }
    }
}
