using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib.Adaptors
{
    /// <summary>
    /// A type that forwards events to one of several destinations based on the value most recently set onto that index
    /// </summary>
    public class LastSelectedFunctionForwarder
    {
        /// <summary>
        /// Holds the index of the LED function that most recently lit; it starts at 0 and decides
        /// where input is forwarded.
        /// </summary>
        private readonly ReadonlyIntAssignerFunction m_currentlySelectedEntryFunction;

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("LastSelectedFunctionForwarder", SourceLevels.Information);

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="functionId">The id of the function to create to forward. Cannot be log level controlled.</param>
        /// <param name="switchedLedFunctionIds">The ids of the functions to control the LED illumination of to track the current value.
        /// All of these functions also act as possible place to forward input events from "functionId" to.</param>
        public LastSelectedFunctionForwarder(FunctionId functionId, params FunctionId[] switchedLedFunctionIds)
            : this(functionId, switchedLedFunctionIds, switchedLedFunctionIds)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="functionId">The id of the function to create to forward. Cannot be log level controlled</param>
        /// <param name="ledFunctionsIds">The ids of the functions to control the LED illumination of to track the current value.</param>
        /// <param name="switchedFunctionIds">The ids of possible places to forward input events from "functionId" to.</param>
        public LastSelectedFunctionForwarder(FunctionId functionId, FunctionId[] ledFunctionsIds, FunctionId[] switchedFunctionIds)
        {
            // Created before the trackers so that a tracker firing during AssignById already has
            // somewhere to send its value.
            m_currentlySelectedEntryFunction = new ReadonlyIntAssignerFunction(functionId.Name + ".SelectedEntry", functionId.Regularity, functionId.Regular, functionId.Index, 0,
                LedColourType.SingleColour);
            // Tracker i reports i as the selection, so the order of ledFunctionsIds gives the
            // index into switchedFunctionIds. In the single-array overload both are the same
            // array, so index i lights and routes the same function.
            for (var i = 0; i < ledFunctionsIds.Length; i++)
            {
                // The ".LedTracker.<i>" suffix keeps each tracker's name distinct within one
                // forwarder.
                var trackedLedControl = new TrackedLedControl(functionId.Name + ".LedTracker." + i, functionId.Regularity, functionId.Regular, functionId.Index, this, i);
                Assigner.TheAssigner.AssignById(trackedLedControl, ledFunctionsIds[i]);
            }
            // This object is not stored; whether it stays alive rests on the framework holding a
            // reference to it. A null selection event maps to index 0.
            new FunctionForwardingAssignerFunction<IntValueEventArgs>(
                functionId,
                m_currentlySelectedEntryFunction.Id,
                e => e?.IntValue ?? 0,
                switchedFunctionIds
                );
        }

        private class TrackedLedControl : DisplayIfValidEventAssignerControl
        {
            private readonly int m_selectionNumber;
            private readonly LastSelectedFunctionForwarder m_parentForwardingFunction;
            public TrackedLedControl(string name, AssignerRegularity regularity, int regular, int index, LastSelectedFunctionForwarder parentForwardingFunction, int selectionNumber)
                : base(name, regularity, regular, index)
            {
                m_parentForwardingFunction = parentForwardingFunction;
                m_selectionNumber = selectionNumber;
                DisplayIfValidChanged += LedDisplayIfValidChanged;
            }

            private void LedDisplayIfValidChanged(object sender, ValueEventArgs e)
            {
                var args = e as LedValueEventArgs;
                if (args != null)
                {
                    // Any status other than Off, including alternate states, counts as a
                    // selection. An Off never clears it, so the last entry lit remains selected.
                    if (args.LedStatus != LedStatus.Off)
                    {
                        s_trace.TraceEvent(TraceEventType.Verbose, "{0} about to select entry {1}", Id, m_selectionNumber);
                        m_parentForwardingFunction.m_currentlySelectedEntryFunction.SendValue(m_selectionNumber);
                    }
                }
                else if (e != null)
                {
                    s_trace.TraceEvent(TraceEventType.Error, "LedDisplayIfValidChanged received unsupported value {0}", e);
                }
            }
        }

    }
}
