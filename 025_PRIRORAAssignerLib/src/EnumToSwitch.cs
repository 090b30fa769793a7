/*
 * Couples an enum-valued function to a switch function: a private EnumControl is assigned to the
 * enum function, and a generated EnumSwitchFunction represents the switch. Presses step through a
 * list of enum values with wraparound, while SwitchOn and SwitchOff steps jump to given or
 * auto-derived on/off values; each choice is sent out through the control. Values reported back
 * through the control's Display update the current value under a lock and, via an optional
 * per-value LED map, the switch LED. Prepare data from the enum function is forwarded to the
 * switch function, with legends, base colour and input validity passed through only when the
 * constructor left them open.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
    public partial class EnumToSwitch<TEnum> where TEnum : struct
    {
        /// <summary>
        /// Assigned to the enum function; it receives that function's Display and Prepare calls and
        /// sends the values chosen here.
        /// </summary>
        private readonly EnumControl<TEnum> m_enumControl;
        /// <summary>
        /// The generated switch; its Input drives selection, and SetLedValue reflects the current
        /// value.
        /// </summary>
        private readonly EnumSwitchFunction<TEnum> m_switchFunction;

        /// <summary>
        /// Values the switch cycles through, in this order; also the only candidates for the
        /// auto-derived on/off values.
        /// </summary>
        private readonly List<TEnum>                   m_enumValues;
        /// <summary>
        /// Optional LED state per enum value; null means the LED follows the press instead of the
        /// value, and values missing from a non-null map show Off.
        /// </summary>
        private readonly Dictionary<TEnum, LedValueEventArgs> m_switchLedValues;
        /// <summary>
        /// Last value reported through Display, read and written only under m_lock.
        /// </summary>
        private          TEnum                         m_currentValue;
        /// <summary>
        /// True when no legends were given, so the enum function's legends replace the default.
        /// </summary>
        private readonly bool                          m_passLegendsThrough;
        /// <summary>
        /// True when no base colour was given, so the enum function's colour is passed on.
        /// </summary>
        private readonly bool                          m_passBaseColourThrough;
        /// <summary>
        /// False for display-only switches, whose input validity then stays Invalid as constructed.
        /// </summary>
        private readonly bool                          m_passInputValidityThrough;
        /// <summary>
        /// Explicit value, or null when none was given or switch on/off is disabled;
        /// GetSwitchOnValue may fill it lazily.
        /// </summary>
        private          TEnum?                        m_switchOnValue;
        private          TEnum?                        m_switchOffValue;
        /// <summary>
        /// Set when on/off is allowed but no explicit value was given; cleared after the first
        /// derivation so it runs at most once.
        /// </summary>
        private          bool                          m_onValueAutoGenerationRequired;
        private          bool                          m_offValueAutoGenerationRequired;

        public AssignerFunction SwitchAssignerFunction
        {
            get { return m_switchFunction; }
        }

        /// <summary>
        /// Both FunctionIds share the given regularity, regular and index and differ only in name.
        /// </summary>
        public EnumToSwitch(string enumFunctionName, PRIRORA.NetworkTypes.AssignerRegularity enumFunctionRegularity, int enumFunctionRegular, int enumFunctionIndex, string switchFunctionName,
                            string[] switchFunctionLegends, TEnum enumValue, LedColourType? switchFunctionBaseColour = null, TEnum? switchOffValue = null,
                            bool allowSwitchOnOff = true, bool displayOnly = false)
            : this(new FunctionId(enumFunctionName, enumFunctionRegularity, enumFunctionRegular, enumFunctionIndex), new FunctionId(switchFunctionName, enumFunctionRegularity, enumFunctionRegular, enumFunctionIndex), switchFunctionLegends, enumValue, switchFunctionBaseColour, switchOffValue,
                   allowSwitchOnOff, displayOnly)
        {
        }

        public EnumToSwitch(string enumFunctionName, PRIRORA.NetworkTypes.AssignerRegularity enumFunctionRegularity, int enumFunctionRegular, int enumFunctionIndex, FunctionId switchFunctionId,
                            string[] switchFunctionLegends, TEnum enumValue, LedColourType? switchFunctionBaseColour = null, TEnum? switchOffValue = null,
                            bool allowSwitchOnOff = true, bool displayOnly = false)
            : this(new FunctionId(enumFunctionName, enumFunctionRegularity, enumFunctionRegular, enumFunctionIndex), switchFunctionId, switchFunctionLegends, enumValue, switchFunctionBaseColour, switchOffValue,
                   allowSwitchOnOff, displayOnly)
        {
        }

        /// <summary>
        /// The switch id takes its regularity, regular and index from enumFunctionId.
        /// </summary>
        public EnumToSwitch(FunctionId enumFunctionId, string switchFunctionName, string[] switchFunctionLegends, TEnum enumValue, LedColourType? switchFunctionBaseColour = null,
                            TEnum? switchOffValue = null, bool allowSwitchOnOff = true, bool displayOnly = false)
            : this(enumFunctionId, new FunctionId(switchFunctionName, enumFunctionId.Regularity, enumFunctionId.Regular, enumFunctionId.Index), switchFunctionLegends, enumValue,
                   switchFunctionBaseColour, switchOffValue,
                   allowSwitchOnOff, displayOnly)
        {
        }

        /// <summary>
        /// List-based overload; both ids are built from the same regularity, regular and index.
        /// </summary>
        public EnumToSwitch(string enumFunctionName, PRIRORA.NetworkTypes.AssignerRegularity enumFunctionRegularity, int enumFunctionRegular, int enumFunctionIndex, string switchFunctionName,
                            string[] switchFunctionLegends = null,
                            List<TEnum> enumValues = null, Dictionary<TEnum, LedValueEventArgs> switchLedValues = null, LedColourType?     switchFunctionBaseColour = null,
                            TEnum?      switchOnValue = null, TEnum? switchOffValue = null, bool allowSwitchOnOff = true, bool displayOnly = false)
            : this(new FunctionId(enumFunctionName, enumFunctionRegularity, enumFunctionRegular, enumFunctionIndex), new FunctionId(switchFunctionName, enumFunctionRegularity, enumFunctionRegular, enumFunctionIndex), switchFunctionLegends, enumValues, switchLedValues, switchFunctionBaseColour, switchOnValue,
                   switchOffValue, allowSwitchOnOff, displayOnly)
        {
        }

        public EnumToSwitch(string enumFunctionName, PRIRORA.NetworkTypes.AssignerRegularity enumFunctionRegularity, int enumFunctionRegular, int enumFunctionIndex, FunctionId switchFunctionId,
                            string[] switchFunctionLegends = null, List<TEnum> enumValues = null,
                            Dictionary<TEnum, LedValueEventArgs> switchLedValues = null, LedColourType?                           switchFunctionBaseColour = null,
                            TEnum?                               switchOnValue = null,
                            TEnum?                               switchOffValue = null, bool allowSwitchOnOff = true, bool displayOnly = false)
            : this(new FunctionId(enumFunctionName, enumFunctionRegularity, enumFunctionRegular, enumFunctionIndex), switchFunctionId, switchFunctionLegends, enumValues, switchLedValues, switchFunctionBaseColour, switchOnValue, switchOffValue,
                   allowSwitchOnOff, displayOnly)
        {
        }

        public EnumToSwitch(FunctionId enumFunctionId, string switchFunctionName, string[] switchFunctionLegends = null, List<TEnum> enumValues = null,
                            Dictionary<TEnum, LedValueEventArgs> switchLedValues = null, LedColourType? switchFunctionBaseColour = null, TEnum? switchOnValue = null, TEnum? switchOffValue = null,
                            bool allowSwitchOnOff = true, bool displayOnly = false)
            : this(enumFunctionId, new FunctionId(switchFunctionName, enumFunctionId.Regularity, enumFunctionId.Regular, enumFunctionId.Index), switchFunctionLegends, enumValues, switchLedValues,
                   switchFunctionBaseColour, switchOnValue,
                   switchOffValue, allowSwitchOnOff, displayOnly)
        {
        }

        private readonly object m_lock = new object();

        /// <summary>
        /// All list-based overloads end here; the LED map must be settled before the LED mode is
        /// chosen from it.
        /// </summary>
        public EnumToSwitch(FunctionId enumFunctionId, FunctionId switchFunctionId, string[] switchFunctionLegends = null, List<TEnum> enumValues = null,
                            Dictionary<TEnum, LedValueEventArgs> switchLedValues = null, LedColourType? switchFunctionBaseColour = null, TEnum? switchOnValue = null, TEnum? switchOffValue = null,
                            bool allowSwitchOnOff = true, bool displayOnly = false)
        {
            // A null list means every TEnum value in Enum.GetValues order, using the shared static
            // list rather than a copy.
            m_enumValues    = enumValues ?? s_allEnumValuesList;
            m_switchLedValues = switchLedValues;
            if (m_switchLedValues == null & displayOnly)
            {
                // Display-only with no map: every listed value lights the LED On, so the LED shows
                // whether the current value is in the list.
                m_switchLedValues = m_enumValues.ToDictionary(curEnumValue => curEnumValue, _ => LedValueEventArgs.On);
            }
            // With allowSwitchOnOff false both values stay null and auto-derivation is off, so
            // SwitchOn and SwitchOff steps do nothing.
            m_switchOnValue                     = allowSwitchOnOff ? switchOnValue : null;
            m_switchOffValue                    = allowSwitchOnOff ? switchOffValue : null;
            m_onValueAutoGenerationRequired     = !m_switchOnValue.HasValue && allowSwitchOnOff;
            m_offValueAutoGenerationRequired    = !m_switchOffValue.HasValue && allowSwitchOnOff;
            // For a switch named "Mode" the control is "ModeEnumToSwitchControl", with the
            // switch's regularity, regular and index.
            var enumControlName = switchFunctionId.Name + "EnumToSwitchControl";
            m_enumControl           = new EnumControl<TEnum>(enumControlName, switchFunctionId.Regularity, switchFunctionId.Regular, switchFunctionId.Index, this);
            m_passLegendsThrough    = switchFunctionLegends == null;
            // Null legends start the function on the "----" default, which later prepare data
            // replaces because m_passLegendsThrough is set.
            switchFunctionLegends   = switchFunctionLegends ?? s_defaultLegends;
            m_passBaseColourThrough = !switchFunctionBaseColour.HasValue;
            m_passInputValidityThrough = !displayOnly;
            // With a map the LED follows the current value through SetLedValue; without one it
            // lights only while the switch is held.
            LedMode ledMode         = m_switchLedValues == null ? LedMode.LedFollowsPress : LedMode.LedFollowsFunction;
            // With no colour given, GetValueOrDefault supplies default(LedColourType) until
            // prepare data passes the enum function's colour through.
            m_switchFunction = new EnumSwitchFunction<TEnum>(switchFunctionId, ledMode, this, switchFunctionLegends, switchFunctionBaseColour.GetValueOrDefault());
            // Assigned last: the control's Display and Prepare calls use m_switchFunction and the
            // LED map, which are set by now.
            Assigner.TheAssigner.AssignById(m_enumControl, enumFunctionId);
        }

        private TEnum? FindDefaultSwitchOnValue()
        {
            // Picks the only listed value whose map entry exists and is not LedOn. Map {A: On, B:
            // Off} over [A, B, C] matches just B, so B; two matches, none, or no map give null.
            var matches = m_enumValues.Where(curEnumValue => m_switchLedValues != null && m_switchLedValues.ContainsKey(curEnumValue) && m_switchLedValues[curEnumValue].LedStatus != LedStatus.LedOn).ToArray();
            if (matches.Length == 1)
            {
                return matches[0];
            }
            return null;
        }

        private TEnum? FindDefaultSwitchOffValue()
        {
            // Picks the only listed value that is LedOn in the map or absent from it. For {A: On,
            // B: Off} over [A, B, C], A and C both match, so null; over [A, B] it is A. No map
            // gives null.
            var matches = m_enumValues.Where(curEnumValue => m_switchLedValues != null && 
                                                             (m_switchLedValues.ContainsKey(curEnumValue) && 
                                                              m_switchLedValues[curEnumValue].LedStatus == LedStatus.LedOn
                                                              || !m_switchLedValues.ContainsKey(curEnumValue))).ToArray();
            if (matches.Length == 1)
            {
                return matches[0];
            }
            return null;
        }

        protected virtual void EnumValueChanged(TEnum newValue)
        {
            // Values absent from the map, or any value when there is no map, show Off; in
            // LedFollowsPress mode SetLedValue drops the result anyway.
            if (m_switchLedValues == null || !m_switchLedValues.TryGetValue(newValue, out LedValueEventArgs switchLedArgs))
            {
                switchLedArgs = LedValueEventArgs.Off;
            }
            lock (m_lock)
            {
                m_currentValue = newValue;
            }
            m_switchFunction.SetLedValue(switchLedArgs);
        }

        protected void SelectNextEnumEntry(short originatingSurfaceId)
        {
            TEnum newValue;
            // Only reading m_currentValue is locked; the new value is sent after the lock is
            // released.
            lock(m_lock)
            {
                // For [A, B, C] with current C: index 2, (2 + 1) % 3 = 0, so A. A current value
                // outside the list restarts at the first entry; an empty list makes First() throw
                // InvalidOperationException.
                if (!m_enumValues.Contains(m_currentValue))
                {
                    //current value not a valid value - return first
                    newValue = m_enumValues.First();
                }
                else
                {
                    //find index of current value in list
                    int oldIndex  = m_enumValues.IndexOf(m_currentValue);
                    //add one (with wraparound) to get new index
                    int newIndex  = (oldIndex + 1) % m_enumValues.Count;
                    //return enum at new index position
                    newValue = m_enumValues.ElementAt(newIndex);
                }
            }
            // m_currentValue is not changed here; it changes only when Display reports a value
            // back through EnumValueChanged.
            SelectEnumEntry(newValue, originatingSurfaceId);
        }

        protected void SelectEnumEntry(TEnum enumEntry, short originatingSurfaceId)
        {
            m_enumControl.SetEnumValue(enumEntry, originatingSurfaceId);
        }

        private void ControlPrepareDataChanged(PrepareEventArgs e)
        {
            // Output validity is copied unconditionally; legends, base colour and input validity
            // follow the flags fixed in the constructor.
            HelperFunctions.PassOnPrepareData(e, m_switchFunction, m_passLegendsThrough, m_passBaseColourThrough, true, m_passInputValidityThrough);
        }

        /// <summary>
        /// Derives the value on the first call only; a null result is kept and not retried. No lock
        /// is taken.
        /// </summary>
        public TEnum? GetSwitchOnValue()
        {
            if (m_onValueAutoGenerationRequired)
            {
                m_switchOnValue = FindDefaultSwitchOnValue();
                m_onValueAutoGenerationRequired = false;
            }
            return m_switchOnValue;
        }

        /// <summary>
        /// Same one-time lazy derivation as GetSwitchOnValue, using FindDefaultSwitchOffValue.
        /// </summary>
        public TEnum? GetSwitchOffValue()
        {
            if (m_offValueAutoGenerationRequired)
            {
                m_switchOffValue = FindDefaultSwitchOffValue();
                m_offValueAutoGenerationRequired = false;
            }
            return m_switchOffValue;
        }

        private static readonly string[] s_defaultLegends = { "----" };
        /// <summary>
        /// Built once per TEnum from every value Enum.GetValues returns.
        /// </summary>
        private static readonly List<TEnum> s_allEnumValuesList = new List<TEnum>(Enum.GetValues(typeof(TEnum)).Cast<TEnum>());
        private static readonly Dictionary<TEnum, List<TEnum>> s_listIternCache = new Dictionary<TEnum, List<TEnum>>();

        /// <summary>
        /// Returns one shared single-entry list per enum value, created on first request under the
        /// cache's lock, so equal values get the same instance.
        /// </summary>
        private static List<TEnum> MapToGeneralCaseSingleEntryList(TEnum enumValue)
        {
            lock (s_listIternCache)
            {
                if (s_listIternCache.TryGetValue(enumValue, out List<TEnum> prevEntry))
                {
                    return prevEntry;
                }
                var newEntry = new List<TEnum> { enumValue };
                s_listIternCache.Add(enumValue, newEntry);
                return newEntry;
            }
        }

        private static readonly Dictionary<TEnum, Dictionary<TEnum, LedValueEventArgs>> s_dictionaryInternCache = new Dictionary<TEnum, Dictionary<TEnum, LedValueEventArgs>>();

        /// <summary>
        /// Same interning as the list cache, for a one-entry map that lights the LED On for that
        /// value.
        /// </summary>
        private static Dictionary<TEnum, LedValueEventArgs> MapToGeneralCaseSingleEntryLedArgsDictionary(TEnum enumValue)
        {
            lock (s_dictionaryInternCache)
            {
                if (s_dictionaryInternCache.TryGetValue(enumValue, out Dictionary<TEnum, LedValueEventArgs> prevEntry))
                {
                    return prevEntry;
                }
                var newEntry = new Dictionary<TEnum, LedValueEventArgs> { { enumValue, LedValueEventArgs.On } };
                s_dictionaryInternCache.Add(enumValue, newEntry);
                return newEntry;
            }
        }

        /// <summary>
        /// Display forwards correctly typed values to EnumValueChanged, Prepare forwards to
        /// ControlPrepareDataChanged, and SetEnumValue sends a value tagged with its originating
        /// surface.
        /// </summary>
        protected class EnumControl<TConEnum> : AssignerControl where TConEnum : struct
        {
            private readonly EnumToSwitch<TConEnum> m_adaptor;

            public EnumControl(string controlName, PRIRORA.NetworkTypes.AssignerRegularity controlRegularity, int controlRegular, int controlIndex,
                               EnumToSwitch<TConEnum> adaptor)
                : base(controlName, controlRegularity, controlRegular, controlIndex)
            {
                m_adaptor = adaptor;
            }

            public override void Display(ValueEventArgs e)
            {
                // Other argument types are traced as errors and ignored, leaving the current value
                // and LED unchanged.
                if (!(e is EnumValueEventArgs<TConEnum> enumEventArgs))
                {
                    EnumToSwitchTrace.Trace.TraceEvent(TraceEventType.Error, 0,
                                          "EnumToSwitch.Control Display() called but ValueEventArgs ({0}) isn't correct type ({1})",
                                          e.GetType(), typeof (EnumValueEventArgs<TConEnum>));
                    return;
                }
                m_adaptor.EnumValueChanged(enumEventArgs.EnumValue);
            }

            public override void Prepare(PrepareEventArgs e)
            {
                m_adaptor.ControlPrepareDataChanged(e);
            }

            public void SetEnumValue(TConEnum newValue, short originatingSurfaceId)
            {
                Send(new EnumValueEventArgs<TConEnum>(newValue, originatingSurfaceId));
            }
        }

        /// <summary>
        /// Starts with LED Off, both validities Invalid and no display units; Input maps switch
        /// events onto the adaptor's selection methods.
        /// </summary>
        protected class EnumSwitchFunction<TFuncEnum> : AssignerFunction where TFuncEnum : struct
        {
            public const int ShortLegendLength = 4;

            public EnumSwitchFunction(FunctionId functionToCreateId, LedMode ledMode, EnumToSwitch<TFuncEnum> adaptor, string[] legends, LedColourType baseColour)
                : base(functionToCreateId, DisplayAs.Local, LedValueEventArgs.Off, InputValidity.Invalid, OutputValidity.Invalid, DisplayUnits.None,
                       baseColour, true)
            {
                m_adaptor  = adaptor;
                m_ledMode  = ledMode;
                AddLegends(legends);
            }
            private readonly EnumToSwitch<TFuncEnum> m_adaptor;
            private readonly LedMode                 m_ledMode;

            protected internal override void Input(ValueEventArgs e)
            {
                if (!(e is SwitchValueEventArgs switchEventArgs))
                {
                    EnumToSwitchTrace.Trace.TraceEvent(TraceEventType.Error, 0, "EnumToSwich.Function.Input() called, but value isn't SwitchValueEventArgs");
                    return;
                }
                short originatingSurface = switchEventArgs.SurfaceId;
                // Pressed advances to the next entry and, in LedFollowsPress mode, lights the LED
                // until Released; SwitchOn and SwitchOff jump to the on/off values and do nothing
                // when those are null; Off is ignored.
                switch (switchEventArgs.SwitchValue)
                {
                    case SwitchEventType.Off:
                        break;
                    case SwitchEventType.Pressed:
                        m_adaptor.SelectNextEnumEntry(originatingSurface);
                        if (m_ledMode == LedMode.LedFollowsPress)
                        {
                            SendToDisplays(LedValueEventArgs.On);
                        }
                        break;
                    case SwitchEventType.Released:
                        if (m_ledMode == LedMode.LedFollowsPress)
                        {
                            SendToDisplays(LedValueEventArgs.Off);
                        }
                        break;
                    case SwitchEventType.SwitchOn:
                    {
                        TFuncEnum? onValue = m_adaptor.GetSwitchOnValue();
                        if (onValue.HasValue)
                        {
                            m_adaptor.SelectEnumEntry(onValue.Value, originatingSurface);
                        }
                    }
                        break;
                    case SwitchEventType.SwitchOff:
                    {
                        TFuncEnum? offValue = m_adaptor.GetSwitchOffValue();
                        if (offValue.HasValue)
                        {
                            m_adaptor.SelectEnumEntry(offValue.Value, originatingSurface);
                        }
                    }
                        break;
                }
            }

            public void SetLedValue(LedValueEventArgs ledValue)
            {
                // In LedFollowsPress mode the press handling owns the LED, so value-driven updates
                // are dropped.
                if (m_ledMode == LedMode.LedFollowsFunction)
                {
                    SendToDisplays(ledValue);
                }
            }
        }

        /// <summary>
        /// Chosen in the constructor from whether an LED map exists.
        /// </summary>
        protected enum LedMode
        {
            LedFollowsPress,
            LedFollowsFunction
        }
    }

    /// <summary>
    /// Shared trace source through which the nested control and function classes log wrongly typed
    /// events.
    /// </summary>
    internal static class EnumToSwitchTrace
    {
        public static SeverityTraceSource Trace { get; } = new SeverityTraceSource("EnumToSwitch");
    }
}
