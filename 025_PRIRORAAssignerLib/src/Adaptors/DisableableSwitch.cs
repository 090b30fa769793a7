/*
 * Wraps an existing assigner function in a new function that can be disabled, while the new
 * function keeps showing the original's state. The constructor builds a private control and a
 * wrapper function that share the original's regularity, regular and index, then assigns the
 * control to the original function id. Values the original displays reach the control and are
 * re-sent to the wrapper's displays, and its prepare data is passed on to the wrapper. Input given
 * to the wrapper goes back out through the control to the original. SetAdaptorFunctionDisable
 * changes only the wrapper's enable state and never touches the control's assignment.
 */
using System;
using System.Diagnostics;

using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib.Adaptors
{
    /// <summary>
    /// Have a switch function that can sended locked/unlocked by another switch function (corresponding control).
    /// Normally a customer would want to use the disable switch, and render the origioal function useless (by removing it from the router).
    /// However there are cases each the customer still wants to view the lock state of the disabled switch (eg if disabled removes master off switch)
    /// Because of the potential need to still see the original state, the DisableableSwitchControl allows the original control to still be viewed
    /// </summary>
    public class DisableableSwitch
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(DisableableSwitch));
        /// <summary>
        /// Single placeholder legend; every wrapper built here starts with it, since the
        /// constructor takes no legends of its own.
        /// </summary>
        private static readonly string[] s_defaultLegends = { "----" };

        /// <summary>
        /// Assigned to the original function; it both receives the original's displays and sends
        /// the wrapper's input on to it.
        /// </summary>
        private readonly DisableableSwitchControl m_switchControl;
        /// <summary>
        /// The function users see; it takes the original's regularity, regular and index but has
        /// its own name.
        /// </summary>
        private readonly DisableableSwitchFunction m_switchFunction;

        public AssignerFunction DisableableAssignerFunction { get { return m_switchFunction; } }
        public FunctionId DisableableFunctionId { get { return m_switchFunction.Id; } }

        public DisableableSwitch(FunctionId originalFunctionId, string disableableSwitchFunctionName) 
        {
            var assigner = Assigner.TheAssigner;

            var legends = s_defaultLegends;

            // The control name is built from the wrapper name, e.g. "Mute.Disableable" gives
            // "Mute.DisableableDisableableSwitchControl".
            var disableableSwitchControlName = disableableSwitchFunctionName + "DisableableSwitchControl";
            m_switchControl = new DisableableSwitchControl(disableableSwitchControlName, 
                                                           originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index, this);
            m_switchFunction = new DisableableSwitchFunction(disableableSwitchFunctionName, 
                                                             originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index, this, legends);

            // Assigned only after both fields are set, because the control's Display and Prepare
            // reach m_switchFunction through the adaptor; a callback during assignment therefore
            // finds it in place.
            assigner.AssignById(m_switchControl, originalFunctionId);
        }

        public DisableableSwitch(string originalFunctionName, AssignerRegularity originalFunctionRegularity, int originalFunctionRegular, int originalFunctionIndex, string disableableSwitchFunctionName)
            : this(new FunctionId(originalFunctionName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex), disableableSwitchFunctionName)
        { } 

        /// <summary>
        /// true disables the wrapper function and false re-enables it; the original function and
        /// the control stay assigned either way.
        /// </summary>
        public void SetAdaptorFunctionDisable(bool disabled)
        {
            m_switchFunction.SetEnable(disabled ? FunctionEnableState.Disable : FunctionEnableState.Enable);
        }

        /// <summary>
        /// Called by the control for each value the original shows, so the wrapper's displays keep
        /// mirroring the original's state.
        /// </summary>
        protected void ControlDisplayValueChanged(ValueEventArgs valueEventArgs)
        {
            m_switchFunction.SendToDisplays(valueEventArgs);
        }

        protected class DisableableSwitchControl : AssignerControl
        {
            protected readonly DisableableSwitch m_adaptor;

            public DisableableSwitchControl(string name, AssignerRegularity regularity, int regular, int index, DisableableSwitch adaptor) :
                base(name, regularity, regular, index)
            {
                m_adaptor = adaptor;
            }

            public override void Display(ValueEventArgs e)
            {
                m_adaptor.ControlDisplayValueChanged(e);
            }

            public override void Prepare(PrepareEventArgs e)
            {
                // Passes the original's prepare data on to the wrapper with all four options
                // switched on.
                HelperFunctions.PassOnPrepareData(e, m_adaptor.m_switchFunction, true, true, true, true);
            }
        }

        protected class DisableableSwitchFunction : DisableableAssignerFunction
        {
            private readonly DisableableSwitch m_adaptor;

            /// <summary>
            /// Starts as input-only and output-only with a red LED, until prepare data from the
            /// original reaches it.
            /// </summary>
            public DisableableSwitchFunction(string functionToCreateName, AssignerRegularity functionToCreateRegularity, int functionToCreateRegular, int functionToCreateIndex, DisableableSwitch adaptor, string[] initialLegends) :
                base(functionToCreateName, functionToCreateRegularity, functionToCreateRegular, functionToCreateIndex, DisplayAs.ValueEventArgs, null, InputValidity.InputOnly, OutputValidity.OutputOnly, DisplayUnits.Labels, LedColourType.Red)
            {
                m_adaptor = adaptor;
                AddLegends(initialLegends);
            }

            protected internal override void Input(ValueEventArgs e)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "Adaptor sending {0} to underlying function via control", e);

                // Wrapper input leaves through the control, so the original function receives it
                // just as it would from any assigned control.
                m_adaptor.m_switchControl.Send(e);
            }
        }
    }
}
