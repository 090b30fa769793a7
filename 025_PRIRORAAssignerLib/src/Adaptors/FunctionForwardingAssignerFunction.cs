/*
 * Presents one function whose prepare data, displays and input follow whichever of several other
 * functions a selector function currently picks. For each switched function id, an automatic
 * listener control is created and assigned. Prepare changes from every listener are cached per
 * control, but displays are forwarded only from the selected one. A separate automatic control
 * watches the selector: each value it shows is mapped to an index by the supplied delegate, which
 * chooses a listener, forces that listener's cached prepare data onto this function and asks it to
 * refresh. Input to this function goes through the selected listener and is dropped while none is
 * selected.
 */
using System.Collections.Generic;

using PRIRORA.AssignerLib;
using System.Linq;
using PRIRORA.Severity;
using System.Diagnostics;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib.Adaptors
{

    /// <summary>
    /// Kept outside the generic class, so every type argument shares one trace source rather than
    /// getting its own static field.
    /// </summary>
    internal static class FunctionForwardingAssignerFunctionTrace
    {
        /// <summary>
        /// Created at warning level.
        /// </summary>
        public static readonly SeverityTraceSource Trace = new SeverityTraceSource("FunctionForwardingAssignerFunction",
                                                                   SourceLevels.Warning);
    }

    public partial class FunctionForwardingAssignerFunction<TSelectionValueEventArgs> : AssignerFunction
        where TSelectionValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// Maps a selector value to a position in switchedFunctionsIds; any result outside 0 to
        /// count-1 means nothing is selected.
        /// </summary>
        public delegate int ValueEventArgsToIndex(TSelectionValueEventArgs args);

        /// <summary>
        /// CollatePrepareData falls back to this until a selected listener supplies prepare data,
        /// so the function starts invalid on both sides.
        /// </summary>
        private static readonly PrepareEventArgs s_defaultPrepareData = new PrepareEventArgs() { InputValid = InputValidity.InputInvalid, OutputValid = OutputValidity.OutputInvalid };
        /// <summary>
        /// Same order as switchedFunctionsIds, so an index from the delegate picks the listener for
        /// that function.
        /// </summary>
        private readonly EventAssignerControl[] m_listenerControls;
        private readonly ValueEventArgsToIndex m_valueEventArgsToIndex;
        /// <summary>
        /// Latest prepare data from each listener, kept for unselected ones too so that a selection
        /// can apply it at once; guarded by m_dataLock.
        /// </summary>
        private readonly Dictionary<EventAssignerControl, PrepareEventArgs> m_listenerControlPrepareData = new Dictionary<EventAssignerControl, PrepareEventArgs>();
        private readonly object m_dataLock = new object();
        /// <summary>
        /// Null while nothing is selected; Input and the listener handlers read it without taking
        /// the lock.
        /// </summary>
        private EventAssignerControl m_selectedListenerControl;

        public FunctionForwardingAssignerFunction(FunctionId functionId, FunctionId selectorFunctionId, ValueEventArgsToIndex valueEventArgsToIndex, 
                                                  IReadOnlyCollection<FunctionId> switchedFunctionsIds) :
            base(functionId, s_defaultPrepareData.DisplayAs, null, InputValidity.InputOnly, OutputValidity.OutputOnly, DisplayUnits.Labels, LedColourType.Red, true)
        {
            m_valueEventArgsToIndex = valueEventArgsToIndex;

            var assigner = Assigner.TheAssigner;
            var selectorFunction = assigner.FindFunction(selectorFunctionId);

            // The selector must already exist, since its control is assigned to the function
            // object that is found here.
            if (selectorFunction == null)
            {
                throw new System.ArgumentException("Specified selector AssignerFunction can't be found", "selectorFunctionId");
            }
            // The selector's last displayed value fixes the selection type, so a selector that has
            // shown a value of another type is refused at construction. One that has shown nothing
            // yet (a transport selector before its DAW is chosen) is taken.
            if (selectorFunction.LastDisplayedValue != null && !(selectorFunction.LastDisplayedValue is TSelectionValueEventArgs))
            {
                throw new System.ArgumentException("Type of ValueEventArgs does not match generic argument", "selectorFunctionId");
            }

            // All listeners get the same name; they are told apart only by their position and by
            // object identity.
            m_listenerControls = switchedFunctionsIds.Select((assignerFunctionId) =>
                new AutoEventAssignerControl($"{functionId.Name}.FunctionForwardingControl", AssignerRegularity.PerAutomatic, 0, 0)
            ).ToArray();

            // Zip pairs each control with its function id in order; the handlers are attached
            // before AssignById so they are already in place for anything it raises.
            foreach (var controlAndFunctionId in m_listenerControls.Zip(switchedFunctionsIds, (control, function) => new { control, function }))
            {
                controlAndFunctionId.control.PrepareChanged += ListenerControl_PrepareChanged;
                controlAndFunctionId.control.DisplayChanged += ListenerControl_DisplayChanged;
                assigner.AssignById(controlAndFunctionId.control, controlAndFunctionId.function);
            }

            var selectorControl = new AutoEventAssignerControl("Automatic", AssignerRegularity.PerAutomatic, 0, 0);
            selectorControl.PrepareChanged += SelectorControl_PrepareChanged;
            selectorControl.DisplayChanged += SelectorControl_DisplayChanged;
            // Assign takes the function object found above rather than its id.
            assigner.Assign(selectorControl, selectorFunction);
        }

        public FunctionForwardingAssignerFunction(string functionName, AssignerRegularity functionRegularity, int functionRegular, int functionIndex,
                                                  FunctionId selectorFunctionId, ValueEventArgsToIndex valueEventArgsToIndex, 
                                                  IReadOnlyCollection<FunctionId> switchedFunctionsIds) :
            this(new FunctionId(functionName, functionRegularity, functionRegular, functionIndex), selectorFunctionId, valueEventArgsToIndex, switchedFunctionsIds)
        {
        }

        public FunctionForwardingAssignerFunction(string functionName, AssignerRegularity functionRegularity, int functionRegular, int functionIndex,
                                          FunctionId selectorFunctionId, AssignerFunctionLocation selectorFunctionLocation, 
                                          ValueEventArgsToIndex valueEventArgsToIndex,
                                          AssignerFunctionLocation switchedFunctionsLocation, params FunctionId[] switchedFunctionsIds) :
            this(new FunctionId(functionName, functionRegularity, functionRegular, functionIndex),
                 selectorFunctionId, selectorFunctionLocation,
                 valueEventArgsToIndex,
                 switchedFunctionsLocation, switchedFunctionsIds)
        {
        }

        /// <summary>
        /// Replaces this function's prepare data with a clone of the listener's and re-prepares its
        /// controls without calling Display; values reach the displays separately, through
        /// SendToDisplays.
        /// </summary>
        private void ForceSpecifiedPrepareData(PrepareEventArgs e)
        {
            PrepareData = (PrepareEventArgs)e.Clone();
            PrepareAllControls(PrepareDisplayAction.DontCallDisplay);
        }

        /// <summary>
        /// Fills in the default only when no prepare data has been forced yet, so data taken from a
        /// selected listener is kept.
        /// </summary>
        protected override void CollatePrepareData()
        {
            if (PrepareData == null)
            {
                PrepareData = s_defaultPrepareData;
            }
        }

        private void SelectorControl_PrepareChanged(object sender, PrepareEventArgs e)
        {
            // Intentionally blank, we are waiting until display() is called (on selected listener control)
        }

        private void SelectorControl_DisplayChanged(object sender, ValueEventArgs e)
        {
            TSelectionValueEventArgs tSelectionValueEventArgs = e as TSelectionValueEventArgs;
            PriroraAssert.Assert(tSelectionValueEventArgs != null, $"FunctionForwardingAssignerFunction.{nameof(SelectorControl_DisplayChanged)}: e must be non-null and of type {nameof(TSelectionValueEventArgs)}.");

            // Example: with three switched functions, index 2 selects the third listener, while 3
            // or -1 selects none, and Input then drops values.
            var selectedIndex = m_valueEventArgsToIndex(tSelectionValueEventArgs);
            m_selectedListenerControl = selectedIndex >= 0 && selectedIndex < m_listenerControls.Length ? m_listenerControls[selectedIndex] : null;

            // A local copy, so the checks and calls below all use one control even if the field
            // changes meanwhile.
            var selectedListenerControl = m_selectedListenerControl;
            if (selectedListenerControl != null)
            {
                PrepareEventArgs prepareData = null;
                lock (m_dataLock)
                {
                    // TryGetValue should be safe because object constructed with at least some Control assigned, and new Controls should not be added later
                    // null us still a valid value - because forcing it to a default value (DisplayAs = NoValue) would prevent a switch
                    // from Controls with displayable output to controls with with non-displayable output
                    m_listenerControlPrepareData.TryGetValue(selectedListenerControl, out prepareData);
                }

                // With nothing cached for this listener yet, the function keeps its current
                // prepare data.
                if (prepareData != null)
                {
                    ForceSpecifiedPrepareData(prepareData);
                }

                // Asks the newly selected listener to refresh; any display it raises passes the
                // check in ListenerControl_DisplayChanged, because the field already points at it.
                selectedListenerControl.RefreshDisplay();
            }
            else
            {
                // An out-of-range index is logged as an error in development mode and as
                // information otherwise.
                FunctionForwardingAssignerFunctionTrace.Trace.TraceEvent(ProcessUtil.IsInDevelopmentMode ? TraceEventType.Error : TraceEventType.Information,
                                $"SelectorControl for {Id} yielded invalid Control index {selectedIndex}");
            }
        }

        private void ListenerControl_PrepareChanged(object sender, PrepareEventArgs e)
        {
            // Senders that are not EventAssignerControl are ignored.
            EventAssignerControl eventAssignerControl = sender as EventAssignerControl;
            if (eventAssignerControl != null)
            {
                lock (m_dataLock)
                {
                    // Cached even when this listener is not selected, so that selecting it later
                    // restores this data.
                    m_listenerControlPrepareData[eventAssignerControl] = e;
                }

                // A change from the selected listener is applied to this function at once.
                if (m_selectedListenerControl == eventAssignerControl)
                {
                    ForceSpecifiedPrepareData(e);
                }
            }
        }

        private void ListenerControl_DisplayChanged(object sender, ValueEventArgs e)
        {
            // Values from unselected listeners are dropped and not cached, which is why a new
            // selection calls RefreshDisplay.
            if (m_selectedListenerControl == sender as EventAssignerControl)
            {
                SendToDisplays(e);
            }
        }

        protected internal override void Input(ValueEventArgs e)
        {
            var selectedListenerControl = m_selectedListenerControl;
            if (selectedListenerControl != null)
            {
                // Input reaches only the selected listener's function.
                selectedListenerControl.Send(e);
            }
        }
    }
}
