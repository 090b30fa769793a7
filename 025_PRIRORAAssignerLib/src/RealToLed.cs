/*
 * Drives an LED function from the value of a real function. A private RealControl assigned to the
 * real function receives its displayed values. RealToLed picks an LED state for each value from a
 * table of thresholds and sends it through RealLedFunction, which is exposed as LedFunction.
 * Prepare data from the real function is forwarded to the LED function, and input on the LED
 * function is ignored.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib
{
    public class RealToLed
    {
        public AssignerFunction LedFunction
        {
            get
            {
                return m_ledFunction;
            }
        }

        public RealToLed(
            FunctionId realFunctionId,
            string ledFunctionName,
            string[] ledFunctionLegends,
            SortedDictionary<double, LedValueEventArgs> ledStates,
            LedValueEventArgs defaultLedState)
        {
            Assigner assigner = Assigner.TheAssigner;
            // The thresholds map is kept by reference, so later changes made by the caller affect
            // which states are chosen.
            m_ledStates = ledStates;
            m_defaultLedState = defaultLedState;

            string realControlName = ledFunctionName + "RealToLedControl";
            m_realControl = new RealControl(realControlName, realFunctionId.Regularity, realFunctionId.Regular, realFunctionId.Index, this);
            m_ledFunction = new RealLedFunction(ledFunctionName, realFunctionId.Regularity, realFunctionId.Regular, realFunctionId.Index, ledFunctionLegends, this);

            // Assignment happens last, after the LED function exists, since the control's Display
            // and Prepare reach m_ledFunction.
            assigner.AssignById(m_realControl, realFunctionId);
        }

        // this overload is provided for compatibility with old code
        public RealToLed(
            string realFunctionName,
            AssignerRegularity realFunctionRegularity,
            int realFunctionRegular,
            int realFunctionIndex,
            string ledFunctionName,
            string[] ledFunctionLegends,
            SortedDictionary<double, LedValueEventArgs> ledStates,
            LedValueEventArgs defaultLedState)
            : this(
                new FunctionId(realFunctionName, realFunctionRegularity, realFunctionRegular, realFunctionIndex),
                ledFunctionName,
                ledFunctionLegends,
                ledStates,
                defaultLedState)
        { }

        protected void RealValueChanged(double newValue)
        {
            // With the default ascending key order, the largest threshold not above the value
            // wins. With thresholds 0 and 10, a value of 7 picks the state at 0, 12 picks the one
            // at 10, and -1 matches none, so the default state is used. A threshold mapped to null
            // also falls back to the default.
            m_ledFunction.SetLedState(m_ledStates.LastOrDefault(curThreshold => newValue >= curThreshold.Key).Value ?? m_defaultLedState);
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("RealToLed");

        // Internal AssignerControl that sends real values
        protected class RealControl : AssignerControl
        {
            public RealControl(string controlName, AssignerRegularity controlRegularity, int controlRegular, int controlIndex, RealToLed adaptor)
                : base(controlName, controlRegularity, controlRegular, controlIndex)
            {
                m_adaptor = adaptor;
            }

            public override void Display(ValueEventArgs e)
            {
                RealValueEventArgs realValueEventArgs = e as RealValueEventArgs;
                // Values of another type are logged and dropped, leaving the LED as it was.
                if (realValueEventArgs == null)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "RealToLed.Control Display() called but ValueEventArgs ({0}) isn't RealValueEventArgs", e.GetType());
                    return;
                }

                m_adaptor.RealValueChanged(realValueEventArgs.RealValue);
            }

            public override void Prepare(PrepareEventArgs e)
            {
                // Prepare data is forwarded to the LED function only; nothing is cached here.
                HelperFunctions.PassOnPrepareData(e, m_adaptor.m_ledFunction, false);
            }

            public void SetRealValue(double newValue)
            {
                Send(new RealValueEventArgs(newValue));
            }

            private readonly RealToLed m_adaptor;
        }

        // Internal AssignerFunction that drives its single paired LED
        protected class RealLedFunction : AssignerFunction
        {
            public const int ShortLegendLength = 4;

            public RealLedFunction(string functionToCreateName, AssignerRegularity functionToCreateRegularity, int functionToCreateRegular, int functionToCreateIndex, string[] legends,
                RealToLed adaptor)
                : base(functionToCreateName, functionToCreateRegularity, functionToCreateRegular, functionToCreateIndex, DisplayAs.Switch)
            {
                m_adaptor = adaptor;
                AddLegends(legends);
            }

            protected internal override void Input(ValueEventArgs e)
            {
                // nothing to do, as this function can't be driven from its own input
            }

            public void SetLedState(LedValueEventArgs newLedState)
            {
                // The state goes straight to the function's displays without being cached, so each
                // real value update resends it.
                SendToDisplays(newLedState);
            }

            private readonly RealToLed m_adaptor;
        }

        private readonly RealToLed.RealControl m_realControl;
        private readonly RealToLed.RealLedFunction m_ledFunction;
        /// <summary>
        /// Keys are thresholds compared against each real value, and values are the LED states to
        /// show at or above them.
        /// </summary>
        private readonly SortedDictionary<double, LedValueEventArgs> m_ledStates;
        private readonly LedValueEventArgs m_defaultLedState;
    }
}
