/*
 * Offers a virtual "auto off" switch built from separate automation-mode switches. Private
 * controls watch the LED of the Read function and of any other auto-mode functions. The switch
 * lights itself whenever none of those LEDs is lit. On a press or hold while unlit, it clears
 * automation by press-releasing Read when Read is lit, or by press-releasing the double-press Read
 * function otherwise. The Read control also copies its prepare parameters to this function.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Daw.Functions
{
    internal class VirtualDawAutoOffFunction : AssignerFunction
    {
        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("VirtualDawAutoOffFunction", SourceLevels.Warning);

        private readonly DawAutoSwitchControl m_autoModeReadSwitchControl;
        private readonly List<DawAutoSwitchControl> m_allAutoModeSwitchControls = new List<DawAutoSwitchControl>();
        private readonly SendOnlyAssignerControl m_doublePressAutoModeReadSwitchControl;
        /// <summary>
        /// Set only at the end of the constructor. Until then, UpdateLedStates does nothing, so LED
        /// changes reported while controls are still being assigned send nothing; the final call
        /// computes the state once.
        /// </summary>
        private readonly bool m_fullyInitted;
        /// <summary>
        /// The state last sent to displays. Input reads it to decide whether a press does anything.
        /// </summary>
        private bool m_autoOffLit;

        public VirtualDawAutoOffFunction(string functionName, AssignerRegularity regularity, int regular,
            int index, string[] legends, FunctionId autoReadFunctionId,
            FunctionId doublePressAutoReadFunctionId, params FunctionId[] otherAutoModeFunctionIds)
            : base(functionName, regularity, regular, index, DisplayAs.Switch, baseColour: LedColourType.None)
        {
            AddLegends(legends);
            PriroraAssert.Assert(autoReadFunctionId != null);
            // Only the Read control passes its prepare parameters on to this function.
            m_autoModeReadSwitchControl = new DawAutoSwitchControl(autoReadFunctionId, this, true);
            m_allAutoModeSwitchControls.Add(m_autoModeReadSwitchControl);

            foreach (FunctionId id in otherAutoModeFunctionIds)
            {
                m_allAutoModeSwitchControls.Add(new DawAutoSwitchControl(id, this));
            }

            // A send-only control: it is not in the watched list, so its LED never affects the
            // auto-off state.
            m_doublePressAutoModeReadSwitchControl = new SendOnlyAssignerControl(
                doublePressAutoReadFunctionId.Name + ".VirtualAutoOffCon", doublePressAutoReadFunctionId.Regularity,
                doublePressAutoReadFunctionId.Regular, doublePressAutoReadFunctionId.Index);


            Assigner assigner = Assigner.TheAssigner;
            foreach (DawAutoSwitchControl control in m_allAutoModeSwitchControls)
            {
                assigner.AssignById(control, control.AutoModeSwitchFunctionId);
            }

            assigner.AssignById(m_doublePressAutoModeReadSwitchControl, doublePressAutoReadFunctionId);

            m_fullyInitted = true;
            // Computes and sends the initial LED state once every control has been assigned.
            UpdateLedStates();
        }

        /// <summary>
        /// Press and release are sent back to back with the incoming surface id, so the target sees
        /// a complete tap from that surface.
        /// </summary>
        private static void SendPressAndRelease(AssignerControl control, short surfaceId)
        {
            control.Send(
                new SwitchValueEventArgs(SwitchEventType.Press, surfaceId));
            control.Send(new SwitchValueEventArgs(SwitchEventType.Release, surfaceId));
        }

        /// <summary>
        /// Auto-off is lit only when no watched LED is lit. For example, Read lit gives Off, and
        /// every mode dark gives On. With no other mode ids, the result depends on Read alone.
        /// </summary>
        private void UpdateLedStates()
        {
            if (m_fullyInitted)
            {
                bool someOtherLedIsLit = false;
                foreach (DawAutoSwitchControl control in m_allAutoModeSwitchControls)
                {
                    if (control.LedIsLit)
                        someOtherLedIsLit = true;
                }

                m_autoOffLit = !someOtherLedIsLit;
                SendToDisplays(m_autoOffLit ? LedValueEventArgs.On : LedValueEventArgs.Off);
            }
        }

        /// <summary>
        /// Press and Hold act; Release is ignored without a trace. Non-switch args are only logged
        /// as errors.
        /// </summary>
        protected internal override void Input(ValueEventArgs e)
        {
            if (e is SwitchValueEventArgs switchEvent)
            {
                if (switchEvent.SwitchValue == SwitchEventType.Press ||
                    switchEvent.SwitchValue == SwitchEventType.Hold)
                {
                    // When auto-off is already lit, the press changes nothing.
                    if (!m_autoOffLit)
                    {
                        if (!m_autoModeReadSwitchControl.LedIsLit)
                        {
                            s_trace.TraceEvent(TraceEventType.Information,
                                "Double Pressing Read to switch into then out of Read mode");
                            SendPressAndRelease(m_doublePressAutoModeReadSwitchControl, e.SurfaceId);
                        }
                        else
                        {
                            s_trace.TraceEvent(TraceEventType.Information,
                                "Pressing Read to switch out of Read mode");
                            SendPressAndRelease(m_autoModeReadSwitchControl, e.SurfaceId);
                        }
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Verbose,
                            "Ignoring switch action as Virtual AutoOff is already active.");
                    }
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error,
                    string.Format("Expected switch args, got {0}", e));
            }
        }

        /// <summary>
        /// One control per watched auto-mode function. It tracks that function's LED and reports
        /// every change to the parent.
        /// </summary>
        private class DawAutoSwitchControl : AssignerControl
        {
            public DawAutoSwitchControl(FunctionId autoModeSwitchFunctionId,
                VirtualDawAutoOffFunction parentOffFunction, bool passOnPrepareParams = false) : base(
                autoModeSwitchFunctionId.Name + ".VirtualAutoOff.Control", autoModeSwitchFunctionId.Regularity,
                autoModeSwitchFunctionId.Regular, autoModeSwitchFunctionId.Index)
            {
                AutoModeSwitchFunctionId = autoModeSwitchFunctionId;
                m_parentOffFunction = parentOffFunction;
                m_passOnPrepareParams = passOnPrepareParams;
            }

            public FunctionId AutoModeSwitchFunctionId { get; }
            private readonly VirtualDawAutoOffFunction m_parentOffFunction;
            private readonly bool m_passOnPrepareParams;
            private bool m_outputValid;
            private bool m_ledLit;

            /// <summary>
            /// Each set, even one that leaves the value unchanged, makes the parent recompute and
            /// resend its LED state.
            /// </summary>
            public bool LedIsLit
            {
                get { return m_ledLit; }
                set
                {
                    m_ledLit = value;
                    m_parentOffFunction.UpdateLedStates();
                }
            }

            /// <summary>
            /// Invalid output forces the LED dark, so an unavailable mode does not keep auto-off
            /// unlit. For the Read control, base colour, input validity and output validity are
            /// copied to the parent with false passed, followed by a single PrepareAgain.
            /// </summary>
            public override void Prepare(PrepareEventArgs e)
            {
                m_outputValid = e.OutputValid == OutputValidity.Valid;
                if (!m_outputValid)
                {
                    LedIsLit = false;
                }

                if (m_passOnPrepareParams)
                {
                    m_parentOffFunction.SetBaseColour(e.BaseColour,false);
                    m_parentOffFunction.SetInputValidity(e.InputValid,false);
                    m_parentOffFunction.SetOutputValidity(e.OutputValid, false);
                    m_parentOffFunction.PrepareAgain();
                }
            }

            /// <summary>
            /// Any LED status other than AllDark counts as lit. Non-LED args are logged and leave
            /// the state unchanged.
            /// </summary>
            public override void Display(ValueEventArgs e)
            {
                if (e is LedValueEventArgs led)
                {
                    LedIsLit = led.LedStatus != LedStatus.AllDark;
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error,
                        string.Format("Auto Control {0} got {1} but requires LED args", Name, e));
                }
            }
        }
    }
}
