using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib.Adaptors
{
    /// <summary>
    /// An adaptor to create a function that sends momentary push/releases to an existing FunctionId. It does it handling the
    /// sending of SwitchState.On/SwitchState.Off switch events on Push and Release events respectively, and allows for the
    /// panel function's Us/Ds to be sent to the control too. It can be used, for instance. to alter the pan position on a
    /// surface with a latched panel however often it is activated.
    /// </summary>
    public class LatchToMomentarySwitch
    {
        #region Fields

        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("LatchToMomentarySwitch");
        static readonly string[] s_defaultLegends = { "----" };

        readonly LatchToMomentarySwitchControl m_switchControl;
        protected readonly LatchToMomentarySwitchFunction m_switchFunction;
        readonly bool m_pressLatchHoldMomentary;
        readonly bool m_passLegendsThrough;
        /// <summary>
        /// The threshold is in milliseconds and is compared against the Environment.TickCount
        /// difference: a hold of 300 ms or less counts as a latched tap, and anything longer counts
        /// as a momentary hold.
        /// </summary>
        internal const double LatchingPressDuration = 300;

        #endregion

        #region Properties
        #region Public properties

        /// <summary>
        /// Whether Legends are passed through to the function passed as an argument to the constructor.
        /// </summary>
        public bool PassLegendsThrough => m_passLegendsThrough;

        /// <summary>
        /// The AssignerFunction that is created internally and forwarded the non-state state values. This function is what
        /// should be used when binding routing, mapping and panel legend updates against.
        /// </summary>
        public AssignerFunction MomentaryAssignerFunction => m_switchFunction;

        #endregion
        #endregion
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="originalFunctionName">The name of the routing target to create the momentary switch for</param>
        /// <param name="originalFunctionRegularity">The regularity of the routing target</param>
        /// <param name="originalFunctionRegular">The regular of the routing target</param>
        /// <param name="originalFunctionIndex">The index of the routing target</param>
        /// <param name="momentarySwitchFunctionName">The name of the function to be created</param>
        /// <param name="originalFunctionLocation">The location of the routing target</param>
        /// <param name="pressLatchHoldMomentary">True to make the created function treat a press that takes longer than 0.3s
        /// as press and release rather than left latched in a down position via a holding timer</param>
        /// <param name="momentarySwitchFunctionLegends">The legends to pass to the created function. If left out defaults to <c>----</c></param>
        public LatchToMomentarySwitch(
            string originalFunctionName,
            AssignerRegularity originalFunctionRegularity, int originalFunctionRegular, int originalFunctionIndex,
            string momentarySwitchFunctionName,
            AssignerFunctionLocation originalFunctionLocation,
            bool pressLatchHoldMomentary = false,
            string[] momentarySwitchFunctionLegends = null
            ) : this(
                new NetworkFunctionId(originalFunctionName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex, originalFunctionLocation),
                momentarySwitchFunctionName,
                pressLatchHoldMomentary,
                momentarySwitchFunctionLegends
                )
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="originalFunctionName">The name of the routing target to create the momentary switch for</param>
        /// <param name="originalFunctionRegularity">The regularity of the routing target</param>
        /// <param name="originalFunctionRegular">The regular of the routing target</param>
        /// <param name="originalFunctionIndex">The index of the routing target</param>
        /// <param name="momentarySwitchFunctionName">The name of the function to be created</param>
        /// <param name="pressLatchHoldMomentary">True to make the created function treat a press that takes longer than 0.3s
        /// as press and release rather than left latched in a down position via a holding timer</param>
        /// <param name="momentarySwitchFunctionLegends">The legends to pass to the created function. If left out defaults to <c>----</c></param>
        public LatchToMomentarySwitch(
            string originalFunctionName,
            AssignerRegularity originalFunctionRegularity, int originalFunctionRegular, int originalFunctionIndex,
            string momentarySwitchFunctionName,
            bool pressLatchHoldMomentary = false,
            string[] momentarySwitchFunctionLegends = null
            ) : this(
                new FunctionId(originalFunctionName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex),
                momentarySwitchFunctionName,
                pressLatchHoldMomentary,
                momentarySwitchFunctionLegends
                )
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="originalFunctionId">The id of the existing function to create the momentary switch for</param>
        /// <param name="momentarySwitchFunctionName">The name of the function to be created</param>
        /// <param name="pressLatchHoldMomentary">True to make the created function treat a press that takes longer than 0.3s
        /// as press and release rather than left latched in a down position via a holding timer</param>
        /// <param name="momentarySwitchFunctionLegends">The legends to pass to the created function. If left out defaults to <c>----</c></param>
        public LatchToMomentarySwitch(
            FunctionId originalFunctionId,
            string momentarySwitchFunctionName,
            bool pressLatchHoldMomentary = false,
            string[] momentarySwitchFunctionLegends = null
            )
        {
            Assigner assigner = Assigner.TheAssigner;
            m_pressLatchHoldMomentary = pressLatchHoldMomentary;
            // A null legend array means the wrapped function's legends are passed through, and
            // "----" is used only as the initial legend.
            m_passLegendsThrough = momentarySwitchFunctionLegends == null;
            var legends = momentarySwitchFunctionLegends ?? s_defaultLegends;
            var momentarySwitchControlName = momentarySwitchFunctionName + "LatchToMomentarySwitchControl";
            m_switchControl = new LatchToMomentarySwitchControl(
                momentarySwitchControlName,
                originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index,
                this
                );
            m_switchFunction = new LatchToMomentarySwitchFunction(
                momentarySwitchFunctionName,
                originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index,
                this,
                legends
                );

            // The assignment is made last so that m_switchFunction exists before any Display or
            // Prepare is forwarded to it.
            assigner.AssignById(m_switchControl, originalFunctionId);
        }

        #endregion
        #region Event handlers
        /// <summary>
        /// Method to deal with a LED value change in response to a control event
        /// </summary>
        /// <param name="ledValueEventArgs"></param>
        protected void ControlDispayValueChanged(LedValueEventArgs ledValueEventArgs)
        {
            m_switchFunction.SendToDisplays(ledValueEventArgs);
        }
        #endregion
        #region Utility classes
        /// <summary>
        /// The latched-to-momentary switch control that connects to the underlying function. Simply pass event from the control
        /// to the latched-to-momentary switch function, as well as taking Display events and passing them on to the control
        /// </summary>
        protected class LatchToMomentarySwitchControl : AssignerControl
        {
            private readonly LatchToMomentarySwitch m_adaptor;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="name"></param>
            /// <param name="regularity"></param>
            /// <param name="regular"></param>
            /// <param name="index"></param>
            /// <param name="adaptor"></param>
            public LatchToMomentarySwitchControl(
                string name,
                AssignerRegularity regularity, int regular, int index,
                LatchToMomentarySwitch adaptor
                ) : base(name, regularity, regular, index)
            {
                m_adaptor = adaptor;
            }

            /// <summary>
            /// Method to pass display events through to the adaptor
            /// </summary>
            /// <param name="e"></param>
            public override void Display(ValueEventArgs e)
            {
                var ev = e as LedValueEventArgs;
                if (ev == null)
                {
                    // A null e would throw here at GetType().
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"LatchToMomentarySwitch.Control Display() called but ValueEventArgs ({e.GetType()}) isn't correct type ({typeof(LedValueEventArgs)})");
                    return;
                }
                m_adaptor.ControlDispayValueChanged(ev);
            }

            /// <summary>
            /// Method to pass prepare functions through to the momentary switch function
            /// </summary>
            /// <param name="e"></param>
            public override void Prepare(PrepareEventArgs e)
            {
                HelperFunctions.PassOnPrepareData(e, m_adaptor.m_switchFunction, m_adaptor.PassLegendsThrough, true, true, true);
            }
        }

        /// <summary>
        /// The latched-to-momentary switch function that is exposed to the rest of the system. Takes latch events from the
        /// control and pass them on to it as momentary press and release events
        /// </summary>
        protected class LatchToMomentarySwitchFunction : AssignerFunction, ICancelsPendingMomentary
        {
            public const int ShortLegendLength = 4;
            /// <summary>
            /// Null means there is no press in progress that could be treated as a latch; it is set
            /// on Down only in pressLatchHoldMomentary mode.
            /// </summary>
            private int? m_startTicks = null;
            private readonly LatchToMomentarySwitch m_adaptor;
            MomentaryIntercancelSet m_momentaryIntercancelSet = null;

            public LatchToMomentarySwitchFunction(
                string functionToCreateName,
                AssignerRegularity functionToCreateRegularity, int functionToCreateRegular, int functionToCreateIndex,
                LatchToMomentarySwitch adaptor,
                string[] legends
                )
                : base(
                    functionToCreateName,
                    functionToCreateRegularity, functionToCreateRegular, functionToCreateIndex,
                    DisplayAs.Legend,
                    null,
                    InputValidity.Valid,
                    OutputValidity.Valid,
                    DisplayUnits.Text,
                    LedColourType.SingleColour,
                    true
                    )
            {
                m_adaptor = adaptor;
                AddLegends(legends);
            }

            protected internal override void Input(ValueEventArgs e)
            {
                var switchValueEventArgs = e as SwitchValueEventArgs;
                if (switchValueEventArgs == null)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "LatchToMomentarySwitch.Function.Input() called, but value isn't SwitchValueEventArgs");
                    return;
                }
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "Adaptor function received input {0}", switchValueEventArgs.SwitchValue);
                switch (switchValueEventArgs.SwitchValue)
                {
                    case SwitchEventType.Down: // e.g. switch on a latching routing switch/panel
                        if (m_adaptor.m_pressLatchHoldMomentary)
                        {
                            // TickCount wraps around, but subtracting two int values still gives
                            // the right elapsed time across the wrap, as long as the press lasts
                            // under about 24.8 days.
                            m_startTicks = Environment.TickCount;
                        }
                        SendToControl(switchValueEventArgs);
                        break;
                    case SwitchEventType.Up: // e.g. switch off a latching routing switch/panel
                        // Up is always forwarded before deciding whether a trailing Off should
                        // follow.
                        SendToControl(switchValueEventArgs);
                        bool sendOff = true;
                        if (m_adaptor.m_pressLatchHoldMomentary)
                        {
                            if (m_startTicks != null)
                            {
                                //it seemed to be a latched switch, so cancel any other cancellable momentaries.
                                sendOff = ((double)(Environment.TickCount - m_startTicks) > LatchToMomentarySwitch.LatchingPressDuration);
                                if (!sendOff)
                                {
                                    m_momentaryIntercancelSet?.CancelPendingMomentaryReleases();
                                }
                            }
                            else
                            {
                                // With no recorded start, because it was cancelled by the set or
                                // never began, the Up sends no Off, so the wrapped function
                                // remains on.
                                sendOff = false;
                            }
                        }
                        // Without the hold mode, every Up is always followed by an Off, which
                        // makes each press momentary.
                        if (sendOff)
                        {
                            var switchReleaseArgs = new SwitchValueEventArgs(SwitchEventType.Off, switchValueEventArgs.SurfaceId);
                            SendToControl(switchReleaseArgs);
                        }
                        // Cleared so that a second Up without a new Down cannot reuse an old start
                        // time.
                        m_startTicks = null;
                        break;
                    default: // pass anything else through when it comes in
                        // Any other event ends the pending press, so a later Up does not send an
                        // Off.
                        m_startTicks = null;
                        SendToControl(switchValueEventArgs);
                        break;
                }
            }

            private void SendToControl(SwitchValueEventArgs switchValueEventArgs)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "Adaptor sending {0} to underlying function via control", switchValueEventArgs.SwitchValue);
                m_adaptor.m_switchControl.Send(switchValueEventArgs);
            }

            public void CancelPendingMomentaryAction()
            {
                // Clearing the start time makes this function's next Up send no Off, so the latch
                // it set is left in place.
                m_startTicks = null;
            }

            public void RegisterWithMomentaryIntercancelSet(MomentaryIntercancelSet momentaryIntercancelSet)
            {
                // A second call replaces the stored set, but the function stays registered in the
                // earlier set as well.
                m_momentaryIntercancelSet = momentaryIntercancelSet;
                m_momentaryIntercancelSet.RegisterFunction(this);
            }
        }

        /// <summary>
        /// A function whose pending momentary action can be cancelled by a MomentaryIntercancelSet
        /// </summary>
        public interface ICancelsPendingMomentary
        {
            /// <summary>
            /// Cancels any pending momentary action
            /// </summary>
            void CancelPendingMomentaryAction();
        }
        #endregion
    }
}
