using System;
using System.Diagnostics;

using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib.Adaptors
{
    /// <summary>
    /// Rejection switch that does not pass double-presses close together to the connected AssignableFunctions, in addition it disables full connection when input is invalid
    /// Watch that this will not start passing through Press events for threshold milliseconds after input has changed, so if you wish to avoid this lockout you should either:
    /// 1) When input become invalid, turn the relevent legend LED's on, so when it becomes valid, the customer has to double-press to unlock
    /// 2) Manually made threshold = 0 when becoming valid, so that the next press event is allowed to pass through
    /// 3) Force the secondPressRejectThreshold to be 0, essentially disabling this Adapter
    /// </summary>
    public partial class DoublePressRejectSwitch
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(DoublePressRejectSwitch));
        private static readonly string[] s_defaultLegends = { "----" };

        private readonly DoublePressRejectSwitchFunction m_switchFunction;
        private readonly DoublePressRejectSwitchControl m_switchControl;

        public FunctionId SwitchFunctionId { get { return m_switchFunction.Id; } }
        public bool PassLegendsThrough { get; }

        public DoublePressRejectSwitch(FunctionId originalFunctionId, string rejectSwitchFunctionName, ulong secondPressRejectThresholdMs, string[] rejectSwitchFunctionLegends = null)
        {
            // Legends from the original function are passed through only when the caller gives
            // none; legends the caller supplies stay fixed.
            PassLegendsThrough = rejectSwitchFunctionLegends == null;
            var legends = rejectSwitchFunctionLegends ?? s_defaultLegends;

            var rejectSwitchControlName = rejectSwitchFunctionName + "RejectSwitchControl";
            m_switchControl = new DoublePressRejectSwitchControl(rejectSwitchControlName, originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index, this);
            var rejectSwitchFunctionId = new FunctionId(rejectSwitchFunctionName, originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index);
            m_switchFunction = new DoublePressRejectSwitchFunction(rejectSwitchFunctionId, this, secondPressRejectThresholdMs, null, LedColourType.Red, legends);

            // The original function is driven only through this internal control, so every press
            // goes through the reject logic first.
            Assigner.TheAssigner.AssignById(m_switchControl, originalFunctionId);
        }

        protected void ControlDisplayValueChanged(LedValueEventArgs ledValueEventArgs)
        {
            m_switchFunction.SendToDisplays(ledValueEventArgs);
        }

        // A Virtual Control that monitors the rejects unwanted double presses, and otherwise forwards them to the Control the adaptor is masking.
        // It also forwards all ValueEventArgs to the adaptor function
        private class DoublePressRejectSwitchControl : AssignerControl
        {
            protected readonly DoublePressRejectSwitch m_adaptor;

            public DoublePressRejectSwitchControl(string name, AssignerRegularity regularity, int regular, int index, DoublePressRejectSwitch adaptor) :
                base(name, regularity, regular, index)
            {
                m_adaptor = adaptor;
            }

            public override void Display(ValueEventArgs e)
            {
                // Only LED displays are passed on; anything else is logged and dropped, because
                // the adaptor forwards only LedValueEventArgs.
                if (!(e is LedValueEventArgs lvea))
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "{0}.Control Display() called but ValueEventArgs ({1}) isn't correct type ({2})", nameof(DoublePressRejectSwitch), e.GetType(), typeof(LedValueEventArgs));
                    return;
                }

                m_adaptor.ControlDisplayValueChanged(lvea);
            }

            public override void Prepare(PrepareEventArgs e)
            {
                HelperFunctions.PassOnPrepareData(e, m_adaptor.m_switchFunction, m_adaptor.PassLegendsThrough, true, true, true);
            }
        }


        private partial class DoublePressRejectSwitchFunction : AssignerFunction
        {
            private readonly ulong m_pressRejectThresholdMs;
            private ulong m_lastPressMsTicks;
            private readonly DoublePressRejectSwitch m_adaptor;

            protected internal override void Input(ValueEventArgs e)
            {
                if (e is SwitchValueEventArgs switchValue)
                {
                    if (switchValue.SwitchValue == SwitchEventType.Press)
                    {
                        var thisPressMsTicks = EnvironmentEx.TickCount64;
                        // Both values are unsigned milliseconds. Because of this, with the last
                        // press at 0, the very first press after start-up is rejected if the tick
                        // count is still under the threshold.
                        var pressDelta = thisPressMsTicks - m_lastPressMsTicks;
                        // A threshold of 0 never rejects a press, since no unsigned delta is below
                        // 0. For example, with a threshold of 500, presses at 1000 and 1300 give a
                        // delta of 300, so the second press is dropped.
                        if (pressDelta < m_pressRejectThresholdMs)
                        {
                            s_trace.TraceEvent(TraceEventType.Verbose, 0, "{0}.Function.Input rejecting a Press event {1} ticks after first Press", nameof(DoublePressRejectSwitch), pressDelta);
                        }
                        else
                        {
                            s_trace.TraceEvent(TraceEventType.Verbose, 0, "{0}.Function.Input sending {1} to underlying function via control", nameof(DoublePressRejectSwitch), switchValue);
                            m_adaptor.m_switchControl.Send(switchValue);
                        }

                        // The time is updated even when a press is rejected, so a run of quick
                        // presses stays blocked until there is a gap of at least the threshold
                        // since the last press.
                        m_lastPressMsTicks = thisPressMsTicks;
                    }
                    else
                    {
                        // Release and other non-press events always pass through, so a
                        // pass-through release can follow a rejected press.
                        m_adaptor.m_switchControl.Send(switchValue);
                    }
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "{0}.Function.Input received incorrect input type {1}", nameof(DoublePressRejectSwitch), e.GetType());
                    return;
                }
            }
        }
    }
}
