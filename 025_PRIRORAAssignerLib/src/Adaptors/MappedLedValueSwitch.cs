using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib.Adaptors
{
    /// <summary>
    /// An adaptor that takes an existing FunctionId, and creates a new function that forwards on all events
    /// unadulterated, but which remaps the LedStatus events, most commonly to make LedStatus.Off become LedStatus.AlternateUsable.
    /// </summary>
    public class MappedLedValueSwitch
    {
        #region Fields

        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MappedLedValueSwitch");
        static readonly string[] s_defaultLegends = { "----" };

        readonly MappedLedValueSwitchControl m_switchControl;
        readonly MappedLedValueSwitchFunction m_switchFunction;
        readonly bool m_passLegendsThrough;
        /// <summary>
        /// The dictionary is stored by reference, so later changes made by the caller affect the
        /// mapping.
        /// </summary>
        readonly Dictionary<LedStatus, LedValueEventArgs> m_mappingDictionary;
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
        public AssignerFunction MappedLedAssignerFunction => m_switchFunction;

        #endregion
        #endregion
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="originalFunctionName">The name of the routing target to create the mapped switch for</param>
        /// <param name="originalFunctionRegularity">The regularity of the routing target</param>
        /// <param name="originalFunctionRegular">The regular of the routing target</param>
        /// <param name="originalFunctionIndex">The index of the routing target</param>
        /// <param name="mappedLedSwitchFunctionName">The name of the function to be created</param>
        /// <param name="mappingDictionary">A dictionary to convert from original LedStatus to forwarded LedStatus</param>
        /// <param name="mappedLedSwitchFunctionLegends">The legends to pass to the created function. If left out defaults to <c>----</c></param>
        public MappedLedValueSwitch(
            string originalFunctionName,
            AssignerRegularity originalFunctionRegularity, int originalFunctionRegular, int originalFunctionIndex,
            string mappedLedSwitchFunctionName,
            Dictionary<LedStatus, LedValueEventArgs> mappingDictionary,
            string[] mappedLedSwitchFunctionLegends = null
            ) : this(
                new FunctionId(originalFunctionName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex),
                mappedLedSwitchFunctionName, mappingDictionary, mappedLedSwitchFunctionLegends)
        {}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="originalFunctionId">The function id of the function to create the mapped switch on</param>
        /// <param name="mappedLedSwitchFunctionName">The name of the function to be created</param>
        /// <param name="mappingDictionary">A dictionary to convert from original LedStatus to forwarded LedStatus</param>
        /// <param name="mappedLedSwitchFunctionLegends">The legends to pass to the created function. If left out defaults to <c>----</c></param>
        public MappedLedValueSwitch(
            FunctionId originalFunctionId,
            string mappedLedSwitchFunctionName,
            Dictionary<LedStatus, LedValueEventArgs> mappingDictionary,
            string[] mappedLedSwitchFunctionLegends = null
            )
        {
            Assigner assigner = Assigner.TheAssigner;
            // A null dictionary is not checked here; the first Display would then throw in
            // ControlDisplayValueChanged.
            m_mappingDictionary = mappingDictionary;
            m_passLegendsThrough = mappedLedSwitchFunctionLegends == null;
            var legends = mappedLedSwitchFunctionLegends ?? s_defaultLegends;
            var mappedLedSwitchControlName = mappedLedSwitchFunctionName + "MappedLedValueSwitchControl";
            m_switchControl = new MappedLedValueSwitchControl(
                mappedLedSwitchControlName,
                originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index,
                this
                );
            m_switchFunction = new MappedLedValueSwitchFunction(
                mappedLedSwitchFunctionName,
                originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index,
                this,
                legends
                );

            assigner.AssignById(m_switchControl, originalFunctionId);
        }
        #endregion
        #region Event handlers
        /// <summary>
        /// Method to deal with a LED value change in response to a control event
        /// </summary>
        /// <param name="ledValueEventArgs"></param>
        protected void ControlDisplayValueChanged(LedValueEventArgs ledValueEventArgs)
        {
            // The mapped value is a whole event args object, so it replaces the incoming colours
            // and any custom string; statuses with no entry pass through unchanged.
            if (m_mappingDictionary.TryGetValue(ledValueEventArgs.LedStatus, out LedValueEventArgs displayArgs))
            {
                m_switchFunction.SendToDisplays(displayArgs);
            }
            else
            {
                m_switchFunction.SendToDisplays(ledValueEventArgs);
            }
        }
        #endregion
        #region Utility classes
        /// <summary>
        /// The mapped LED switch control that connects to the underlying function. Takes event from the control and passes them
        /// on to the mapped LED switch function, as well as taking Display events and passing them on to the control
        /// </summary>
        protected class MappedLedValueSwitchControl : AssignerControl
        {
            private readonly MappedLedValueSwitch m_adaptor;

            public MappedLedValueSwitchControl(
                string name, 
                AssignerRegularity regularity, int regular, int index, 
                MappedLedValueSwitch adaptor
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
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"MappedLedValueSwitch.Control Display() called but ValueEventArgs ({e.GetType()}) isn't correct type ({typeof(LedValueEventArgs)})");
                    return;
                }
                m_adaptor.ControlDisplayValueChanged(ev);
            }

            /// <summary>
            /// Method to pass prepare functions through to the mapped LED switch function
            /// </summary>
            /// <param name="e"></param>
            public override void Prepare(PrepareEventArgs e)
            {
                // All three flags are true, so validity and the other prepare data are mirrored
                // from the wrapped function.
                HelperFunctions.PassOnPrepareData(e, this.m_adaptor.m_switchFunction, this.m_adaptor.PassLegendsThrough, true, true, true);
            }
        }
        /// <summary>
        /// The mapped LED switch function that is exposed to the rest of the system. Takes events and passes
        /// them on straight to the control. Used to create an alternate way to control a function
        /// where the indication lights up differently from the normal indication state.
        /// </summary>
        protected class MappedLedValueSwitchFunction : AssignerFunction
        {
            public const int ShortLegendLength = 4;
            private readonly MappedLedValueSwitch m_adaptor;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="functionToCreateName">The name of the function to create as a wrapping function</param>
            /// <param name="functionToCreateRegularity"></param>
            /// <param name="functionToCreateRegular"></param>
            /// <param name="functionToCreateIndex"></param>
            /// <param name="adaptor"></param>
            /// <param name="legends"></param>
            public MappedLedValueSwitchFunction(
                string functionToCreateName,
                AssignerRegularity functionToCreateRegularity, int functionToCreateRegular, int functionToCreateIndex,
                MappedLedValueSwitch adaptor,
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
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "Adaptor sending {0} to underlying function via control", e);
                // Every input, switch or not, is forwarded unchanged, so only the lamp display
                // differs from the wrapped function.
                m_adaptor.m_switchControl.Send(e);
            }
        }
        #endregion
    }
}
