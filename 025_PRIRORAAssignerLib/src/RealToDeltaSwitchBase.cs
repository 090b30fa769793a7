/*
 * Bridges a real-valued function and a derived switch function. A private RealControl is assigned
 * to the real function, and a DeltaSwitchFunction is exposed as SwitchFunction. Prepare data
 * reaching the control is forwarded to the switch function, cached, handed to the subclass, and
 * then used to set the switch's input validity; display data is cached and handed to the subclass.
 * A press asks the subclass for a value through GetSwitchActionValue and sends it back to the real
 * function through the control.
 */
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib
{
    /// <summary>Common base class for RealToDeltaSwitch and ScrollToDeltaSwitch</summary>
    public abstract class RealToDeltaSwitchBase
    {
        public AssignerFunction SwitchFunction
        {
            get
            {
                return m_deltaSwitchFunction;
            }
        }

        protected bool PassLegendsThrough
        {
            get;
        }

        protected RealToDeltaSwitchBase(FunctionId realFunctionId, string switchFunctionName, string[] switchFunctionLegends = null)
        {
            // Legends are passed through from the real function only when none are given; the
            // switch function itself still gets the default legends in that case.
            PassLegendsThrough = switchFunctionLegends == null;

            string realControlName = switchFunctionName + "RealToDeltaSwitchControl";
            m_realControl = new RealControl(realControlName, realFunctionId.Regularity, realFunctionId.Regular, realFunctionId.Index, this);
            m_deltaSwitchFunction = new DeltaSwitchFunction(switchFunctionName, realFunctionId.Regularity, realFunctionId.Regular, realFunctionId.Index, switchFunctionLegends ?? s_defaultSwitchLegends, this);

            // Assignment comes after both inner objects are built, because the control's Prepare
            // and Display reach back into m_deltaSwitchFunction and the subclass hooks.
            Assigner.TheAssigner.AssignById(m_realControl, realFunctionId);
        }

        private void ControlPrepared()
        {
            // The subclass must see the new prepare data before validity is worked out, because
            // SwitchInputShouldBeValid reads what ApplyControlPrepareData caches.
            ApplyControlPrepareData(m_realControl.LatestPrepareEventArgs);
            UpdateInputValidity();
        }

        private void ControlDisplayed()
        {
            // Validity is not updated here, so a subclass that depends on the displayed value must
            // call UpdateInputValidity itself.
            ApplyControlDisplayData(m_realControl.LatestValueEventArgs);
        }

        // override to extract relevant min/max information from PrepareEventArgs
        protected virtual void ApplyControlPrepareData(PrepareEventArgs e)
        {
        }

        // override to extract relevant information from ValueEventArgs
        protected virtual void ApplyControlDisplayData(ValueEventArgs e)
        {
        }

        // update the DeltaSwitchFunction's InputValidity based on whether the real control's values allow the Delta to be applied
        protected void UpdateInputValidity()
        {
            m_deltaSwitchFunction.SetInputValidity(SwitchInputShouldBeValid() ? InputValidity.Valid : InputValidity.Invalid);
        }

        // override (call base first) with relevant conditions for the DeltaSwitchFunction's input to be valid
        protected virtual bool SwitchInputShouldBeValid()
        {
            PrepareEventArgs prepareEventArgs = m_realControl.LatestPrepareEventArgs;
            // The switch is never valid before any prepare data has arrived, nor while the real
            // function's own input is not valid.
            return prepareEventArgs != null && prepareEventArgs.InputValid == InputValidity.Valid;
        }

        private void ApplySwitchAction(short surfaceId)
        {
            ValueEventArgs switchAction = GetSwitchActionValue(surfaceId);
            // A null value from the subclass means there is nothing to apply, so nothing is sent.
            if (switchAction != null)
            {
                m_realControl.Send(switchAction);
            }
        }

        // return the new value that the AssignerControl should be set to when the switch action is carried out
        protected abstract ValueEventArgs GetSwitchActionValue(short surfaceId);

        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("RealToDeltaSwitchBase");
        /// <summary>
        /// Used as the switch function's legends when the constructor gets none.
        /// </summary>
        private static readonly string[] s_defaultSwitchLegends = { "RtoD" };

        // Internal AssignerControl that sends real values
        protected class RealControl : AssignerControl
        {
            public ValueEventArgs LatestValueEventArgs
            {
                get;
                private set;
            }

            public PrepareEventArgs LatestPrepareEventArgs
            {
                get;
                private set;
            }

            public RealControl(string controlName, AssignerRegularity controlRegularity, int controlRegular, int controlIndex, RealToDeltaSwitchBase adaptor)
                : base(controlName, controlRegularity, controlRegular, controlIndex)
            {
                m_adaptor = adaptor;
            }

            public override void Display(ValueEventArgs e)
            {
                // The value is stored before the adaptor is notified, so the subclass hooks can
                // read it through LatestValueEventArgs.
                LatestValueEventArgs = e;
                m_adaptor.ControlDisplayed();
            }

            public override void Prepare(PrepareEventArgs e)
            {
                // Prepare data is forwarded to the switch function first. It is then stored, so
                // ControlPrepared and the subclass read the new values.
                HelperFunctions.PassOnPrepareData(e, m_adaptor.m_deltaSwitchFunction, m_adaptor.PassLegendsThrough, true, true, false);
                LatestPrepareEventArgs = e;
                m_adaptor.ControlPrepared();
            }

            private readonly RealToDeltaSwitchBase m_adaptor;
        }

        // Internal AssignerFunction that behaves as a switch, delegating the actual switching action to its reciprocal function
        protected class DeltaSwitchFunction : AssignerFunction
        {
            public DeltaSwitchFunction(string functionToCreateName, AssignerRegularity functionToCreateRegularity, int functionToCreateRegular, int functionToCreateIndex,
                string[] legends, RealToDeltaSwitchBase adaptor)
                : base(functionToCreateName, functionToCreateRegularity, functionToCreateRegular, functionToCreateIndex, DisplayAs.Switch)
            {
                m_adaptor = adaptor;

                AddLegends(legends);
            }

            protected internal override void Input(ValueEventArgs e)
            {
                SwitchValueEventArgs switchValueEventArgs = e as SwitchValueEventArgs;

                if (switchValueEventArgs == null)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "RealToDeltaSwitch.DeltaSwitchFunction received invalid input {0}", e);
                    return;
                }

                SwitchEventType switchEventType = switchValueEventArgs.SwitchValue;

                // simple switch
                if (switchEventType == SwitchEventType.Pressed)
                {
                    SendToDisplays(LedValueEventArgs.On);
                }
                else if (switchEventType == SwitchEventType.Released)
                {
                    SendToDisplays(LedValueEventArgs.Off);
                }

                // A normal press lights the LED and applies the delta, and a hardness press
                // applies the delta without touching the LED. A release only turns the LED off,
                // and HardnessReleased does nothing.
                if (switchEventType == SwitchEventType.Pressed || switchEventType == SwitchEventType.HardnessPressed)
                {
                    m_adaptor.ApplySwitchAction(switchValueEventArgs.SurfaceId);
                }
            }
            public override bool SetInputValidity(InputValidity validity, bool prepareAgain = true)
            {
                // Off is sent on every call, even when the validity is the same as before, and
                // before the base class records it.
                SendToDisplays(LedValueEventArgs.Off); // turn off on a change in validity
                return base.SetInputValidity(validity, prepareAgain);
            }
            private readonly RealToDeltaSwitchBase m_adaptor;
        }

        /// <summary>
        /// Both inner objects are created once in the constructor and live as long as this adaptor.
        /// </summary>
        private readonly RealToDeltaSwitchBase.RealControl m_realControl;
        private readonly RealToDeltaSwitchBase.DeltaSwitchFunction m_deltaSwitchFunction;
    }
}
