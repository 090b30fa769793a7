/*
 * Bridges a function whose value is one entry of an enum to a real-valued assigner function, so a
 * roller, meter or text display can step through the entries. The constructor builds an
 * EnumControl, which it assigns to the enum function, and an EnumRealFunction, which it exposes
 * through RealAssignerFunction. Enum values from the enum function arrive in EnumControl.Display,
 * are mapped to a position and sent to the real function's displays. Real input arrives in
 * EnumRealFunction.Input, is mapped back to an entry and sent through the control. Prepare data
 * from the enum function replaces the list of valid entries and the real range under
 * m_valueRangeLock, and CollatePrepareData then reports that range as the real function's travel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.AssignerLib
{

    public class EnumToReal<TEnum> where TEnum : struct
    {

        #region Class data

        /// <summary>
        /// Legends given to every real function until the enum function supplies its own.
        /// </summary>
        private static readonly string[] s_defaultLegends = { "----" };
        #endregion Class data

        #region Instance data

        /// <summary>
        /// When set, a list of two or more entries is padded to at least this many positions by
        /// repeating its last entry; null turns padding off.
        /// </summary>
        private readonly int? m_minNumSteps;
        /// <summary>
        /// Scales encoder deltas on the real function (its TravelMultiplier); 1 leaves them as
        /// they are.
        /// </summary>
        private readonly double m_customDeltaOffsetScaling;
        /// <summary>
        /// Valid entries in position order. The whole list is replaced rather than edited, and only
        /// while m_valueRangeLock is held.
        /// </summary>
        private List<TEnum> m_validEnumValues;
        /// <summary>
        /// Guards m_validEnumValues and m_maxRealValue together, so a mapping never sees a list
        /// that does not match its range.
        /// </summary>
        private readonly object m_valueRangeLock = new object();
        private const double MinRealValue = 0.0D;
        /// <summary>
        /// Top of the real range: the entry count minus one, but never below 1.
        /// </summary>
        private double m_maxRealValue;
        private readonly EnumControl<TEnum> m_enumControl;
        private readonly EnumRealFunction<TEnum> m_realFunction;
        /// <summary>
        /// Last entry sent to the enum function. A repeat of the same real input is not sent again
        /// until the enum function reports a different entry.
        /// </summary>
        private TEnum? m_cachedSendValue = null; 
        #endregion Instance data

        public AssignerFunction RealAssignerFunction => m_realFunction;

        #region Construction/destruction
        /// <summary>
        /// Builds the FunctionId from its parts and keeps the default delta scaling of 1.0.
        /// </summary>
        public EnumToReal(string enumFunctionName,
            AssignerRegularity enumFunctionRegularity,
            int enumFunctionRegular,
            int enumFunctionIndex,
            string realFunctionName,
            int? minNumSteps = null) :
                this(new FunctionId(enumFunctionName, enumFunctionRegularity,
                    enumFunctionRegular, enumFunctionIndex),
                    realFunctionName, minNumSteps)
        {
        }
        public EnumToReal(FunctionId enumFunctionId, string realFunctionName, int? minNumSteps = null, double customDeltaOffsetScaling = 1.0)
        {
            m_minNumSteps = minNumSteps;
            m_customDeltaOffsetScaling = customDeltaOffsetScaling;

            // The list and range exist before the control and function are built, so the mapping
            // helpers and CollatePrepareData always have a list to work on.
            m_validEnumValues = new List<TEnum>();
            CalculateRealValueRange();

            string enumControlName = realFunctionName + ".EnumToRealCtrl";
            m_enumControl = new EnumControl<TEnum>(enumControlName,
                enumFunctionId.Regularity, enumFunctionId.Regular, enumFunctionId.Index, this);

            // We don't control the display units of the real function: it depends on the enum entries in the function
            // we're mapping to.
            m_realFunction = new EnumRealFunction<TEnum>(realFunctionName,
                enumFunctionId.Regularity, enumFunctionId.Regular, enumFunctionId.Index, this, s_defaultLegends);

            // Create the Enum function (eg, an AlxSmartSelect).
            Assigner.TheAssigner.AssignById(m_enumControl, enumFunctionId);
        }
        #endregion Construction/destruction

        #region Event handlers
        /// <summary>
        /// Called when the enum function displays a value. An entry missing from the current list
        /// is logged and shown at position 0.
        /// </summary>
        private void EnumValueChanged(TEnum newEnumValue)
        {
            // Send the function (display) an event with the real value for this enum value.
            double? newValue = MapEnumToRealValue(newEnumValue);
            if (newValue == null)
            {
                EnumToRealTrace.Trace.TraceEvent(TraceEventType.Error, 
                    "EnumValueChanged: Failed to find real value for enum entry {0}", newEnumValue);
                newValue = 0.0;
            }
            m_realFunction.SetRealAndEnumValue(newValue.Value, newEnumValue);

            // Mark that we've received the change from the event that we sent.
            if (m_cachedSendValue != null)
            {
                // A different entry means the enum function has moved away from what was last
                // sent, so the cache is cleared and the next matching input is sent again.
                if (!m_cachedSendValue.Value.Equals(newEnumValue))
                {
                    m_cachedSendValue = null;
                }
            }
        }

        private void SelectEnumForRealValueInput(double realValueInput, short originatingSurfaceId)
        {
            TEnum? newEnumValue = MapRealValueToEnum(realValueInput);
            if (newEnumValue != null)
            {
                // Nullable Equals compares with the boxed cache, so a null cache never matches.
                if (!newEnumValue.Equals(m_cachedSendValue))
                {
                    // Send the Enum control, and save the enum to avoid potential event feedback loops.
                    m_enumControl.SetEnumValue(newEnumValue.Value, originatingSurfaceId);
                    EnumToRealTrace.Trace.TraceEvent(TraceEventType.Verbose, 
                        "Setting Enum {0} for real value {1}",  newEnumValue,realValueInput);
                    m_cachedSendValue = newEnumValue;
                }
                else
                {
                    EnumToRealTrace.Trace.TraceEvent(TraceEventType.Verbose,
                        "Not sending Enum {0} for real value {1} as it's already been sent.", 
                        newEnumValue, realValueInput);
                }
            }
        }

        /// <summary>
        /// Replaces the valid entries from the enum function's prepare data. For example, with
        /// m_minNumSteps 5 the entries A,B,C become A,B,C,C,C, giving five positions (0 to 4).
        /// Positions 3 and 4 then select C.
        /// </summary>
        private void ControlPrepareDataChanged(PrepareEventArgs e)
        {
            List<TEnum> validEnumValues;
            if (e is EnumPrepareEventArgs<TEnum> enumPrepareArgs)
            {
                validEnumValues = enumPrepareArgs.ValidEnumEntries.ToList();

                // If we're restricting how the function is treated, add duplicate entries as required.
                if (validEnumValues.Count > 1 && validEnumValues.Count < m_minNumSteps)
                {
                    TEnum lastEntry = validEnumValues[validEnumValues.Count - 1];
                    while (validEnumValues.Count < m_minNumSteps)
                    {
                        validEnumValues.Add(lastEntry);
                    }
                }
            }
            else
            {
                // A bare PrepareEventArgs whose output is not valid is an expected 'nothing
                // available' case and is not logged. Either way the list becomes empty.
                if (e.GetType() != typeof(PrepareEventArgs) || e.OutputValid != OutputValidity.NotValid)
                {
                    EnumToRealTrace.Trace.TraceEvent(TraceEventType.Error, "Received unsupported PrepareData {0}", e);
                }
                validEnumValues = new List<TEnum>();
            }

            lock (m_valueRangeLock)
            {
                m_validEnumValues = validEnumValues;
                CalculateRealValueRange();
            }
            // Called outside the lock. The validity it passes on uses the padded count.
            m_realFunction.PassOnPrepareData(e, validEnumValues.Count);
        }
        #endregion Event handlers

        #region Helpers
        // NB: We assume the lock is held.
        private void CalculateRealValueRange()
        {
            // For example, 5 entries give a maximum of 4, while 0, 1 or 2 entries all give 1. Each
            // entry then maps to its own index.
            int numEnumValues = m_validEnumValues.Count;

            m_maxRealValue = Math.Max(numEnumValues - 1, 1);
        }

        /// <summary>
        /// The input is clamped to [0, max] and rounded to the nearest index. For example, with 5
        /// entries, 2.6 gives index 3. Math.Round sends midpoints to the even value, so 2.5 gives
        /// index 2. An empty list still has a maximum of 1, so the index is never below the count
        /// and null is returned.
        /// </summary>
        private TEnum? MapRealValueToEnum(double realValue)
        {
            lock (m_valueRangeLock)
            {
                if (m_validEnumValues.Count == 1)
                {
                    return m_validEnumValues[0];
                }

                realValue = RangeLimitHelper.RangeLimit(realValue, MinRealValue, m_maxRealValue);
                int index = Convert.ToInt32(Math.Round(realValue));
                if (index >= m_validEnumValues.Count)
                {
                    return null;
                }

                return m_validEnumValues[index];
            }
        }

        /// <summary>
        /// Inverse of MapRealValueToEnum. FindIndex takes the first match, so a padded last entry
        /// always maps to its first position. For example, 5 entries at index 3 give 3/4 × 4 = 3.
        /// </summary>
        private double? MapEnumToRealValue(TEnum enumValue)
        {
            lock (m_valueRangeLock)
            {
                int index = m_validEnumValues.FindIndex(new Predicate<TEnum>(curEntry => curEntry.Equals(enumValue)));
                if (index == -1)
                {
                    return null;
                }

                // A single entry always shows at the minimum position.
                if (m_validEnumValues.Count == 1)
                {
                    return MinRealValue;
                }

                return MinRealValue + (index / (double)(m_validEnumValues.Count - 1)
                    * (m_maxRealValue - MinRealValue));
            }
        }
        #endregion Helpers

        #region Classes

        /// <summary>
        /// Connects to the enum function. It forwards that function's display values and prepare
        /// data to the adaptor, and sends enum values and other events back to it.
        /// </summary>
        protected class EnumControl<TConEnum> : AssignerControl where TConEnum : struct
        {
            private readonly EnumToReal<TConEnum> m_adaptor;

            #region Construction/destruction
            public EnumControl(string controlName, AssignerRegularity controlRegularity, int controlRegular, int controlIndex,
                    EnumToReal<TConEnum> adaptor)
                : base(controlName, controlRegularity, controlRegular, controlIndex)
            {
                m_adaptor = adaptor;
            }
            #endregion Construction/destruction

            #region Assigner event handlers
            public override void Display(ValueEventArgs e)
            {
                // Only typed enum values can be mapped. Anything else is logged and dropped.
                if (!(e is EnumValueEventArgs<TConEnum> enumValueEventArgs))
                {
                    EnumToRealTrace.Trace.TraceEvent(TraceEventType.Error, 0,
                        "EnumToReal.Control Display() called but ValueEventArgs ({0}) isn't correct type ({1})",
                        e.GetType(), typeof(EnumValueEventArgs<TConEnum>));
                    return;
                }

                m_adaptor.EnumValueChanged(enumValueEventArgs.EnumValue);
            }

            public override void Prepare(PrepareEventArgs e)
            {
                m_adaptor.ControlPrepareDataChanged(e);
            }
            #endregion Assigner event handlers

            #region Helpers
            public void SetEnumValue(TConEnum newValue, short originatingSurfaceId)
            {
                Send(new EnumValueEventArgs<TConEnum>(newValue, originatingSurfaceId));
            }

            /// <summary>
            /// Sends an event the real function cannot map on to the enum function unchanged.
            /// </summary>
            public void ForwardUnhandledEventArgs(ValueEventArgs e)
            {
                Send(e);
            }
            #endregion Helpers
        }

        /// <summary>
        /// The real-valued function exposed to surfaces, shown as a roller, meter or text. Its
        /// range comes from the adaptor's entry count.
        /// </summary>
        protected class EnumRealFunction<TFuncEnum> : AssignerFunction
            where TFuncEnum : struct
        {
            private readonly EnumToReal<TFuncEnum> m_adaptor;

            #region Construction/destruction
            public EnumRealFunction(string functionToCreateName,
                    AssignerRegularity functionToCreateRegularity,
                    int functionToCreateRegular,
                    int functionToCreateIndex,
                    EnumToReal<TFuncEnum> adaptor,
                    string[] initialLegends)
                : base(functionToCreateName, functionToCreateRegularity, functionToCreateRegular, functionToCreateIndex,
                    DisplayAs.Roller | DisplayAs.Meter | DisplayAs.Text, null)
            {
                m_adaptor = adaptor;

                // Pass on our initial legends, if they were specified.
                AddLegends(initialLegends);
            }
            #endregion Construction/destruction

            #region Assigner event handlers
            protected internal override void Input(ValueEventArgs e)
            {
                // Reset and touch events are passed to the enum function so it can answer with its
                // own legends. Other non-real events are logged and dropped.
                if (!(e is RealValueEventArgs realValueEventArgs))
                {
                    // Special case for resets and touches: we want our legends.
                    if (e is ResetValueEventArgs || e is TouchValueEventArgs)
                    {
                        m_adaptor.m_enumControl.ForwardUnhandledEventArgs(e);
                    }
                    else
                    {
                        EnumToRealTrace.Trace.TraceEvent(TraceEventType.Error, 0,
                            "EnumToReal.Function.Input() called, but value isn't an expected type: {0}", e);
                    }
                    return;
                }

                short originatingSurfaceId = realValueEventArgs.SurfaceId;

                m_adaptor.SelectEnumForRealValueInput(realValueEventArgs.RealValue, originatingSurfaceId);
            }
            #endregion Assigner event handlers

            #region Helpers
            /// <summary>
            /// The text shown is the entry's ToDescription. It is empty when TFuncEnum is not an
            /// enum type, because the cast to Enum then gives null.
            /// </summary>
            public void SetRealAndEnumValue(double realValue, TFuncEnum enumValue)
            {
                SendToDisplays(new CustomStringRealValueEventArgs(realValue,
                    (enumValue as Enum)?.ToDescription() ?? string.Empty));
            }
            /// <summary>
            /// Input or output is valid only if the enum function says so and at least one entry is
            /// available.
            /// </summary>
            public void PassOnPrepareData(PrepareEventArgs enumFunctionPrepareArgs, int numEnumValues)
            {
                bool isInputValid =
                    enumFunctionPrepareArgs.InputValid == InputValidity.Valid && numEnumValues > 0;
                bool isOutputValid =
                    enumFunctionPrepareArgs.OutputValid == OutputValidity.Valid && numEnumValues > 0;

                // Specify what we're valid for.
                SetInputValidity(isInputValid ? InputValidity.Valid : InputValidity.NotValid);
                SetOutputValidity(isOutputValid ? OutputValidity.Valid : OutputValidity.NotValid);

                // Note that we don't trigger prepare events, as we can't pass on the enum events.
                HelperFunctions.PassOnPrepareData(enumFunctionPrepareArgs, this,
                    true, true,
                    false, false);
            }

            /// <summary>
            /// Reuses the existing RealPrepareEventArgs or replaces prepare data of any other type.
            /// </summary>
            protected override void CollatePrepareData()
            {
                if (!(PrepareData is RealPrepareEventArgs realPrepareArgs))
                {
                    realPrepareArgs = new RealPrepareEventArgs();
                    PrepareData = realPrepareArgs;
                }

                // The lock keeps the maximum consistent with the list that
                // ControlPrepareDataChanged has just installed. Travel and scaled ranges are both
                // 0 to max, so real values are entry positions.
                lock (m_adaptor.m_valueRangeLock)
                {
                    realPrepareArgs.TravelMin = realPrepareArgs.ScaledMin = MinRealValue;
                    realPrepareArgs.TravelMax = realPrepareArgs.ScaledMax = m_adaptor.m_maxRealValue;
                    realPrepareArgs.TravelMultiplier = m_adaptor.m_customDeltaOffsetScaling;
                }

                base.CollatePrepareData();
            }
            #endregion Helpers
        }
        #endregion Classes
    }

    /// <summary>
    /// The single trace source shared by the adaptor and its nested classes for errors and verbose
    /// send messages.
    /// </summary>
    internal static class EnumToRealTrace
    {
        public static Severity.SeverityTraceSource Trace { get; } =
            new Severity.SeverityTraceSource("EnumToReal");
    }
}
