/*
 * Base class that turns the LED states of a group of per-channel listener controls into a set of
 * selected regulars. The base constructor creates a read-only integer-list function and one
 * listener control for each regular that the derived class returns. An LED On adds the control's
 * regular to the set, an LED Off removes it, and a prepare event also removes it. After each
 * change the set is sent as a list through that function.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Daw.SelectionManagement.SelectionState
{
    public abstract class SelectionStatesMonitor
    {
        /// <summary>
        /// These members are called from the base constructor, so overrides must not depend on
        /// anything the derived constructor assigns.
        /// </summary>
        protected abstract AssignerRegularity FunctionRegularity { get; }
        protected abstract AssignerRegularity ControlRegularity { get; }
        protected abstract IEnumerable<int> GetAssignerControlRegulars(int regular);
        private readonly int m_regular;
        /// <summary>
        /// A set, so a channel reported On twice is listed only once.
        /// </summary>
        private readonly HashSet<int> m_currentlySelectedSet = new HashSet<int>();
        private ReadonlyIntListAssignerFunction m_selectedRegularsFunction;

        protected SelectionStatesMonitor(string functionName, string listenerControlName, int regular)
        {
            m_regular = regular;
            CreateFunctionAndControls(functionName, listenerControlName);
        }

        void CreateFunctionAndControls(string functionName, string controlName)
        {
            m_selectedRegularsFunction = new ReadonlyIntListAssignerFunction(functionName, FunctionRegularity, m_regular, 0,
                new List<int>(), LedColourType.Off);
            // The controls are kept only through their event subscriptions; each control's regular
            // identifies its channel in the selected set.
            foreach (int ctrlRegular in GetAssignerControlRegulars(m_regular))
            {
                var ctrl = new EventAssignerControl(new ControlId(controlName, ControlRegularity, ctrlRegular, 0));
                ctrl.DisplayChanged += ListenerCtrlOnDisplayChanged;
                ctrl.PrepareChanged += ListenerCtrlOnPrepareChanged;
            }
        }

        /// <summary>
        /// Any prepare event drops that channel from the selection.
        /// </summary>
        private void ListenerCtrlOnPrepareChanged(object sender, PrepareEventArgs e)
        {
            var ctrl = sender as EventAssignerControl;
            if (ctrl != null)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "{0} called by {1} on listener regular {2}", nameof(ListenerCtrlOnPrepareChanged), ctrl.Id.Regular, m_regular);
                RemoveRegularFromSelectedSet(ctrl.Regular);
            }
        }

        void ListenerCtrlOnDisplayChanged(object sender, ValueEventArgs e)
        {

            // Only LED events from EventAssignerControl senders are accepted; any other event or
            // sender throws.
            if (e is LedValueEventArgs ledEvent && sender is EventAssignerControl ctrl)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "{0} called by {1} on listener regular {2}", nameof(ListenerCtrlOnDisplayChanged), ctrl.Id.Regular, m_regular);
                // Only the exact On and Off values are handled; any other LED value, such as
                // flashing, throws.
                if (ledEvent.Equals(LedValueEventArgs.On))
                {
                    AddRegularToSelectedSet(ctrl.Regular);
                }
                else if (ledEvent.Equals(LedValueEventArgs.Off))
                {
                    RemoveRegularFromSelectedSet(ctrl.Regular);
                }
                else
                {
                    throw new ArgumentException($"{e} is not a valid {nameof(LedValueEventArgs)}");
                }
                // Sends even when the set did not change, so an On or Off event always sends at
                // least once, and twice when the set does change.
                OnSelectedSetChanged();
            }
            else
            {
                throw new ArgumentException($"{e} is not expected type", nameof(e));
            }
        }

        /// <summary>
        /// Sends only when the regular was not already present.
        /// </summary>
        void AddRegularToSelectedSet(int regular)
        {
            if (!m_currentlySelectedSet.Contains(regular))
            {
                m_currentlySelectedSet.Add(regular);
                OnSelectedSetChanged();
            }
        }

        /// <summary>
        /// Sends only when the regular was present; removing an absent regular does nothing.
        /// </summary>
        void RemoveRegularFromSelectedSet(int regular)
        {
            if (m_currentlySelectedSet.Contains(regular))
            {
                m_currentlySelectedSet.Remove(regular);
                OnSelectedSetChanged();
            }
        }

        void OnSelectedSetChanged()
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "{0} to \"{1}\" for listener {2}", nameof(OnSelectedSetChanged), m_currentlySelectedSet.AsString(),
                m_regular);
            // The list order follows the hash set's enumeration order and is not sorted.
            m_selectedRegularsFunction.SendValue(m_currentlySelectedSet.ToList());
        }

        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(SelectionStatesMonitor), SourceLevels.Information);
    }
}
