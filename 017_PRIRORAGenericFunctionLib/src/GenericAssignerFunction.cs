/*
 * Abstract assigner function that connects a control to a GenericFunction and spreads its input
 * through link groups. Input handles touch and value events separately. A touch can start
 * automation replay on release or automation write on touch, and it updates each group's touch
 * state. A value goes to the generic function and, if accepted, is converted and forwarded to each
 * valid linked function that linking rules do not inhibit. ForceDisplay overrides the function's
 * own values on displays until cleared. ConvertToOutput shapes what displays get.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib
{
    public abstract class GenericAssignerFunction : DisableableAssignerFunction
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("GenericAssignerFunction");
        public const int ShortLegendLength = 4;

        private readonly GenericFunction m_genericFunction;

        /// <summary>
        /// When not null, this value is shown instead of the function's own values, and Update is
        /// ignored.
        /// </summary>
        private ValueEventArgs m_forcedDisplayValue = null;
        /// <summary>
        /// Created by the first AddLinkGroup and set back to null when the last group is removed,
        /// so null means no groups.
        /// </summary>
        private HashSet<LinkGroup> m_linkGroups;
        /// <summary>
        /// Guards every access to m_linkGroups in this class.
        /// </summary>
        private readonly object m_linkGroupLock = new object();

        protected GenericAssignerFunction(FunctionId functionId, DisplayAs displayAs, string[] legends, GenericFunction genFunc, DisplayUnits displayUnits = DisplayUnits.None)
            : base(functionId, displayAs, null, DefaultInputValidity, DefaultOutputValidity, displayUnits, LedColourType.None)
        {
            m_genericFunction = genFunc;
            AddLegends(legends);
        }

        protected GenericAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, DisplayAs displayAs, string[] legends, GenericFunction genFunc, DisplayUnits displayUnits = DisplayUnits.None) 
            : this(new FunctionId(name, regularity, regular, index), displayAs, legends, genFunc, displayUnits)
        {}

        public GenericFunction GenericFunction => m_genericFunction;

        public static InputValidity DefaultInputValidity => InputValidity.Valid;
        public static OutputValidity DefaultOutputValidity => OutputValidity.Valid;

        /// <summary>
        /// Returns the new value computed from the display, ungrouped and raw input values; setting
        /// ignoreAction to true tells callers not to act on it, as the action-linkable subclasses
        /// do.
        /// </summary>
        public abstract ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction);

        public void AddLinkGroup(LinkGroup newLinkGroup)
        {
            PriroraAssert.Assert(newLinkGroup != null);
            lock (m_linkGroupLock)
            {
                if (m_linkGroups == null)
                {
                    m_linkGroups = new HashSet<LinkGroup>();
                }
                // A group added twice is kept once by the HashSet.
                m_linkGroups.Add(newLinkGroup);
            }
        }

        public void RemoveLinkGroup(LinkGroup linkGroup)
        {
            PriroraAssert.Assert(linkGroup != null);
            lock (m_linkGroupLock)
            {
                m_linkGroups?.Remove(linkGroup);
                // An emptied set becomes null, keeping null as the only state meaning no groups;
                // removing from a null set does nothing.
                if (m_linkGroups?.Count == 0)
                {
                    m_linkGroups = null;
                }
            }
        }

        protected internal override void Input(ValueEventArgs rawVal)
        {
            // Taken before branching, so the touch-state update and the linked-target lookup both
            // use the surface the event came from.
            var surfaceId = (int?)rawVal.SurfaceId;

            if (rawVal is TouchValueEventArgs touchValue)
            {
                // On release, the replay event goes through Input before the groups learn of the
                // release.
                if (touchValue.TouchValue == TouchEventType.Release)
                {
                    if (TouchReleaseShouldTriggerAutomationPlay())
                    {
                        var automationEvent = new AutomationReplayValueEventArgs(touchValue.SurfaceId);
                        Input(automationEvent);
                    }
                }

                // The groups are copied under the lock and called outside it, so SetTouchState
                // never runs while m_linkGroupLock is held.
                LinkGroup[] linkGroups = null;
                lock (m_linkGroupLock)
                {
                    if (m_linkGroups != null)
                    {
                        linkGroups = m_linkGroups.ToArray();
                    }
                }
                if (linkGroups != null)
                {
                    foreach (var linkGroup in linkGroups)
                    {
                        // Any touch value other than Touch, including Release, is reported to the
                        // group as not touched.
                        linkGroup.SetTouchState(this, touchValue.TouchValue == TouchEventType.Touch, surfaceId);
                    }
                }

                // On touch, the write event is sent after the groups record the touch, the reverse
                // of the release order.
                if (touchValue.TouchValue == TouchEventType.Touch)
                {
                    if (TouchShouldTriggerAutomationWrite())
                    {
                        var automationEvent = new AutomationWriteValueEventArgs(touchValue.SurfaceId);
                        Input(automationEvent);
                    }
                }
            }
            else
            {
                // Captured before AssignerInput, so linked functions can be given both the old and
                // the new display value.
                var prevVal = m_genericFunction.CurrentDisplayValue;
                // Linking runs only when AssignerInput returns true.
                if (m_genericFunction.AssignerInput(rawVal))
                {
                    // If the first method triggers then send a linked input, if there is something to link to
                    HashSet<GenericAssignerFunction> linkedTargets = null;
                    lock (m_linkGroupLock)
                    {
                        if (m_linkGroups != null)
                        {
                            // Example: if this function shares groups G1 and G2 with function F, F
                            // is found twice but receives the input once.
                            linkedTargets = new HashSet<GenericAssignerFunction>();
                            foreach (var linkGroup in m_linkGroups)
                            {
                                // Ensure unique entries
                                foreach (var gAF in linkGroup.GetLinkedFunctions(this, surfaceId))
                                {
                                    linkedTargets.Add(gAF);
                                }
                            }
                        }
                    }
                    if (linkedTargets != null && linkedTargets.Count > 0)
                    {
                        // The source's own setting decides whether it drives links at all:
                        // InhibitAll or InhibitTrigger stops forwarding to every target.
                        var inhibit = m_genericFunction.LinkingBehaviour;
                        if (inhibit != GenericFunction.LinkingInhibits.InhibitAll
                            && inhibit != GenericFunction.LinkingInhibits.InhibitTrigger)
                        {
                            // Read after AssignerInput, so targets are given the values that input
                            // produced.
                            var currentVal = m_genericFunction.CurrentDisplayValue;
                            var ungroupedVal = m_genericFunction.CurrentUngroupedValue;
                            foreach (var linkedGenericAssignerFunc in linkedTargets)
                            {
                                // Targets whose InputValid is anything other than Valid are
                                // skipped.
                                if (linkedGenericAssignerFunc.InputValid == InputValidity.Valid)
                                {
                                    var linkedGenFunc = linkedGenericAssignerFunc.GenericFunction;
                                    var linkedInhibits = linkedGenFunc.LinkingBehaviour;
                                    // Each target can refuse on its own side with InhibitAll or
                                    // InhibitRespond, whatever the source's setting is.
                                    if (linkedInhibits != GenericFunction.LinkingInhibits.InhibitAll
                                        && linkedInhibits != GenericFunction.LinkingInhibits.InhibitRespond)
                                    {
                                        var linkedRawInputVal
                                            = GetLinkedInputValueForLinkedAssignerFunction(linkedGenericAssignerFunc, prevVal, currentVal, ungroupedVal, rawVal);

                                        // Calls the target's generic function directly instead of
                                        // the target's Input, so this linking loop does not run
                                        // again for the target.
                                        linkedGenFunc.AssignerInput(linkedRawInputVal);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The default passes the display value through unchanged and traces at verbose level;
        /// subclasses override it to shape what displays show.
        /// </summary>
        public virtual ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "Using default convert to output for {0}", this);
            return currentDisplayVal;
        }

        private ValueEventArgs GetLinkedInputValueForLinkedAssignerFunction(GenericAssignerFunction linkedGenericAssignerFunction,
            ValueEventArgs inputFunctionPreviousDisplayValue, ValueEventArgs inputFunctionNewDisplayValue, ValueEventArgs inputFunctionNewUngroupedValue, ValueEventArgs rawInputValue)
        {
            if (rawInputValue is AutomationReplayValueEventArgs || rawInputValue is ResetValueEventArgs)
            {
                // Don't convert the message content to real display values
                return rawInputValue;
            }
            else
            {
                // The target, not the source, decides how the source's values map onto its own
                // input.
                return linkedGenericAssignerFunction.GetLinkedInputValue(
                    inputFunctionPreviousDisplayValue,
                    inputFunctionNewDisplayValue,
                    inputFunctionNewUngroupedValue,
                    rawInputValue);
            }
        }

        /// <summary>
        /// The default ignores every argument except the source's new display value; overrides can
        /// use the previous value or the raw input.
        /// </summary>
        protected virtual ValueEventArgs GetLinkedInputValue(ValueEventArgs inputFunctionPreviousDisplayValue, ValueEventArgs inputFunctionNewDisplayValue, ValueEventArgs inputFunctionNewUngroupedValue, ValueEventArgs rawInputValue)
        {
            return inputFunctionNewDisplayValue;
        }

        public void ForceDisplay(ValueEventArgs forcedValue)
        {
            // Displays refresh only when the forced value changes; passing null clears the
            // override and shows the function's own values again.
            if (m_forcedDisplayValue != forcedValue)
            {
                m_forcedDisplayValue = forcedValue;
                CallUpdateDisplay();
            }
        }

        protected void CallUpdateDisplay()
        {
            if (m_forcedDisplayValue == null)
            {
                UpdateDisplay(m_genericFunction.CurrentDisplayValue, m_genericFunction.CurrentUngroupedValue, m_genericFunction.CurrentValue);
            }
            else
            {
                // The forced value is limited by the generic function and then used as the
                // display, ungrouped and current value alike.
                var val = m_genericFunction.LimitOutputValue(m_forcedDisplayValue);
                UpdateDisplay(val, val, val);
            }
        }

        public void Update(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal)
        {
            // While a value is forced, pushed updates are dropped; ForceDisplay(null) brings the
            // real values back through CallUpdateDisplay.
            if (m_forcedDisplayValue == null)
            {
                UpdateDisplay(currentDisplayVal, currentUngroupedVal, currentVal);
            }
        }

        protected virtual void UpdateDisplay(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal)
        {
            var newDisplayVal = ConvertToOutput(currentDisplayVal, currentUngroupedVal, currentVal);
            SendToDisplays(newDisplayVal);
        }

        private bool TouchReleaseShouldTriggerAutomationPlay()
        {
            // The result is true only when snap mode is active and no link group reports this
            // function as a second or later touch with isPlay set.
            var triggerPlay = false;

            var automatedEntity = GenericFunction.GetAutomatedEntity();
            if (automatedEntity != null && automatedEntity.SnapModeCurrentlyActive())
            {
                triggerPlay = true;
                lock (m_linkGroupLock)
                {
                    if (m_linkGroups != null)
                    {
                        foreach (var linkGroup in m_linkGroups)
                        {
                            // A single group reporting this suppresses replay, even if the other
                            // groups do not.
                            if (linkGroup.IsSecondOrSubsequentTouched(this, out var isPlay) && isPlay)
                            {
                                triggerPlay = false;
                                break;
                            }
                        }
                    }
                }
            }
            return triggerPlay;
        }

        private bool TouchShouldTriggerAutomationWrite()
        {
            var triggerWrite = false;

            var automatedEntity = GenericFunction.GetAutomatedEntity();
            // Unlike the release path, write on touch depends only on the automated entity's mode
            // and not on link groups.
            if (automatedEntity != null && automatedEntity.WriteOnTouchCurrentlyActive())
            {
                triggerWrite = true;
            }
            return triggerWrite;
        }

        /// <summary>
        /// Runs a value through the full Input path, so touch, automation and linking logic all
        /// apply as if the control had sent it.
        /// </summary>
        public void FakeAssignerInput(ValueEventArgs inputVal)
        {
            Input(inputVal);
        }
    }
}
