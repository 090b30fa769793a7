/*
 * Merges two assigner functions, an off one and an on one, into a single combined switch function.
 * The constructor builds one internal control per function type and assigns each to its original
 * function. Prepare data and LED values coming back through those controls are cached per type,
 * and are forwarded to the combined function only for the active type, or for the locked output
 * type when one is set. Switch input on the combined function goes the other way, through
 * NewValueFromFunction to one of the controls. Subclasses choose the active type by overriding the
 * prepare hook and calling SetActiveFunction.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib.Adaptors
{
    public class TwoToOneSwitchBase
    {
        public enum FunctionType
        {
            OffFunction,
            OnFunction,
        }

        /// <summary>
        /// Initial legends for the combined function when the caller supplies none.
        /// </summary>
        private static readonly string[] s_defaultLegends = {"----",};

        public AssignerFunction CombinedSwitchFunction { get { return m_combinedSwitchFunction; } }

        private readonly TwoToOneSwitchFunction m_combinedSwitchFunction;
        /// <summary>
        /// Filled for both types in the constructor, so lookups by either FunctionType succeed.
        /// </summary>
        private readonly Dictionary<FunctionType, TwoToOneSwitchControl> m_switchControls = new Dictionary<FunctionType,TwoToOneSwitchControl>();
        /// <summary>
        /// Latest values per type; null until the underlying function has sent one, and the update
        /// methods skip null entries.
        /// </summary>
        private readonly Dictionary<FunctionType, LedValueEventArgs> m_lastLedValues = new Dictionary<FunctionType, LedValueEventArgs>();
        private readonly Dictionary<FunctionType, PrepareEventArgs> m_lastPrepareData = new Dictionary<FunctionType, PrepareEventArgs>();
        /// <summary>
        /// Starts as OffFunction, the enum default, until SetActiveFunction changes it.
        /// </summary>
        private FunctionType m_curActiveFunctionType;
        private readonly bool m_passLegendsThrough;
        private readonly FunctionType? m_pullLegendsFrom;
        private readonly FunctionType? m_pullColourFrom;
        /// <summary>
        /// When set, input always goes to this type; m_lockOutputFrom likewise fixes which type's
        /// LED values reach the combined display, whatever the active type.
        /// </summary>
        private readonly FunctionType? m_lockInputTo;
        private readonly FunctionType? m_lockOutputFrom;
        private readonly bool m_mapSwitchOnOffToLockedOutput; // If true, both button presses are sent to the (default) LockInputTo button, with the release telling us which button was released
        private bool m_sentUnreleasedPress;  // Used to track when we're mapping switch on/off to switch off/on/release to/from real hardware - did we send a press, but no release yet?

        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("TwoToOneSwitch");

        /// <summary>
        /// Internal control assigned to one original function; it hands that function's prepare and
        /// display callbacks to the adaptor tagged with its FunctionType, and the adaptor sends
        /// input back through it.
        /// </summary>
        private class TwoToOneSwitchControl : AssignerControl
        {
            private readonly TwoToOneSwitchBase m_adaptor;
            private readonly FunctionType m_functionType;

            public TwoToOneSwitchControl(String name, AssignerRegularity regularity, int regular, int index, FunctionType functionType, TwoToOneSwitchBase adaptor)
                : base(name, regularity, regular, index)
            {
                m_adaptor = adaptor;
                m_functionType = functionType;
            }

            public override void Prepare(PrepareEventArgs e)
            {
                m_adaptor.ControlPrepareDataChanged(m_functionType, e);
            }


            /// <summary>
            /// Only LED values are handled; any other value type is logged as an error and dropped
            /// without being cached.
            /// </summary>
            public override void Display(ValueEventArgs e)
            {
                var ledEventArgs = e as LedValueEventArgs;
                if (ledEventArgs == null)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "TwoToOneSwitchControl Display() called but ValueEventArgs ({0}) isn't correct type ({1})",
                                       e.GetType(), typeof (LedValueEventArgs));
                    return;
                }
                m_adaptor.ControlDisplayValueChanged(m_functionType, ledEventArgs);
            }
        }

        /// <summary>
        /// The function exposed through CombinedSwitchFunction, built as a switch with input and
        /// output validity On; switch input on it is handed back to the adaptor.
        /// </summary>
        private class TwoToOneSwitchFunction : AssignerFunction
        {
            private readonly TwoToOneSwitchBase m_adaptor;
            public TwoToOneSwitchFunction(FunctionId functionId, string[] legends, TwoToOneSwitchBase adaptor)
                : base(functionId, DisplayAs.Switch, null, InputValidity.On, OutputValidity.On, DisplayUnits.NotSet, LedColourType.NotSet, true)
            {
                m_adaptor = adaptor;
                AddLegends(legends);
            }

            protected internal override void Input(ValueEventArgs e)
            {
                var switchValueEventArgs = e as SwitchValueEventArgs;
                if (switchValueEventArgs == null)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "TwoToOneSwitchFunction.Input() called, but value isn't SwitchValueEventArgs");
                    return;
                }
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "Adaptor function received input {0}", switchValueEventArgs.SwitchValue);
                m_adaptor.NewValueFromFunction(switchValueEventArgs);
            }
        }

        protected TwoToOneSwitchBase(FunctionId offOriginalFunctionId, FunctionId onOriginalFunctionId, FunctionId combinedFunctionId,
                          string[] combinedFunctionLegends = null, FunctionType? pullLegendsFrom = null, FunctionType? pullColourFrom = null,
                          FunctionType? lockInputTo = null, FunctionType? lockOutputFrom = null, bool mapSwitchOnOffToLockedOutput = false)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0,
                               "Creating switch for Off " + (offOriginalFunctionId != null ? offOriginalFunctionId.Name : "Null") +
                               ", On " + (onOriginalFunctionId != null ? onOriginalFunctionId.Name : "Null") +
                               ", Combined " + combinedFunctionId.Name);
            var assigner = Assigner.TheAssigner;
            // Legends pass through from prepare data only when the caller gave neither fixed
            // legends nor a type to pull them from; e.g. both null gives true and the combined
            // function starts with the default legends.
            m_passLegendsThrough = combinedFunctionLegends == null && !pullLegendsFrom.HasValue;
            m_pullLegendsFrom = pullLegendsFrom;
            var legendsToUse = combinedFunctionLegends ?? s_defaultLegends;
            m_pullColourFrom = pullColourFrom;
            m_lockInputTo = lockInputTo;
            m_lockOutputFrom = lockOutputFrom;
            m_mapSwitchOnOffToLockedOutput = mapSwitchOnOffToLockedOutput;
            // Created before the controls so it already exists when their callbacks reach the
            // adaptor.
            m_combinedSwitchFunction = new TwoToOneSwitchFunction(combinedFunctionId, legendsToUse, this);
            // Covers OffFunction and OnFunction; each control is named after the combined
            // function, e.g. Name "Mute" gives "Mute.TwoToOneSwitch.OnFunctionControl", and shares
            // its regularity, regular and index.
            foreach (var type in (FunctionType[]) Enum.GetValues(typeof (FunctionType)))
            {
                var orgFunctionId = type == FunctionType.OffFunction ? offOriginalFunctionId : onOriginalFunctionId;
                var control = new TwoToOneSwitchControl(
                    combinedFunctionId.Name + ".TwoToOneSwitch." + type.ToString() + "Control", combinedFunctionId.Regularity, combinedFunctionId.Regular, combinedFunctionId.Index, type, this);
                m_switchControls[type] = control;
                // Seeding null entries before AssignById means any callback arising from the
                // assignment finds both keys present.
                m_lastPrepareData[type] = null;
                m_lastLedValues[type] = null;
                // A null original id leaves that control unassigned, so its cached values stay
                // null and nothing is forwarded for that type.
                if (orgFunctionId != null)
                {
                    assigner.AssignById(control, orgFunctionId);
                }
            }
        }

        public ControlId GetControlIdForFunctionType(FunctionType funcType)
        {
            return m_switchControls[funcType].Id;
        }

        /// <summary>
        /// Prepare data always follows the active type, not m_lockOutputFrom; the last flag is true
        /// only when no colour source type was given, since otherwise ControlPrepareDataChanged
        /// sets the colour from that type directly.
        /// </summary>
        private void UpdateCombinedPrepareData()
        {
            var relevantPrepareData = m_lastPrepareData[m_curActiveFunctionType];
            if (relevantPrepareData != null)
            {
                HelperFunctions.PassOnPrepareData(relevantPrepareData, m_combinedSwitchFunction, m_passLegendsThrough, !m_pullColourFrom.HasValue);
            }
        }

        /// <summary>
        /// Hook for subclasses to choose the active type from incoming prepare data by calling
        /// SetActiveFunction; the base does nothing, so the off function stays active.
        /// </summary>
        protected virtual void UpdateActiveFunctionOnControlPrepareDataChanged(FunctionType functionType, PrepareEventArgs prepareData)
        {
            
        }

        /// <summary>
        /// Data is cached before the hook runs, so a SetActiveFunction call inside it refreshes
        /// from the new data, and the active check then uses the possibly changed type. Comparing
        /// with a null m_pullLegendsFrom or m_pullColourFrom is false, so those branches run only
        /// when a source type was given.
        /// </summary>
        private void ControlPrepareDataChanged(FunctionType functionType, PrepareEventArgs prepareData)
        {
            m_lastPrepareData[functionType] = prepareData;
            UpdateActiveFunctionOnControlPrepareDataChanged(functionType, prepareData);

            if (functionType == m_curActiveFunctionType)
            {
                UpdateCombinedPrepareData();
            }
            if (functionType == m_pullLegendsFrom)
            {
                m_combinedSwitchFunction.ReplaceLegends(m_lastPrepareData[functionType].Legends, true);
            }
            if (functionType == m_pullColourFrom)
            {
                m_combinedSwitchFunction.SetBaseColour(m_lastPrepareData[functionType].BaseColour, true);
            }
        }

        private void UpdateCombinedFunctionValue()
        {
            // With an output lock the display always comes from that type; e.g. locked to
            // OnFunction while Off is active, the On function's LED value is still shown.
            var functionType = m_lockOutputFrom ?? m_curActiveFunctionType;
            var relevantLedValueEventArgs = m_lastLedValues[functionType];
            if (relevantLedValueEventArgs != null)
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, string.Format("Sending to Displays of {0}, {1}, {2}", m_combinedSwitchFunction.Name, m_combinedSwitchFunction.Regularity, m_combinedSwitchFunction.Regular));
                m_combinedSwitchFunction.SendToDisplays(relevantLedValueEventArgs);
            }
        }

        private void ControlDisplayValueChanged(FunctionType functionType, LedValueEventArgs ledValueEventArgs)
        {
            // Cached for every type even when not forwarded, so a later change of active type can
            // show the latest value at once.
            m_lastLedValues[functionType] = ledValueEventArgs;
            var functionTypeToCheck = m_lockOutputFrom ?? m_curActiveFunctionType;
            if (functionType == functionTypeToCheck)
            {
                UpdateCombinedFunctionValue();
            }
        }

        private void NewValueFromFunction(SwitchValueEventArgs switchValueEventArgs)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "Adaptor sending {0} to underlying function via control for {1}.", switchValueEventArgs.SwitchValue, m_curActiveFunctionType);
            var valueToSend = switchValueEventArgs;
            // Default target is the locked input type, else the active type.
            var functionTypeToUse = m_lockInputTo ?? m_curActiveFunctionType;
            // Mapping needs m_lockOutputFrom: SwitchOnByUser goes unchanged to that type, while
            // SwitchOffByUser is rewritten as SwitchOnByUser and sent to the other type; e.g.
            // locked to On, a user off becomes an on event on the off function. Other switch
            // values keep the default target.
            if (m_mapSwitchOnOffToLockedOutput)
            {
                if (!m_lockOutputFrom.HasValue)
                {
                    s_trace.TraceEvent(TraceEventType.Error, "NewValueFromFunction: mapSwitchOnOffToLockedOutput specified, but no locked output function specified");
                }
                else
                {
                    var lockOutputToButtonType = m_lockOutputFrom.Value;
                    if (switchValueEventArgs.SwitchValue == SwitchEventType.SwitchOnByUser)
                    {
                        functionTypeToUse = lockOutputToButtonType;
                    }
                    else if (switchValueEventArgs.SwitchValue == SwitchEventType.SwitchOffByUser)
                    {
                        valueToSend = new SwitchValueEventArgs(SwitchEventType.SwitchOnByUser, switchValueEventArgs.SurfaceId);
                        functionTypeToUse = lockOutputToButtonType == FunctionType.OnFunction ? FunctionType.OffFunction : FunctionType.OnFunction;
                    }
                }
            }
            // Only a Press sets this and any other value sent clears it, so SetActiveFunction
            // releases only a press still held.
            m_sentUnreleasedPress = (valueToSend.SwitchValue == SwitchEventType.Press);
            m_switchControls[functionTypeToUse].Send(valueToSend);
        }

        /// <summary>
        /// Changing the active function releases any outstanding press on the function that got it first,
        /// then refreshes the combined prepare data and display from the new one.
        /// </summary>
        protected void SetActiveFunction(bool useOnFunction)
        {
            var t = useOnFunction ? FunctionType.OnFunction : FunctionType.OffFunction;
            // An unchanged type means no release and no refresh, so repeated calls with the same
            // value have no effect.
            if (m_curActiveFunctionType != t)
            {
                if (m_sentUnreleasedPress)
                {
                    m_sentUnreleasedPress = false;
                    // The release goes to the function that got the press: the locked input
                    // function if set, else the old active function.
                    m_switchControls[m_lockInputTo ?? m_curActiveFunctionType].Send(SwitchValueEventArgs.Release);
                }
                s_trace.TraceEvent(TraceEventType.Information, 0, string.Format("Switching active function from {0} to {1}", m_curActiveFunctionType, t));
                m_curActiveFunctionType = t;
                // Both refreshes skip when the new type has no cached data yet, leaving the
                // combined function showing the old values.
                UpdateCombinedPrepareData();
                UpdateCombinedFunctionValue();
            }
        }
    }
}
