/*
 * Merges the states that several input monitors report for one enum type into a single published
 * state, gated by a user enable switch and by tile test mode. Each registered input source feeds
 * InputMonitorStateChanged, which stores the latest value per source and takes the lowest. The
 * enable and test mode handlers change only the gating. Every path ends in ApplyCurrentEnumState,
 * which sends the enabled LED and then either the merged state or the default state. Subclasses
 * supply the enum name and default, and must assign the protected enable control themselves.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace PRIRORA.RalneRen.InputMonitor
{
    /// <summary>
    /// Manages watching for input monitor state updates and applying the state
    /// </summary>
    public abstract class InputManager<TEnum> where TEnum : struct, Enum
    {
        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("InputManager." + typeof(TEnum).Name, SourceLevels.Information);

        private readonly string m_monitorTypeString;
        /// <summary>
        /// Published merged state; it starts at default(TEnum), which need not equal the default
        /// state given to the constructor, until the first ApplyCurrentEnumState.
        /// </summary>
        private readonly ReadonlyEnumAssignerFunction<TEnum> m_TEnumStateEnumAssignerFunction;
        /// <summary>
        /// InputMonitor assigns its enable control to this LED by name, built from
        /// typeof(TEnum).Name, so the enum name passed to the constructor must equal the enum
        /// type's name for the two to connect.
        /// </summary>
        private readonly ReadonlyLedAssignerFunction m_inputMonitoringEnabled;
        /// <summary>
        /// An entry appears on a source's first report and is never removed, so a source that stops
        /// reporting keeps its last value in the minimum.
        /// </summary>
        private readonly Dictionary<HibernationSource, TEnum> m_inputSourceToEnumState = new Dictionary<HibernationSource, TEnum>();

        /// <summary>
        /// True while tile test mode is anything other than None; it forces the default state out
        /// without touching IsEnabled.
        /// </summary>
        private bool m_isTestModeActive;

        private readonly TEnum m_defaultState;

        protected bool IsEnabled { get; private set; }

        protected TEnum CurrentTEnumState { get; private set; }

        /// <summary>
        /// Not assigned here; a subclass must assign it to its enable function, otherwise IsEnabled
        /// stays true.
        /// </summary>
        protected EventAssignerControl m_inputManagerEnabledCtrl { get; }

        protected InputManager(string enumName, TEnum defaultState)
        {
            m_monitorTypeString = enumName;

            IsEnabled = true;
            m_defaultState = defaultState;
            CurrentTEnumState = m_defaultState;

            m_inputManagerEnabledCtrl = new EventAssignerControl("InputManager." + m_monitorTypeString + ".UserEnabled", AssignerRegularity.PerConsole, 0, 0);

            m_inputManagerEnabledCtrl.DisplayChanged += InputManagerEnabledCtrl_DisplayChanged;
            m_TEnumStateEnumAssignerFunction = new ReadonlyEnumAssignerFunction<TEnum>("InputManager." + m_monitorTypeString + ".State", AssignerRegularity.PerConsole, 0, 0, default(TEnum), null);

            m_inputMonitoringEnabled = new ReadonlyLedAssignerFunction("InputManager." + m_monitorTypeString + ".InputMonitorEnabledLed", AssignerRegularity.PerConsole, 0, 0, LedStatus.LightOn, new[] { "InEn", "InpEnb", $"Input {m_monitorTypeString} Enabled" });

            // Used only for the test mode control below; input sources pass their own location
            // when they register.
            var enabledCtrlFunctionLocation = Options.Options.IsControlRoomCoreFamily ? AssignerFunctionLocation.ControlRoomCore : AssignerFunctionLocation.Nrs;

            var testModeCtrl = new EventAssignerControl("InputManager." + m_monitorTypeString + ".TileTestModeMonitor", AssignerRegularity.PerConsole, 0, 0);

            testModeCtrl.DisplayChanged += TileTestModeCtrlOnDisplayChanged;

            Assigner.TheAssigner.AssignByName(testModeCtrl, "TileTestMode", AssignerRegularity.NotSet, 0, 0, enabledCtrlFunctionLocation);

            AddCommands();

            s_trace.TraceEvent(TraceEventType.Verbose, 0, "Created InputManager." + m_monitorTypeString);
        }

        /// <summary>
        /// An unexpected args type is logged and ignored, leaving IsEnabled unchanged; a valid
        /// change is applied at once.
        /// </summary>
        private void InputManagerEnabledCtrl_DisplayChanged(object d, ValueEventArgs valueEventArgs)
        {
            var args = valueEventArgs as LedValueEventArgs;
            if (args == null)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"User Enabled received unexpected args {valueEventArgs}, expected LedValueEventArgs");
                return;
            }

            // Values are the other way around, but the intetion is it works right on the MMI
            // i.e. turning off is disabling the function, and vice versa
            IsEnabled = args.LedStatus != LedStatus.LightOn;

            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"User enabled state changed to {IsEnabled}");

            ApplyCurrentEnumState();
        }

        /// <summary>
        /// Subscribes to one monitor's state output for the given source. The lambda captures
        /// inputSource so each report is filed under it; registering the same source twice adds a
        /// second control feeding the same dictionary entry.
        /// </summary>
        public void RegisterInputMonitor(FunctionId inputMonitorFuncId, HibernationSource inputSource, AssignerFunctionLocation functionLocation)
        {
            var inputMonitorEnabledCtrl = new EventAssignerControl($"InputManager.{m_monitorTypeString}.{inputSource}.InputMonitorCtrl", AssignerRegularity.PerConsole, 0, 0);

            inputMonitorEnabledCtrl.DisplayChanged += (sender, e) => InputMonitorStateChanged(e, inputSource);

            Assigner.TheAssigner.AssignById(inputMonitorEnabledCtrl, inputMonitorFuncId, functionLocation);
        }

        private void ApplyCurrentEnumState()
        {
            // Test mode overrides the user switch: the effective flag is true only when the user
            // has enabled the manager and no test mode is active.
            var isEnabled = IsEnabled && !m_isTestModeActive;

            m_inputMonitoringEnabled.SendToDisplays(isEnabled ? LedValueEventArgs.On : LedValueEventArgs.Off);

            // The merged state is kept while disabled, so re-enabling republishes it straight
            // away.
            var newState = isEnabled ? CurrentTEnumState : m_defaultState;

            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"InputManager.{m_monitorTypeString} user enabled {IsEnabled}. Applying state {newState}");
            m_TEnumStateEnumAssignerFunction.SendEnumValueToDisplays(newState);
        }

        /// <summary>
        /// Min compares by the enum's underlying value. Example: if source A reports a member with
        /// value 1 and source B one with value 0, the published state is B's; once B also reports
        /// 1, it becomes 1. The minimum is recomputed over all sources on every report, so a
        /// SetTEnumCmd override lasts only until the next report.
        /// </summary>
        private void InputMonitorStateChanged(ValueEventArgs valueEventArgs, HibernationSource inputSource)
        {
            var args = valueEventArgs as EnumValueEventArgs<TEnum>;
            if (args == null)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"InputMonitor state changed received unexpected args {valueEventArgs}, expected EnumValueEventArgs");
                return;
            }

            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Input source {inputSource} updated TEnum state to {args.EnumValue}");

            // Update that input source with its new state
            m_inputSourceToEnumState[inputSource] = args.EnumValue;

            // Our value should be the lowest of them all
            CurrentTEnumState = m_inputSourceToEnumState.Values.Min();

            // Finally apply the new state
            ApplyCurrentEnumState();
        }

        /// <summary>
        /// Any tile test mode other than None stops the merged state being published; an unexpected
        /// args type is logged at Information level and ignored.
        /// </summary>
        private void TileTestModeCtrlOnDisplayChanged(object d, ValueEventArgs valueEventArgs)
        {
            var args = valueEventArgs as EnumValueEventArgs<TileTestModeType>;
            if (args == null)
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, "Invalid test mode args");
                return;
            }

            m_isTestModeActive = args.EnumValue != TileTestModeType.None;

            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Notified that test mode is set to {args.EnumValue}. TestMode Active {m_isTestModeActive}");

            ApplyCurrentEnumState();
        }

        /// <summary>
        /// Adds Set and Show under InputManger and then the monitor type name, so each enum type
        /// gets its own level; the valid states listed come from the enum's member names.
        /// </summary>
        private void AddCommands()
        {
            var inputMgrCmdLevel = Singleton<Interp>.Instance.FindOrAddLevel("InputManger", "Input Manager test commands");
            var inputMonCmdLevel = inputMgrCmdLevel.FindOrAddLevel(m_monitorTypeString, m_monitorTypeString + " test commands");

            var stateValidValuesString = string.Join("|", Enum.GetNames(typeof(TEnum)));

            inputMonCmdLevel.AddCmd(new Cmd("Set", $"Sets the current {m_monitorTypeString} state ({stateValidValuesString})", SetTEnumCmd,
                new MandatoryArgument("state", stateValidValuesString)));

            inputMonCmdLevel.AddCmd(new Cmd("Show", "Shows debug information", ShowDebugCmd));
        }

        /// <summary>
        /// Prints from a copy of the dictionary, so the loop does not enumerate the live
        /// collection.
        /// </summary>
        private void ShowDebugCmd()
        {
            var stateList = m_inputSourceToEnumState.ToArray();

            Console.WriteLine($"Current state: {CurrentTEnumState}");
            Console.WriteLine($"{m_monitorTypeString} manager enabled : {IsEnabled}");
            foreach (var pair in stateList)
            {
                Console.WriteLine($" Input source {pair.Key} is in {pair.Value} {m_monitorTypeString} state");
            }
        }

        /// <summary>
        /// Sets the merged state directly, bypassing the per-source minimum; when
        /// GetEnumValueForArgument returns false nothing changes.
        /// </summary>
        private void SetTEnumCmd(UserArgumentValues args)
        {
            TEnum state;
            if (args.GetEnumValueForArgument("state", out state))
            {
                CurrentTEnumState = state;
                ApplyCurrentEnumState();
            }
        }
    }
}
