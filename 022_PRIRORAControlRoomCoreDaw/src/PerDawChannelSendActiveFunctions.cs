/*
 * Drives the per-DAW-channel send-active LEDs of one port from two sources, chosen by the
 * select-assign mode. In Flip mode the source is the track labels, where a label judged an
 * inactive send turns the LED off. In send-bus or pan modes the source is the V-Pot LED ring
 * values, where any nonzero value turns the LED on. V-Pot states are cached in every mode, so a
 * mode change can either apply them at once or wait for a fresh full set from the DAW. A mode that
 * is neither send, pan nor Flip changes no LEDs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Daw.HuiScribbles;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.Daw
{
    public class PerDawChannelSendActiveFunctions : HuiScribbles.SelectAssignModeHandler
    {
        public PerDawChannelSendActiveFunctions(int portRegular, string controlNameRoot)
            : base(controlNameRoot + ".SelectAssign", AssignerRegularity.ControlSurfaceportsWithEthernet, portRegular)
        {
            m_trackLabelReceiver = new TextLabelsReceiver(portRegular, "SendActive.TrackLabel");
            // Track label changes are always received, but the handler acts on them only in Flip
            // mode.
            m_trackLabelReceiver.TextLabelChanged += OnTrackLabelChanged;
            foreach (int regular in RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(portRegular))
            {
                ReadonlyLedAssignerFunction func = new ReadonlyLedAssignerFunction("SendActive", AssignerRegularity.ControlSurfacePerDawchannel, regular);
                // Dictionary.Add throws if the helper yields the same regular twice.
                m_sendActiveFunctions.Add(regular, func);
                // Each channel counts as inactive until its first V-Pot event arrives.
                m_vPotActiveStates[regular] = false;
                // Every channel's V-Pot LED control reports to the same handler, which tells
                // channels apart by the sender's Regular.
                new EventAssignerControl(controlNameRoot + ".VPotLeds", AssignerRegularity.ControlSurfacePerDawchannel, regular).DisplayChanged += OnVPotValueChanged;
            }

            SelectAssignModeChanged += SendActiveSelectAssignModeChanged;
            // The key set of m_vPotActiveStates becomes this port's list of channel regulars,
            // which every later loop uses.
            PortRegulars = m_vPotActiveStates.Keys.ToList();
        }

        private List<int> PortRegulars { get; }

        private void OnTrackLabelChanged(object sender, TextLabelAndRegularEventArgs e)
        {
            if (CurrentSelectAssignMode == SelectAssignMode.Flip)
            {
                UpdateSendActiveFromTrackLabel(e.Regular);
            }
        }

        private void UpdateSendActiveFromTrackLabel(int regular)
        {
            bool isBlank = m_trackLabelReceiver.LabelIsInactiveSend(regular);
            UpdateSendIsActiveLed(regular, !isBlank);
        }

        private void SendActiveSelectAssignModeChanged(object sender, EventArgs e)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, $"SendActiveSelectAssignModeChanged from {PreviousSelectAssignMode} to {CurrentSelectAssignMode}");
            if (CurrentSelectAssignMode.IsSendBus() || CurrentSelectAssignMode.IsPan())
            {
                if (PreviousSelectAssignMode == SelectAssignMode.Flip)
                {
                    // Update state synchronously
                    UpdateAllSendIsActiveLedsFromVPots();
                }
                else
                {
                    // Update state when next Vpot event comes from DAW
                    m_fullPortOfVPotLevelsExpected = true;
                }
            }
            else if (CurrentSelectAssignMode == SelectAssignMode.Flip)
            {
                // Entering Flip re-reads every channel's current label, because label changes were
                // ignored while outside Flip.
                foreach (int regular in PortRegulars)
                {
                    UpdateSendActiveFromTrackLabel(regular);
                }
            }
        }

        private void OnVPotValueChanged(object sender, ValueEventArgs e)
        {
            if (sender is EventAssignerControl control)
            {
                if (e is DawLedRingValueEventArgs vPotEvent)
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, $"OnVPotValueChanged from {control.Regular} with LED {vPotEvent.LedValue}");
                    // Any nonzero ring value counts as active, so ring values 1 and 11 give the
                    // same LED state.
                    bool ledIsActive = vPotEvent.LedValue > 0;
                    bool previousLedValue = m_vPotActiveStates[control.Regular];
                    // The state is recorded even in Flip mode, so leaving Flip for a send or pan
                    // mode can apply it straight away.
                    m_vPotActiveStates[control.Regular] = ledIsActive;

                    // When a full port of VPot levels is expected, update all LEDs once the highest channel arrives;
                    // otherwise respond to a change from one state to another while not in Flip mode
                    if (CurrentSelectAssignMode != SelectAssignMode.Flip)
                    {
                        if (m_fullPortOfVPotLevelsExpected)
                        {
                            // With regulars 8 to 15, for example, values for 8 to 14 are only
                            // recorded, and all eight LEDs are written when 15 arrives. Until a
                            // value for the highest regular comes, changes on other channels
                            // produce no LED update.
                            if (control.Regular == PortRegulars.Max())
                            {
                                UpdateAllSendIsActiveLedsFromVPots();
                                m_fullPortOfVPotLevelsExpected = false;
                            }
                        }
                        else if (ledIsActive != previousLedValue)
                        {
                            UpdateSendIsActiveLed(control.Regular, ledIsActive);
                        }
                    }
                }
            }
        }

        private void UpdateAllSendIsActiveLedsFromVPots()
        {
            foreach (int regular in PortRegulars)
            {
                UpdateSendIsActiveLed(regular, m_vPotActiveStates[regular]);
            }
        }

        private void UpdateSendIsActiveLed(int regular, bool ledIsOn)
        {
            LedStatus status = ledIsOn ? LedStatus.LedOn : LedStatus.LedOff;
            s_trace.TraceEvent(TraceEventType.Information, 0, $"UpdateSendIsActiveLed called for chan {regular} with {status}");
            // Regulars are those set up in the constructor; the dictionary indexer throws
            // KeyNotFoundException for any other.
            m_sendActiveFunctions[regular].SendLedStatusToDisplays(status);
        }

        private readonly TextLabelsReceiver m_trackLabelReceiver;
        /// <summary>
        /// Set when a send or pan mode is entered from a mode other than Flip, and cleared once the
        /// highest channel's V-Pot value has been applied.
        /// </summary>
        private bool m_fullPortOfVPotLevelsExpected = false;
        private readonly Dictionary<int, ReadonlyLedAssignerFunction> m_sendActiveFunctions = new Dictionary<int, ReadonlyLedAssignerFunction>();
        private readonly Dictionary<int, bool> m_vPotActiveStates = new Dictionary<int, bool>();
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(PerDawChannelSendActiveFunctions));
    }
}
