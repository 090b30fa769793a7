/*
 * Presses and releases a "TriggerFineMode" control, assigned to the EdAlt function, for one layer
 * regular. It creates an encoder fine-request press switch for each per-channel regular of every
 * MIDI port in the layer, plus one fine-mode switch per port, and tracks which of them are held.
 * It also follows the select-assign mode and the pan and send auto-fine LEDs through controls it
 * assigns. Every one of these events ends in UpdateFineModeState, which holds the trigger pressed
 * while a fine switch is held, or while an encoder is held and auto-fine is enabled for the
 * current mode. Displays reaching the trigger control are copied to every function created here.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Daw.HuiScribbles;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Daw.FineMode
{
    public class FineModeFunctions
    {
        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource(nameof(FineModeFunctions), SourceLevels.Information);

        /// <summary>
        /// Every function made by CreatePressSwitchFunction, encoder and switch alike, kept so
        /// trigger displays can be copied to all of them.
        /// </summary>
        private readonly List<PressSwitchAssignerFunction> m_allFunctions = new List<PressSwitchAssignerFunction>();
        /// <summary>
        /// Encoder functions currently held by at least one control. Adding and removing are
        /// idempotent, so only membership matters.
        /// </summary>
        private readonly HashSet<PressSwitchAssignerFunction> m_activePressedEncoderFunctions = new HashSet<PressSwitchAssignerFunction>();
        private readonly HashSet<PressSwitchAssignerFunction> m_activePressedSwitchFunctions = new HashSet<PressSwitchAssignerFunction>();

        private readonly int m_layerRegular;
        private readonly AssignerRegularity m_regularity;
        private readonly string m_prefix;

        /// <summary>
        /// Set only when this object sent a press, so a release is sent only to undo its own press.
        /// </summary>
        private bool m_edAltPressedByCore;
        /// <summary>
        /// Mirrors whether the PanModeAutoFine LED is exactly OneLit.
        /// </summary>
        private bool m_isPanModeAutoFine;
        private bool m_isSendModeAutoFine;
        private SelectAssignMode m_currentSelectAssignMode;
        private EventAssignerControl m_triggerFineControl;

        private bool EncoderFunctionsAreActive => m_activePressedEncoderFunctions.Count > 0;
        private bool FineSwitchFunctionsAreActive => m_activePressedSwitchFunctions.Count > 0;

        public FineModeFunctions(int layerRegular, AssignerRegularity regularity)
        {
            m_layerRegular = layerRegular;
            m_regularity = regularity;
            // The prefix starts every function name. Only these two regularities are accepted.
            switch (regularity)
            {
                case AssignerRegularity.LayerBTestPage:
                    m_prefix = "UF1";
                    break;
                case AssignerRegularity.LayerFSends:
                    m_prefix = "UF8";
                    break;
                default:
                    s_trace.TraceEvent(TraceEventType.Error,
                        "Wrong regularity supplied for fineModeFunctions.");
                    // Returning here creates no functions or controls, so m_triggerFineControl
                    // stays null and no handler is ever attached.
                    return;
            }

            AddFunctionsAndControls();
        }

        /// <summary>
        /// Auto-fine needs at least one held encoder. For example, with an encoder held, mode Flip
        /// and the pan LED lit, this returns true. With the same encoder but a send mode and the
        /// send LED dark, it returns false. With no encoder held it is always false.
        /// </summary>
        private bool AutoFineIsActive()
        {
            var fineIsActive = false;
            if (EncoderFunctionsAreActive)
            {
                var panModeActive = (m_currentSelectAssignMode.IsPan()
                                    || m_currentSelectAssignMode == SelectAssignMode.Flip) && m_isPanModeAutoFine;
                var sendModeActive = m_currentSelectAssignMode.IsSendBus() && m_isSendModeAutoFine;
                fineIsActive = panModeActive || sendModeActive;
            }

            s_trace.TraceEvent(TraceEventType.Verbose, 0, "AutoFineIsActive returning {0} for select-assign mode {1}", fineIsActive,m_currentSelectAssignMode);
            return fineIsActive;
        }

        private void AddFunctionsAndControls()
        {
            // The port range is enumerated twice: once by the loop and once by First, which throws
            // if the range is empty.
            IEnumerable<int> midiPorts =
                LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayerAndRegularity(
                    m_layerRegular, m_regularity);

            foreach (int port in midiPorts)
            {
                foreach (int regular in RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(port))
                {
                    // One encoder request function per DAW channel regular of this port, all
                    // created with TestPage regularity and index 0.
                    var fn = CreatePressSwitchFunction(m_prefix + " EncoderFineModeRequest",
                        AssignerRegularity.TestPage,
                        regular);
                    fn.IsPressedChanged += EncoderFnOnIsPressedChanged;
                }

                // One fine-mode switch per port, using the port number as its regular.
                var targetSwitchFn = CreatePressSwitchFunction(m_prefix + " SwitchFineMode",
                    AssignerRegularity.RegularAndZeroIndex, port);
                targetSwitchFn.IsPressedChanged += SwitchFnOnIsPressedChanged;
            }

            // The trigger and assign-mode controls bind to functions on the first port's
            // zero-index regular only.
            int zeroIndexRegularToUse = midiPorts.First();
            m_triggerFineControl = new EventAssignerControl("TriggerFineMode", m_regularity, m_layerRegular);
            m_triggerFineControl.DisplayChanged += TriggerFineControlOnDisplayChanged;
            Assigner.TheAssigner.AssignById(m_triggerFineControl.Id, new FunctionId("EdAlt", AssignerRegularity.RegularAndZeroIndex, zeroIndexRegularToUse));

            var assignModeControl = new EventAssignerControl("AssignModeControl", m_regularity, m_layerRegular);
            assignModeControl.DisplayChanged += AssignModeCtrlOnDisplayChanged;
            Assigner.TheAssigner.AssignById(assignModeControl.Id,
                new FunctionId(nameof(SelectAssignMode), AssignerRegularity.RegularAndZeroIndex, zeroIndexRegularToUse));

            // The auto-fine LED controls are FullyFlexible and bind to this layer's own
            // PanModeAutoFine and SendModeAutoFine functions.
            var panModeAutoFineControl =
                new AutoEventAssignerControl("PanModeAutoFineCtrl", AssignerRegularity.FullyFlexible);
            panModeAutoFineControl.DisplayChanged += PanModeAutoFineDisplayChanged;
            Assigner.TheAssigner.AssignById(panModeAutoFineControl.Id,
                new FunctionId(nameof(HuiFunctionMappings.PanModeAutoFine), m_regularity, m_layerRegular));

            var sendModeAutoFineControl =
                new AutoEventAssignerControl("SendModeAutoFineCtrl", AssignerRegularity.FullyFlexible);
            sendModeAutoFineControl.DisplayChanged += SendModeAutoFineDisplayChanged;
            Assigner.TheAssigner.AssignById(sendModeAutoFineControl.Id,
                new FunctionId(nameof(HuiFunctionMappings.SendModeAutoFine), m_regularity, m_layerRegular));
        }

        private void AssignModeCtrlOnDisplayChanged(object sender, ValueEventArgs e)
        {
            // Args of any other type leave the stored mode and the fine state unchanged.
            if (e is EnumValueEventArgs<SelectAssignMode> enumValue)
            {
                m_currentSelectAssignMode = enumValue.EnumValue;
                s_trace.TraceEvent(TraceEventType.Verbose, 0,"AssignModeCtrlOnDisplayChanged called. Select-Assign mode now is {0}",m_currentSelectAssignMode);
                UpdateFineModeState();
            }
        }

        private void PanModeAutoFineDisplayChanged(object sender, EventArgs e)
        {
            if (!(e is LedValueEventArgs led))
                return;
            // Any status other than OneLit counts as disabled.
            m_isPanModeAutoFine = led.LedStatus == LedStatus.OneLit;
            UpdateFineModeState();
        }

        private void SendModeAutoFineDisplayChanged(object sender, EventArgs e)
        {
            if (!(e is LedValueEventArgs led))
                return;
            m_isSendModeAutoFine = led.LedStatus == LedStatus.OneLit;
            UpdateFineModeState();
        }

        private void TriggerFineControlOnDisplayChanged(object sender, ValueEventArgs e)
        {
            // Whatever the trigger control displays is copied to every created function, so they
            // all show the same state.
            m_allFunctions.ForEach(fn => fn.SendToDisplays(e));
        }

        /// <summary>
        /// The set holds only functions with at least one press pending; the per-function count in
        /// PressSwitchAssignerFunction handles repeated presses.
        /// </summary>
        private void EncoderFnOnIsPressedChanged(object sender, EventArgs e)
        {
            if (sender is PressSwitchAssignerFunction pswFn)
            {
                if (pswFn.IsPressedByControl)
                {
                    m_activePressedEncoderFunctions.Add(pswFn);
                }
                else
                {
                    m_activePressedEncoderFunctions.Remove(pswFn);
                }
                UpdateFineModeState();
            }
        }

        private void SwitchFnOnIsPressedChanged(object sender, EventArgs e)
        {
            if (sender is PressSwitchAssignerFunction pswFn)
            {
                if (pswFn.IsPressedByControl)
                {
                    m_activePressedSwitchFunctions.Add(pswFn);
                }
                else
                {
                    m_activePressedSwitchFunctions.Remove(pswFn);
                }
                UpdateFineModeState();
            }
        }

        /// <summary>
        /// While the state is active, a press is sent on every call, including repeats. A release
        /// is sent once, only after this object's own press. For example, switch held gives a
        /// press; encoder then held gives another press; both released gives one release, after
        /// which the flag is cleared.
        /// </summary>
        private void UpdateFineModeState()
        {
            if (AutoFineIsActive() || FineSwitchFunctionsAreActive)
            {
                m_edAltPressedByCore = true;
                m_triggerFineControl.Send(SwitchValueEventArgs.Press);
            }
            else
            {
                if (m_edAltPressedByCore)
                {
                    m_triggerFineControl.Send(SwitchValueEventArgs.Release);
                    m_edAltPressedByCore = false;
                }
            }
        }

        private PressSwitchAssignerFunction CreatePressSwitchFunction(string name, AssignerRegularity regularity,
            int regular)
        {
            // Every created function uses index 0 and is recorded in m_allFunctions before it is
            // returned.
            var pswFn = new PressSwitchAssignerFunction(name, regularity, regular, 0);
            m_allFunctions.Add(pswFn);
            return pswFn;
        }
    }
}
