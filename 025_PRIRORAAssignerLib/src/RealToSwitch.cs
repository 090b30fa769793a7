/*
 * Exposes a switch function whose LED shows whether a real function currently sits at a chosen
 * target value. Presses on the switch send that target, or an optional off value, back to the real
 * function. A private RealControl is assigned to the real function, and each displayed value is
 * compared with the target within a tolerance to drive the LED. Prepare data is forwarded to the
 * switch function, and switch input is turned into a real value sent out through the same control.
 * The first three constructors only build FunctionIds and delegate to the last, which does all the
 * set-up.
 */
using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib
{
    public class RealToSwitch
    {
        public AssignerFunction SwitchFunction
        {
            get
            {
                return m_switchFunction;
            }
        }

        /// <summary>
        /// True when the constructor received no base colour; the control passes it to
        /// HelperFunctions.PassOnPrepareData with each prepare.
        /// </summary>
        private bool PassBaseColourThrough
        {
            get;
        }
        /// <summary>
        /// Its inverse is passed to PassOnPrepareData on each prepare; switch input is still
        /// handled in Input either way.
        /// </summary>
        private bool DisplayOnly
        {
            get;
        }

        /// <summary>
        /// The switch function takes its name from switchFunctionName but shares the real
        /// function's regularity, regular and index.
        /// </summary>
        public RealToSwitch(
            string realFunctionName,
            AssignerRegularity realFunctionRegularity,
            int realFunctionRegular,
            int realFunctionIndex,
            string switchFunctionName,
            string[] switchFunctionLegends,
            double realValue,
            LedValueEventArgs onLedValue = null,
            LedValueEventArgs offLedValue = null,
            double ledTolerance = DefaultLedTolerance,
            LedColourType? switchFunctionBaseColour = null,
            double? switchOffValue = null,
            bool displayOnly = false)
            : this(
                new FunctionId(realFunctionName, realFunctionRegularity, realFunctionRegular, realFunctionIndex),
                new FunctionId(switchFunctionName, realFunctionRegularity, realFunctionRegular, realFunctionIndex),
                switchFunctionLegends,
                realValue,
                onLedValue,
                offLedValue,
                ledTolerance,
                switchFunctionBaseColour,
                switchOffValue,
                displayOnly)
        { }

        /// <summary>
        /// Only the real function is given by parts here; the switch id is used as given.
        /// </summary>
        public RealToSwitch(
            string realFunctionName,
            AssignerRegularity realFunctionRegularity,
            int realFunctionRegular,
            int realFunctionIndex,
            FunctionId switchFunctionId,
            string[] switchFunctionLegends,
            double realValue,
            LedValueEventArgs onLedValue = null,
            LedValueEventArgs offLedValue = null,
            double ledTolerance = DefaultLedTolerance,
            LedColourType? switchFunctionBaseColour = null,
            double? switchOffValue = null,
            bool displayOnly = false)
            : this(
                  new FunctionId(realFunctionName, realFunctionRegularity, realFunctionRegular, realFunctionIndex),
                  switchFunctionId,
                  switchFunctionLegends,
                  realValue,
                  onLedValue,
                  offLedValue,
                  ledTolerance,
                  switchFunctionBaseColour,
                  switchOffValue,
                  displayOnly)
        { }

        /// <summary>
        /// Here too the switch FunctionId reuses the real function's regularity, regular and index.
        /// </summary>
        public RealToSwitch(
            FunctionId realFunctionId,
            string switchFunctionName,
            string[] switchFunctionLegends,
            double realValue,
            LedValueEventArgs onLedValue = null,
            LedValueEventArgs offLedValue = null,
            double ledTolerance = DefaultLedTolerance,
            LedColourType? switchFunctionBaseColour = null,
            double? switchOffValue = null,
            bool displayOnly = false)
            : this(
                realFunctionId,
                new FunctionId(switchFunctionName, realFunctionId.Regularity, realFunctionId.Regular, realFunctionId.Index),
                switchFunctionLegends,
                realValue,
                onLedValue,
                offLedValue,
                ledTolerance,
                switchFunctionBaseColour,
                switchOffValue,
                displayOnly)
        { }

        public RealToSwitch(
            FunctionId realFunctionId,
            FunctionId switchFunctionId,
            string[] switchFunctionLegends,
            double realValue,
            LedValueEventArgs onLedValue = null,
            LedValueEventArgs offLedValue = null,
            double ledTolerance = DefaultLedTolerance,
            LedColourType? switchFunctionBaseColour = null,
            double? switchOffValue = null,
            bool displayOnly = false)
        {
            // Missing LED values fall back to the plain On and Off states.
            m_onLedValue = onLedValue ?? LedValueEventArgs.On;
            m_offLedValue = offLedValue ?? LedValueEventArgs.Off;
            m_realValue = realValue;
            m_switchOffValue = switchOffValue;
            m_ledTolerance = ledTolerance;
            // When no base colour is given, the switch function is built with LedColourType's
            // default value.
            PassBaseColourThrough = !switchFunctionBaseColour.HasValue;
            DisplayOnly = displayOnly;

            string realControlName = switchFunctionId.Name + "RealToSwitchControl";
            // The control is named and numbered after the switch function, not the real one, yet
            // it is assigned to the real function below.
            m_realControl = new RealControl(realControlName, switchFunctionId.Regularity, switchFunctionId.Regular, switchFunctionId.Index, this);

            m_switchFunction = new RealSwitchFunction(switchFunctionId, switchFunctionLegends, this, switchFunctionBaseColour.GetValueOrDefault());

            // Assignment is the last step, since the control's Display and Prepare reach
            // m_switchFunction, which must already exist.
            Assigner.TheAssigner.AssignById(m_realControl, realFunctionId);
        }

        private void RealValueChanged(double newValue)
        {
            // The comparison is strict. With target 0.5 and the default tolerance of 1e-7, a value
            // of 0.50000005 lights the LED, while a difference of exactly the tolerance or more
            // leaves it off. A tolerance of zero or less never lights it.
            bool ledState = Math.Abs(newValue - m_realValue) < m_ledTolerance;
            m_switchFunction.SetLedState(ledState);
        }

        private void InjectRealValue(double realValue, short originatingSurfaceId)
        {
            // The new value carries the id of the surface that pressed the switch.
            RealValueEventArgs responseEventArgs = new RealValueEventArgs(realValue, originatingSurfaceId);
            m_realControl.Send(responseEventArgs);
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("RealToSwitch");

        // Internal AssignerControl that sends real values
        protected class RealControl : AssignerControl
        {
            public RealControl(string controlName, AssignerRegularity controlRegularity, int controlRegular, int controlIndex, RealToSwitch adaptor)
                : base(controlName, controlRegularity, controlRegular, controlIndex)
            {
                m_adaptor = adaptor;
            }

            public override void Display(ValueEventArgs e)
            {
                RealValueEventArgs realValueEventArgs = e as RealValueEventArgs;
                // Values that are not real values are logged and ignored, leaving the LED state
                // unchanged.
                if (realValueEventArgs == null)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "RealToSwitch.Control Display() called but ValueEventArgs ({0}) isn't RealValueEventArgs", e.GetType());
                    return;
                }

                m_adaptor.RealValueChanged(realValueEventArgs.RealValue);
            }

            public override void Prepare(PrepareEventArgs e)
            {
                // Prepare data is forwarded to the switch function together with the base-colour
                // and display-only settings; nothing is cached.
                HelperFunctions.PassOnPrepareData(e, m_adaptor.m_switchFunction, false, m_adaptor.PassBaseColourThrough, true, !m_adaptor.DisplayOnly);
            }

            private readonly RealToSwitch m_adaptor;
        }

        // Internal AssignerFunction that behaves as a switch
        protected class RealSwitchFunction : AssignerFunction
        {
            public const int ShortLegendLength = 4;

            public RealSwitchFunction(FunctionId functionToCreateId, string[] legends, RealToSwitch adaptor, LedColourType baseColour)
                : base(functionToCreateId, DisplayAs.Switch, null, InputValidity.Invalid, OutputValidity.Valid, DisplayUnits.Relative, baseColour)
            {
                m_adaptor = adaptor;
                AddLegends(legends);
            }

            protected internal override void Input(ValueEventArgs e)
            {
                SwitchValueEventArgs switchValueEventArgs = e as SwitchValueEventArgs;

                if (switchValueEventArgs == null)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "RealToSwitch.Function received invalid input {0}", e);
                    return;
                }

                // Null means nothing is sent. This covers Released, any other switch event, and a
                // HardnessReleased when there is no off value.
                double? realValueToSend = null;

                switch (switchValueEventArgs.SwitchValue)
                {
                    case SwitchEventType.HardnessPressed:
                        // regardless of whether switch is on or off, send the original value
                        realValueToSend = m_adaptor.m_realValue;
                        break;
                    case SwitchEventType.HardnessReleased:
                        // Without an off value this stays null, so the hardness release sends
                        // nothing.
                        realValueToSend = m_adaptor.m_switchOffValue;
                        break;
                    case SwitchEventType.Pressed:
                        // if there's no designated switch-off-value, send the original value; 
                        // otherwise send the original value or the off value, depending on whether the switch is currently on or off
                        if (!m_adaptor.m_switchOffValue.HasValue)
                        {
                            realValueToSend = m_adaptor.m_realValue;
                        }
                        else
                        {
                            // The choice follows the LED as last set from the real value, so each
                            // press toggles. With target 1 and off value 0, a press while the LED
                            // is on sends 0, and a press while it is off sends 1.
                            realValueToSend = m_functionLedstate ? m_adaptor.m_switchOffValue : m_adaptor.m_realValue;
                        }
                        break;
                }

                if (realValueToSend.HasValue)
                {
                    m_adaptor.InjectRealValue(realValueToSend.Value, switchValueEventArgs.SurfaceId);
                }
            }
            public void SetLedState(bool newLedState)
            {
                // The state is kept so the next Pressed can decide whether to send the target or
                // the off value.
                m_functionLedstate = newLedState;
                SendToDisplays(m_functionLedstate ? m_adaptor.m_onLedValue : m_adaptor.m_offLedValue);
            }
            private bool m_functionLedstate;
            private readonly RealToSwitch m_adaptor;
        }

        public const double DefaultLedTolerance = 0.0000001d;
        private readonly RealToSwitch.RealControl m_realControl;
        private readonly RealToSwitch.RealSwitchFunction m_switchFunction;
        /// <summary>
        /// Target value: presses send it, and the LED is lit while the real value is within
        /// m_ledTolerance of it.
        /// </summary>
        private readonly double m_realValue;
        /// <summary>
        /// Optional value that turns Pressed into a toggle and gives HardnessReleased something to
        /// send; null disables both.
        /// </summary>
        private readonly double? m_switchOffValue;
        private readonly double m_ledTolerance;
        private readonly LedValueEventArgs m_onLedValue;
        private readonly LedValueEventArgs m_offLedValue;
    }
}
