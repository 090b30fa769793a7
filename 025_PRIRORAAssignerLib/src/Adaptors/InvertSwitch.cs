using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib.Adaptors
{
    /// <summary>
    /// An adaptor that takes an existing FunctionId, and creates a new function that forwards on everything except SwitchEventType.On/Off
    /// events, which it inverts. It also inverts LedStatus according to LedStatus.On -> LedStatus.Off, LedStatus.Off -> LedStatus.On,
    /// but only if the control-side display is valid; otherwise it just outputs the LedStatus.On equivalent event.
    /// </summary>
    public class InvertSwitch
    {
        #region Fields

        #region Static Fields

        /// <summary>
        /// Shared by every InvertSwitch instance, so traces from all adaptors appear under one
        /// source name.
        /// </summary>
        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("InvertSwitch");
        /// <summary>
        /// Used only when no legends are supplied; in that case PassLegendsThrough is also true, so
        /// legends from the wrapped function reach the created function instead.
        /// </summary>
        static readonly string[] s_defaultLegends = { "----" };

        #endregion

        readonly InvertSwitchControl m_switchControl;
        readonly InvertSwitchFunction m_switchFunction;
        readonly bool m_passLegendsThrough;
        readonly bool m_outputAlwaysValid;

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
        public AssignerFunction InvertedAssignerFunction => m_switchFunction;

        /// <summary>
        /// The FunctionId that should be used when referring to the created switch in bindings
        /// </summary>
        public FunctionId InvertedFunctionId => m_switchFunction.Id;

        #endregion
        #endregion
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="originalFunctionId">The id of the existing function to create the inverted switch for</param>
        /// <param name="invertSwitchFunctionName">The name of the function to be created</param>
        /// <param name="invertSwitchFunctionLegends">The legends to pass to the created function. If left out defaults to <c>----</c></param>
        /// <param name="outputAlwaysValid">True to make the invert switch always be displayed as valid (Active) on the control</param>
        public InvertSwitch(
            FunctionId originalFunctionId,
            string invertSwitchFunctionName,
            string[] invertSwitchFunctionLegends = null,
            bool outputAlwaysValid = false
            )
        {
            Assigner assigner = Assigner.TheAssigner;
            m_outputAlwaysValid = outputAlwaysValid;
            // A null legend array is the signal to pass legends through; an empty array counts as
            // supplied legends and turns pass-through off.
            m_passLegendsThrough = invertSwitchFunctionLegends == null;
            var legends = invertSwitchFunctionLegends ?? s_defaultLegends;
            // The control name is derived from the function name, so two adaptors built with the
            // same function name produce controls with the same name.
            var invertSwitchControlName = invertSwitchFunctionName + "InvertSwitchControl";
            // The control must exist before the function, and both before AssignById, because the
            // function's Input sends through m_switchControl and the assignment can start
            // delivering Display and Prepare calls straight away.
            m_switchControl = new InvertSwitchControl(
                invertSwitchControlName,
                originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index,
                this
                );
            m_switchFunction = new InvertSwitchFunction(
                invertSwitchFunctionName,
                originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index,
                this,
                legends
                );

            // Assigning last means the created function is already in place when the first Prepare
            // or Display arrives from the wrapped function.
            assigner.AssignById(m_switchControl, originalFunctionId);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="originalFunctionName">The name of the routing target to create the inverted switch for</param>
        /// <param name="originalFunctionRegularity">The regularity of the routing target</param>
        /// <param name="originalFunctionRegular">The regular of the routing target</param>
        /// <param name="originalFunctionIndex">The index of the routing target</param>
        /// <param name="invertSwitchFunctionName">The name of the function to be created</param>
        /// <param name="invertSwitchFunctionLegends">The legends to pass to the created function. If left out defaults to <c>----</c></param>
        /// <param name="outputAlwaysValid">True to make the invert switch always be displayed as valid (Active) on the control</param>
        public InvertSwitch(
            string originalFunctionName,
            AssignerRegularity originalFunctionRegularity, int originalFunctionRegular, int originalFunctionIndex,
            string invertSwitchFunctionName,
            string[] invertSwitchFunctionLegends = null,
            bool outputAlwaysValid = true
            ) : this(new FunctionId(originalFunctionName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex),
                invertSwitchFunctionName, invertSwitchFunctionLegends, outputAlwaysValid)
        {
            // This repeats the value the chained constructor already stored. Note this overload
            // defaults outputAlwaysValid to true, unlike the FunctionId overload, which defaults
            // it to false.
            m_outputAlwaysValid = outputAlwaysValid;
        }

        #endregion
        #region Event handlers
        /// <summary>
        /// Method to deal with a LED value change in response to a control event
        /// </summary>
        /// <param name="ledValueEventArgs"></param>
        protected void ControlDisplayValueChanged(LedValueEventArgs ledValueEventArgs)
        {
            LedValueEventArgs displayArgs;
            // Inversion only happens when the last Prepare reported valid output; otherwise,
            // including before any Prepare has arrived, the lamp is forced to plain On and the
            // incoming status and colours are ignored.
            if (m_switchControl.DisplayDataValid)
            {
                // Only On and Off have an opposite here; every other LedStatus is left null and
                // forwarded unchanged below.
                LedStatus? invertedLedStatus = default(LedStatus?);
                switch (ledValueEventArgs.LedStatus)
                {
                    case LedStatus.Off:
                        invertedLedStatus = LedStatus.On;
                        break;
                    case LedStatus.On:
                        invertedLedStatus = LedStatus.Off;
                        break;
                }
                if (invertedLedStatus.HasValue)
                {
                    // The custom-string subtype is rebuilt as the same subtype so its
                    // DisplayString survives the inversion; a plain Create would lose it.
                    var customStringLedValueEventArgs = ledValueEventArgs as CustomStringLedValueEventArgs;
                    if (customStringLedValueEventArgs != null)
                    {
                        displayArgs = new CustomStringLedValueEventArgs(invertedLedStatus.Value, customStringLedValueEventArgs.DisplayString, ledValueEventArgs.MainColour, ledValueEventArgs.AltColour);
                    }
                    else
                    {
                        displayArgs = LedValueEventArgs.Create(invertedLedStatus.Value, ledValueEventArgs.MainColour, ledValueEventArgs.AltColour);
                    }
                }
                else
                {
                    displayArgs = ledValueEventArgs;
                }
            }
            else
            {
                // This branch is also taken when Prepare calls this method with a null argument,
                // so a null never reaches the switch statement above.
                displayArgs = LedValueEventArgs.On;
            }
            m_switchFunction.SendToDisplays(displayArgs);
        }
        #endregion
        #region Utility classes
        /// <summary>
        /// The inverted switch control that connects to the underlying function. Takes event from the control and passes them
        /// on to the inverted switch function, as well as taking Display events and passing them on to the control
        /// </summary>
        protected class InvertSwitchControl : AssignerControl
        {
            protected InvertSwitch m_adaptor;
            /// <summary>
            /// Stays null until the first Prepare, which makes DisplayDataValid false until then.
            /// </summary>
            PrepareEventArgs m_lastPrepareData;

            /// <summary>
            /// Function used to determine whether the display data provided on the control's most recent Prepare() call should
            /// be considered valid.
            /// </summary>
            public bool DisplayDataValid => m_lastPrepareData?.OutputValid == OutputValidity.Valid;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="name">The name of the control</param>
            /// <param name="regularity">The regularity of the control</param>
            /// <param name="regular">The regular of the control</param>
            /// <param name="index">The index of the control</param>
            /// <param name="adaptor">The adaptor to whose function to send Display() events to</param>
            public InvertSwitchControl(
                string name,
                AssignerRegularity regularity, int regular, int index,
                InvertSwitch adaptor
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
                    // A null e would throw here at GetType(), so this path assumes the caller
                    // never sends null.
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"InvertSwitch.Control Display() called but ValueEventArgs ({e.GetType()}) isn't correct type ({typeof(LedValueEventArgs)})");
                    return;
                }
                m_adaptor.ControlDisplayValueChanged(ev);
            }

            /// <summary>
            /// Method to pass prepare functions through to the invert switch function
            /// </summary>
            /// <param name="e"></param>
            public override void Prepare(PrepareEventArgs e)
            {
                // This has to be stored before anything else, because ControlDisplayValueChanged
                // below reads DisplayDataValid from it.
                m_lastPrepareData = e;
                // The fifth argument is the opposite of m_outputAlwaysValid, so in always-valid
                // mode the wrapped function's output validity is not copied onto the created
                // function.
                HelperFunctions.PassOnPrepareData(e, this.m_adaptor.m_switchFunction, this.m_adaptor.PassLegendsThrough, true, !m_adaptor.m_outputAlwaysValid, true);
                // In always-valid mode an invalid Prepare pushes the forced On state straight
                // away; DisplayDataValid is now false, so the null argument is never dereferenced.
                if (m_adaptor.m_outputAlwaysValid && e.OutputValid != OutputValidity.Valid)
                {
                    m_adaptor.ControlDisplayValueChanged(null);
                }
            }
        }
        /// <summary>
        /// The inverted switch function that is exposed to the rest of the system. Takes events that aren't for
        /// SwitchEventType.On and passed them on to the inverted switch control. Switch Down and Up events are always forwarded
        /// as is. SwitchEventType.Off are forwarded as SwitchEventType.On events, and SwitchEventType.On as SwitchEventType.Off.
        /// </summary>
        protected class InvertSwitchFunction : AssignerFunction
        {
            /// <summary>
            /// This constant is not used in the code shown here.
            /// </summary>
            public const int ShortLegendLength = 4;
            protected InvertSwitch m_adaptor;
            public InvertSwitchFunction(
                string functionToCreateName,
                AssignerRegularity functionToCreateRegularity, int functionToCreateRegular, int functionToCreateIndex,
                InvertSwitch adaptor,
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
                // Anything that is not a switch event, and switch values other than On and Off,
                // such as Down and Up, is forwarded unchanged.
                ValueEventArgs eventArgsToSend = e;
                var switchValueEventArgs = e as SwitchValueEventArgs;
                if (switchValueEventArgs != null)
                {
                    switch (switchValueEventArgs.SwitchValue)
                    {
                        case SwitchEventType.On:
                            // A new event is built, not a modified one, so the caller's instance
                            // is left untouched and only SurfaceId is carried over.
                            eventArgsToSend = new SwitchValueEventArgs(SwitchEventType.Off, switchValueEventArgs.SurfaceId);
                            break;
                        case SwitchEventType.Off:
                            eventArgsToSend = new SwitchValueEventArgs(SwitchEventType.On, switchValueEventArgs.SurfaceId);
                            break;
                    }
                }
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "Adaptor sending {0} to underlying function via control", eventArgsToSend);
                m_adaptor.m_switchControl.Send(eventArgsToSend);
            }
        }
        #endregion
    }
}
