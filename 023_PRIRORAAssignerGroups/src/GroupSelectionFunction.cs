/*
 * Provides LED buttons that, when selected, light up and apply their own FunctionGroupSwapper. An
 * optional intercancel set makes its members behave like radio buttons: selecting one switches the
 * others' LEDs off. Every instance is registered in a static dictionary keyed by its id hash, so
 * terminal commands can find it. Functions created with defaultOn are queued and selected once,
 * when MakeInitialSelections runs. The static constructor adds SHOW and FIRE diagnostics under the
 * GroupManager's command level.
 */
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.Severity;

namespace PRIRORA.AssignerGroups
{
    /// <summary>
    /// A shared set of mutually cancelling selection functions; each function adds itself when
    /// constructed with the set.
    /// </summary>
    public class GroupSelectionFunctionIntercancelSet
    {
        /// <summary>
        /// The target that receives an On input when an already-selected switch-off member is
        /// pressed again.
        /// </summary>
        internal GroupSelectionFunction SelectOnSwitchOffFunction { get; set; }
        public void AddFunction(GroupSelectionFunction groupSelectionFunction)
        {
            m_intercancellingFunctions.Add(groupSelectionFunction);
        }

        /// <summary>
        /// Only LEDs are turned off here; the deselected functions do not swap anything back.
        /// </summary>
        public void SwitchOffOtherFunctions(GroupSelectionFunction ignoreSelectionFunction)
        {
            foreach (var curGroupSelectionFunction in m_intercancellingFunctions.Where(curGroupSelectionFunction => curGroupSelectionFunction != ignoreSelectionFunction))
                curGroupSelectionFunction.SwitchOffLed();
        }

        private readonly List<GroupSelectionFunction> m_intercancellingFunctions = new List<GroupSelectionFunction>();
    }

    public class GroupSelectionFunction : AssignerFunction
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("GroupSelectionFunction");
        private static readonly LedValueEventArgs s_deselectedLedValue = LedValueEventArgs.Off;

        public FunctionGroupSwapper FunctionGroupSwapper { get { return m_functionGroupSwapper; } }
        private readonly LedValueEventArgs m_selectedLedValue;
        /// <summary>
        /// Keyed by Id.HashU64; Dictionary.Add throws if a second function with the same hash is
        /// constructed.
        /// </summary>
        private static readonly Dictionary<ulong, GroupSelectionFunction> s_allGroupSelectionFunctions;
        /// <summary>
        /// Set to null once MakeInitialSelections has run, so later defaultOn functions are no
        /// longer queued.
        /// </summary>
        private static List<GroupSelectionFunction> s_initiallySelectedFunctions = new List<GroupSelectionFunction>();
        private readonly FunctionGroupSwapper m_functionGroupSwapper;
        private readonly GroupSelectionFunctionIntercancelSet m_intercancelSet;
        private bool m_currentlyDisplayingSelected;
        /// <summary>
        /// When true, selecting an already-selected function passes control to the set's
        /// SelectOnSwitchOffFunction instead of reselecting.
        /// </summary>
        private readonly bool m_allowSwitchOff;

        // Static constructor:
        static GroupSelectionFunction()
        {
            s_allGroupSelectionFunctions = new Dictionary<ulong, GroupSelectionFunction>();
            AddTerminalCommands();
        }
        /// <summary>
        /// Starts with the LED off and OutputValidity.Valid, and gets its selected appearance from
        /// selectedLedValue, which defaults to On.
        /// </summary>
        public GroupSelectionFunction(String name, AssignerRegularity regularity, int regular, int index, String[] legends, GroupSelectionFunctionIntercancelSet intercancelSet,
          LedColourType baseColour = LedColourType.Off, Boolean defaultOn = false, Boolean allowSwitchOff = false, LedValueEventArgs  selectedLedValue = null) :
         base(name, regularity, regular, index, DisplayAs.Led, s_deselectedLedValue, InputValidity.Valid, OutputValidity.Valid, DisplayUnits.None, baseColour, true)
        {
            AddLegends(legends);
            m_selectedLedValue = selectedLedValue ?? LedValueEventArgs.On; // use on as default fallback
            m_functionGroupSwapper = new FunctionGroupSwapper();
            m_allowSwitchOff = allowSwitchOff;
            m_currentlyDisplayingSelected = false;
            if (intercancelSet != null)
            {
                m_intercancelSet = intercancelSet;
                intercancelSet.AddFunction(this);
            }
            s_allGroupSelectionFunctions.Add(Id.HashU64, this);
            if (defaultOn)
                s_initiallySelectedFunctions?.Add(this);
        }

        /// <summary>
        /// Passes neither baseColour nor selectedLedValue, so these functions use the Off base
        /// colour and the On LED value.
        /// </summary>
        public GroupSelectionFunction(FunctionId functionId, String[] legends, GroupSelectionFunctionIntercancelSet intercancelSet, Boolean defaultOn = false, Boolean allowSwitchOff = false) : 
            this(functionId.Name, functionId.Regularity, functionId.Regular, functionId.Index, legends, intercancelSet, defaultOn: defaultOn, allowSwitchOff: allowSwitchOff)
        {
        }

        /// <summary>
        /// Only On and Released select; any other switch value, such as a press, leaves state
        /// unchanged.
        /// </summary>
        protected internal override void Input(ValueEventArgs e)
        {
            if (e is SwitchValueEventArgs curSwitchEvent)
            {
                // For a switch-off function that is already selected, On or Released redirects to
                // SelectOnSwitchOffFunction, and Press falls through and does nothing.
                if (m_allowSwitchOff && m_currentlyDisplayingSelected)
                {
                    // If the set or its SelectOnSwitchOffFunction is null, the event is still
                    // consumed and this function stays selected.
                    if ((curSwitchEvent.SwitchValue == SwitchEventType.Released) || (curSwitchEvent.SwitchValue == SwitchEventType.On))
                    {
                        m_intercancelSet?.SelectOnSwitchOffFunction?.Input(SwitchValueEventArgs.On);
                        return;
                    }
                }
                // Order matters: this LED lights and the others go off before the groups swap, so
                // the LEDs already reflect the new choice when the groups change.
                if ((curSwitchEvent.SwitchValue == SwitchEventType.On) || (curSwitchEvent.SwitchValue == SwitchEventType.Released))
                {
                    m_currentlyDisplayingSelected = true;
                    SendToDisplays(m_selectedLedValue);
                    m_intercancelSet?.SwitchOffOtherFunctions(this);
                    m_functionGroupSwapper.Swap();
                }
            }
            else
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Ignoring input of type {0}", e.GetType());
        }

        /// <summary>
        /// The guard means LED-off is sent only on a real change from selected to deselected.
        /// </summary>
        public void SwitchOffLed()
        {
            if (!m_currentlyDisplayingSelected)
                return;

            m_currentlyDisplayingSelected = false;
            SendToDisplays(s_deselectedLedValue);
        }

        /// <summary>
        /// Each queued function receives On in turn. If several in one intercancel set were
        /// defaultOn, the last one stays lit because each selection switches the earlier ones off.
        /// </summary>
        public static void MakeInitialSelections()
        {
            if (s_initiallySelectedFunctions != null)
            {
                foreach (var curFunction in s_initiallySelectedFunctions)
                    curFunction.Input(SwitchValueEventArgs.On);
            }
            s_initiallySelectedFunctions = null;
        }

        #region Add terminal interface support:
        /// <summary>
        /// Runs once from the static constructor, so the commands exist as soon as the class is
        /// first used.
        /// </summary>
        private static void AddTerminalCommands()
        {
            // Create the command tree:
            CmdLevel selLevel = Singleton<GroupManager>.Instance.GroupCmdLevel;
            CmdLevel testLevel = new CmdLevel("SELection", "GroupSelectionFunction diagnostics");

            testLevel.AddCmd(new Cmd("SHOW", "Show info on a GroupSelectionFunction", ShowSelectionFunction,
              new Argument[] {
                  new MandatoryArgument("name", "The name of the FunctionGroup"),
                  new MandatoryArgument("regularity", "The regularity of the FunctionGroup"),
                  new MandatoryArgument("regular", "The regularity of the FunctionGroup"),
                  new MandatoryArgument("index", "The regularity of the FunctionGroup"),
              }));
            testLevel.AddCmd(new Cmd("FIRE", "Swap a GroupSelectionFunction's groups as if user has pressed it.", FireSelectionFunction,
                new Argument[] {
                  new MandatoryArgument("name", "The name of the FunctionGroup"),
                  new MandatoryArgument("regularity", "The regularity of the FunctionGroup"),
                  new MandatoryArgument("regular", "The regularity of the FunctionGroup"),
                  new MandatoryArgument("index", "The regularity of the FunctionGroup"),
                }));
            selLevel.AddCmd(testLevel);
        }

        /// <summary>
        /// Returns null both when an argument fails to parse and when no function has the resulting
        /// id hash; only the lookup failure prints a message.
        /// </summary>
        private static GroupSelectionFunction GetFunctionFromUserArgumentValues(UserArgumentValues args)
        {
            GroupSelectionFunction curFunction = null;

            if (args.GetValueForArgument("name", out String curName) &&
                args.GetEnumValueForArgument("regularity", out AssignerRegularity curRegularity) &&
                args.GetInt32ValueForArgument("regular", out int curRegular) &&
                args.GetInt32ValueForArgument("index", out int curIndex))
            {
                var curId = new FunctionId(curName, curRegularity, curRegular, curIndex);

                if (s_allGroupSelectionFunctions.TryGetValue(curId.HashU64, out GroupSelectionFunction selectFunction))
                    curFunction = selectFunction;
                else
                    Console.WriteLine("Failed to find GroupSelectionFunction {0}", curId);
            }
            return curFunction;
        }

        private static void ShowSelectionFunction(UserArgumentValues args)
        {
            GroupSelectionFunction curSelectionFunction = GetFunctionFromUserArgumentValues(args);
            if (curSelectionFunction != null)
            {
                Console.WriteLine("GroupSelectionFunction {0} contains swapper:", curSelectionFunction.Id);
                // ShowSwapInfo resolves the swapper's groups, after which no more swap points can
                // be added to it.
                curSelectionFunction.FunctionGroupSwapper.ShowSwapInfo();
            }
        }

        private static void FireSelectionFunction(UserArgumentValues args)
        {
            GroupSelectionFunction curSelectionFunction = GetFunctionFromUserArgumentValues(args);
            if (curSelectionFunction != null)
            {
                Console.WriteLine("GroupSelectionFunction {0} being applied.", curSelectionFunction.Id);
                // Goes through Input, so the intercancel set and switch-off redirection apply
                // exactly as for a real press.
                curSelectionFunction.Input(SwitchValueEventArgs.On);
            }
        }
        #endregion
    }
}
