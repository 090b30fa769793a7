/*
 * Makes a switch reset another function: a control connected to the target sends a
 * ResetValueEventArgs when the switch is pressed or stepped on, while the generated switch
 * function shows the press on its LED. Prepare data from the target flows through the control into
 * the switch function, which counts as valid only while the target's input is valid and can derive
 * "Rst" and "Reset ..." legends from the target's. The FunctionId constructors assign the control
 * to the target; the ControlId constructor does not.
 */
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
    public class FuncToResetSwitch
    {
        /// <summary>
        /// The switch id shares the target's regularity, regular and index.
        /// </summary>
        public FuncToResetSwitch(FunctionId resettableFunctionId, string switchFunctionName, string[] switchFunctionLegends = null, LedValueEventArgs pressedLedValue = null)
            : this(resettableFunctionId, new FunctionId(switchFunctionName, resettableFunctionId.Regularity, resettableFunctionId.Regular, resettableFunctionId.Index), switchFunctionLegends, pressedLedValue)
        {
        }

        public FuncToResetSwitch(FunctionId resettableFunctionId, FunctionId switchFunctionId, string[] switchFunctionLegends = null, LedValueEventArgs pressedLedValue = null)
            : this(new ControlId(switchFunctionId.Name+".FuncToResetSwitchCon", switchFunctionId.Regularity, switchFunctionId.Regular, switchFunctionId.Index), switchFunctionId, switchFunctionLegends, pressedLedValue)
        {
            // Runs after the chained constructor has created the control, named after the switch
            // plus ".FuncToResetSwitchCon".
            Assigner.TheAssigner.AssignById(m_resettableFuncControl, resettableFunctionId);
        }

        public FuncToResetSwitch(ControlId resettableFuncControlId, FunctionId switchFunctionId, string[] switchFunctionLegends = null, LedValueEventArgs pressedLedValue = null)
        {
            // Without a value, the LED flashes while pressed.
            m_pressedLedValue = pressedLedValue ?? LedValueEventArgs.Flash;
            // Only when no legends are given does prepare data rebuild them from the target; given
            // legends stay fixed.
            UseAdaptedFunctionLegends = switchFunctionLegends == null;
            m_resettableFuncControl = new ResettableFuncControl(resettableFuncControlId, this);
            m_switchFunction = new ResetSwitchFunction(switchFunctionId, switchFunctionLegends ?? s_defaultLegends, this);
        }

        internal bool UseAdaptedFunctionLegends { get; }

        public AssignerFunction SwitchFunction => m_switchFunction;

        private readonly ResettableFuncControl m_resettableFuncControl;
        private readonly ResetSwitchFunction m_switchFunction;
        private readonly LedValueEventArgs m_pressedLedValue;

        private void InjectResetValue(short originatingSurfaceId)
        {
            var resetEvent = new ResetValueEventArgs(originatingSurfaceId);
            m_resettableFuncControl.Send(resetEvent);
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("FuncToResetSwitch");

        private static readonly string[] s_defaultLegends = {"RTRS"};


        protected class ResettableFuncControl : AssignerControl
        {
            public ResettableFuncControl(ControlId controlId, FuncToResetSwitch adaptor)
                : base(controlId)
            {
                m_adaptor = adaptor;
            }
            private readonly FuncToResetSwitch m_adaptor;

            /// <summary>
            /// Values from the target are not shown; only its prepare data is used.
            /// </summary>
            public override void Display(ValueEventArgs e)
            {
                //nop
            }

            public override void Prepare(PrepareEventArgs e)
            {
                m_adaptor.m_switchFunction.PassOnPrepareData(e);
            }
        }

        protected class ResetSwitchFunction : AssignerFunction
        {
            /// <summary>
            /// Starts with no LED value, base colour None and both validities Invalid until the
            /// target's prepare data arrives.
            /// </summary>
            public ResetSwitchFunction(FunctionId functionToCreateId, string[] legends, FuncToResetSwitch adaptor)
                : base(functionToCreateId, DisplayAs.Local, null, InputValidity.Invalid, OutputValidity.Invalid, DisplayUnits.None, LedColourType.None, true)
            {
                m_adaptor = adaptor;
                AddLegends(legends);
            }
            private readonly FuncToResetSwitch m_adaptor;       
 
            protected internal override void Input(ValueEventArgs e)
            {
                if (!(e is SwitchValueEventArgs switchEventArgs))
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "FuncToResetSwitch received invalid input {0}", e);
                    return;
                }
                // Pressed shows the pressed LED, then sends the reset; Released turns the LED Off;
                // each SwitchOn step sends another reset.
                switch (switchEventArgs.SwitchValue)
                {
                    case SwitchEventType.Off:
                        //ignore - shouldn't actually get used
                        break;
                    case SwitchEventType.Pressed:
                        SendToDisplays(m_adaptor.m_pressedLedValue);
                        m_adaptor.InjectResetValue(e.SurfaceId);
                        break;
                    case SwitchEventType.Released:
                        SendToDisplays(LedValueEventArgs.Off);
                        break;
                    case SwitchEventType.SwitchOn:
                        //allow incremental jumping to rest
                        m_adaptor.InjectResetValue(e.SurfaceId);
                        break;
                    case SwitchEventType.SwitchOff:
                        //work ignored - no way to go backwards!
                        break;
                }
            }

            internal void PassOnPrepareData(PrepareEventArgs resettableFunctionPrepareArgs)
            {
                // The switch counts as valid, and green, only when the target's input is valid.
                SetOutputValidity(resettableFunctionPrepareArgs.InputValid != InputValidity.Invalid ? OutputValidity.ValidGreen : OutputValidity.Invalid);
                if (m_adaptor.UseAdaptedFunctionLegends)
                {
                    // Target legends ["Gain", "G"] become ["Rst", "Reset Gain", "Reset G"]; null
                    // target legends give just ["Rst"].
                    int numOldLegends = resettableFunctionPrepareArgs.Legends?.Length ?? 0;
                    string[] newLegends = new string[numOldLegends + 1];
                    newLegends[0] = "Rst";
                    if (resettableFunctionPrepareArgs.Legends != null)
                    {
                        for (int i = 0; i < numOldLegends; i++)
                        {
                            newLegends[i + 1] = "Reset " + resettableFunctionPrepareArgs.Legends[i];
                        }
                    }
                    ReplaceLegends(newLegends);
                }
                // Legends and output validity are skipped because both were just set; input
                // validity, base colour and display units come from the target.
                HelperFunctions.PassOnPrepareData(resettableFunctionPrepareArgs, this, false, true, false);
            }
        }

    }
}
