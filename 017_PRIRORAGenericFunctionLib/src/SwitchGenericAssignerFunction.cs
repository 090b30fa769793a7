/*
 * A push-button assigner that holds a bool state and shows it as an LED. AssignerAction turns
 * switch events (press toggles, on, off) or a plain bool into the new state. ConvertToOutput picks
 * the LED appearance from the display and ungrouped states. GetLinkedInputValue passes the state
 * on to linked functions as On or Off switch events. Each instance starts with the shared default
 * LED appearances, and SetLedStates can replace them and then redraw.
 */
using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.GenericFunctionLib
{
    public class SwitchGenericAssignerFunction : GenericAssignerFunction
    {
        /// <summary>
        /// An LED appearance made of a status plus main and alternate colours, with both colours
        /// off unless given. It has only getters, so one instance can be shared safely between
        /// assigners.
        /// </summary>
        public class LedValue
        {
            public LedValue(
                LedStatus ledStatus,
                LedColourType mainColour = LedColourType.LedColourTypeOff,
                LedColourType altColour = LedColourType.LedColourTypeOff)
            {
                LedStatus = ledStatus;
                MainColour = mainColour;
                AltColour = altColour;
            }
            public LedStatus LedStatus { get; }
            public LedColourType MainColour { get; }
            public LedColourType AltColour { get; }
        }

        public static LedValue DefaultOnLedValue => s_defaultOnLedValue;
        public static LedValue DefaultOffLedValue => s_defaultOffLedValue;
        public static LedValue DefaultOnDueToGroupLedValue => s_defaultOnDueToGroupValue;

        protected static readonly LedValue s_defaultOnLedValue = new LedValue(LedStatus.LedStatusSolid);
        protected static readonly LedValue s_defaultOffLedValue = new LedValue(LedStatus.LedStatusOff);
        /// <summary>
        /// An Undefined status marks "no separate look for on-due-to-group"; ConvertToOutput then
        /// falls back to the on appearance.
        /// </summary>
        protected static readonly LedValue s_defaultOnDueToGroupValue = new LedValue(LedStatus.LedStatusUndefined);

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SwitchGenericAssignerFunction");
        /// <summary>
        /// These per-instance appearances start as the shared defaults and change only through
        /// SetLedStates.
        /// </summary>
        private LedValue m_onLedValue;
        private LedValue m_offLedValue;
        private LedValue m_onDueToGroupLedValue;

        public SwitchGenericAssignerFunction(
            FunctionId functionId,
            string[] legends,
            GenericFunction genFunc)
            : base(
                functionId,
                DisplayAs.DisplayAsPushButton,
                legends,
                genFunc,
                DisplayUnits.DisplayUnitsText)
        {
            m_onLedValue = s_defaultOnLedValue;
            m_offLedValue = s_defaultOffLedValue;
            m_onDueToGroupLedValue = s_defaultOnDueToGroupValue;
        }

        public SwitchGenericAssignerFunction(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            string[] legends,
            GenericFunction genFunc)
            : this(new FunctionId(name, regularity, regular, index), legends, genFunc)
        {
        }

        /// <summary>
        /// A null argument keeps the current appearance. The on and off appearances must not be
        /// Undefined, because only the group appearance has an Undefined fallback. Passing a group
        /// appearance with Undefined status brings that fallback back.
        /// </summary>
        public void SetLedStates(
            LedValue onLedValue = null,
            LedValue offLedValue = null,
            LedValue onDueToGroupLedValue = null)
        {
            PriroraAssert.Assert(
                onLedValue == null || onLedValue.LedStatus != LedStatus.LedStatusUndefined,
                "SwitchGenericAssignerFunction.SetLedStates passed invalid onLedValue");
            PriroraAssert.Assert(
                offLedValue == null || offLedValue.LedStatus != LedStatus.LedStatusUndefined,
                "SwitchGenericAssignerFunction.SetLedStates passed invalid offLedValue");
            if (onLedValue != null)
            {
                m_onLedValue = onLedValue;
            }
            if (offLedValue != null)
            {
                m_offLedValue = offLedValue;
            }
            if (onDueToGroupLedValue != null)
            {
                m_onDueToGroupLedValue = onDueToGroupLedValue;
            }

            // The display is refreshed so the new LED appearances show at once.
            CallUpdateDisplay();
        }

        public override ValueEventArgs AssignerAction(
            ValueEventArgs currentDisplayValue,
            ValueEventArgs currentUngroupedValue,
            ValueEventArgs linkedRawInputVal,
            out bool ignoreAction)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "processing an input {0} current is {1}, {2}", linkedRawInputVal, currentDisplayValue, currentUngroupedValue);
            ignoreAction = false;
            // The press toggle below needs the current ungrouped state, which is asserted to be a
            // bool.
            var cuVal = currentUngroupedValue as BoolValueEventArgs;
            PriroraAssert.Assert(cuVal != null, "SwitchGenericAssignerFunction.AssignerAction: currentUngroupedValue is invalid type");
            bool tmpNewB;
            if (linkedRawInputVal is SwitchValueEventArgs swVal)
            {
                // Press toggles the ungrouped state, e.g. currently false becomes true; On and Off
                // set the state directly.
                if (swVal.SwitchValue == SwitchEventType.SwitchEventTypePress)
                {
                    if (!cuVal.BoolValue)
                    {
                        tmpNewB = true;
                    }
                    else
                    {
                        tmpNewB = false;
                    }
                }
                else if (swVal.SwitchValue == SwitchEventType.SwitchEventTypeOn)
                {
                    tmpNewB = true;
                }
                else if (swVal.SwitchValue == SwitchEventType.SwitchEventTypeOff)
                {
                    tmpNewB = false;
                }
                else
                {
                    // Any other switch event code changes nothing: the action is ignored and the
                    // false value is never applied.
                    tmpNewB = false;
                    ignoreAction = true; // We got a switch event code that isn't useful for us.
                }
            }
            else if (linkedRawInputVal is BoolValueEventArgs boolVal)
            {
                // A bool input is used as the new state directly.
                tmpNewB = boolVal.BoolValue;
            }
            else
            {
                // Unsupported input types are logged with the function name and ignored instead of
                // thrown.
                s_trace.TraceEvent(TraceEventType.Error, 0, "SwitchGenericAssignerFunction {0} passed value of type {1}", Name, linkedRawInputVal.GetType());
                ignoreAction = true;
                tmpNewB = false;
            }
            ValueEventArgs preConvertVal = BoolValueEventArgs.GetBoolValueEventArgs(tmpNewB);

            return preConvertVal;
        }

        /// <summary>
        /// Off on the display always shows the off appearance. On on the display while the
        /// ungrouped state is false means the switch is on only through its group. Example: display
        /// true, ungrouped false and a group status of Undefined shows the plain on appearance.
        /// </summary>
        public override ValueEventArgs ConvertToOutput(
            ValueEventArgs currentDisplayVal,
            ValueEventArgs currentUngroupedVal,
            ValueEventArgs currentVal)
        {
            bool displayVal = (currentDisplayVal as BoolValueEventArgs).BoolValue;
            bool ungroupedVal = (currentUngroupedVal as BoolValueEventArgs).BoolValue;
            LedValue ledVal;
            if (!displayVal)
            {
                ledVal = m_offLedValue;
            }
            else if (!ungroupedVal)
            {
                ledVal = m_onDueToGroupLedValue.LedStatus != LedStatus.LedStatusUndefined ?
                    m_onDueToGroupLedValue :
                    m_onLedValue;
            }
            else
            {
                ledVal = m_onLedValue;
            }
            ValueEventArgs valBase = LedValueEventArgs.Create(ledVal.LedStatus, ledVal.MainColour, ledVal.AltColour);
            return valBase;
        }

        protected override ValueEventArgs GetLinkedInputValue(
            ValueEventArgs inputFunctionPreviousDisplayValue,
            ValueEventArgs inputFunctionNewDisplayValue,
            ValueEventArgs inputFunctionNewUngroupedValue,
            ValueEventArgs rawInputValue)
        {
            bool valBase;
            // An explicit On or Off raw event is passed through as given. Any other event, such as
            // a press, falls to the new ungrouped state, so linked functions get the resulting on
            // or off state rather than another toggle.
            if (rawInputValue is SwitchValueEventArgs asEv &&
                (asEv == SwitchValueEventArgs.On ||
                 asEv == SwitchValueEventArgs.Off))
            {
                valBase = asEv == SwitchValueEventArgs.On;
            }
            else
            {
                // If the raw event is not On or Off, the only remaining source is the ungrouped
                // bool, so any other type throws.
                if (!(inputFunctionNewUngroupedValue is BoolValueEventArgs boolVal))
                {
                    throw new ArgumentOutOfRangeException(nameof(inputFunctionNewUngroupedValue), "not a BoolValueEventArgs");
                }
                valBase = boolVal.BoolValue;
            }
            if (!valBase)
            {
                return SwitchValueEventArgs.Off;
            }
            else
            {
                return SwitchValueEventArgs.On;
            }
        }
    }
}
