/*
 * Drives the master strip selection of one DAW from a scroll input, bank controls and an
 * auto-select mode control. The constructor builds the bank up, bank down and channel-select
 * controls and wires the scroll function, a pending DAW message receiver and a banking ids
 * manager. It then runs both banking handlers once so the window and bank targets exist before any
 * event. Scrolling moves one channel at a time. At a window edge it sends a bank command instead,
 * and when the DAW confirms or the wait times out, the selection is placed at an edge of the new
 * window. In DirectAssignment mode positions go straight to the selection function. In
 * AutoFromLastSelection mode a selection tap is sent to the DAW instead. Mode and position changes
 * are serialized by one lock.
 */
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using System.Diagnostics;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    namespace Uf1
    {
        /// <summary>
        /// The function (and its assignment manager) of this class represent the first-tile (in 2x2 mode) or the whole master channel zone (in 3x3 mode) of Uf1.
        /// </summary>
        public class UfMasterStripAssignmentManager
        {
            private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("UfMasterStripAssignmentManager", SourceLevels.Information);

            /// <summary>
            /// The field is never initialised, so the manager starts in DirectAssignment, the first
            /// member.
            /// </summary>
            private enum MasterStripAssignMode { DirectAssignment, AutoFromLastSelection }

            private readonly int m_dawRegular;
            private MasterStripAssignMode m_masterStripAssignMode;
            private readonly Uf1MasterStripSelectionAssignerFunction m_masterStripSelectionFunction;
            /// <summary>
            /// While this receiver reports a pending selection or bank message, scroll input is
            /// dropped.
            /// </summary>
            private readonly PendingDawMessageReceiver m_dawMessageReceiver;
            private readonly EventAssignerControl m_selectionSetterControl;
            private readonly EventScrollAssignerFunction m_scrollInputFunction;
            private readonly ChanRangeAndBankingIdsManager m_bankingIdsManager;
            private readonly EventAssignerControl m_bankUpControl;
            private readonly EventAssignerControl m_bankDownControl;

            private readonly object m_lock = new object();

            
            public UfMasterStripAssignmentManager(string prefix, int dawRegular,
                Uf1MasterStripSelectionAssignerFunction function, DawSelectedChannelsListPublisher selectedChannelsListPublisher)
            {
                m_dawRegular = dawRegular;
                m_masterStripSelectionFunction = function;
                m_bankDownControl = new EventAssignerControl(prefix + ".BankDownCtrl", AssignerRegularity.MasterStripChannel, dawRegular);
                m_bankUpControl = new EventAssignerControl(prefix + ".BankUpCtrl", AssignerRegularity.MasterStripChannel, dawRegular);
                m_selectionSetterControl = new EventAssignerControl(prefix + ".SelectChanCtrl", AssignerRegularity.MasterStripChannel, dawRegular);
                var targetSelectionSetterId = new FunctionId("PerDawSelectedDawChannelsSetter", AssignerRegularity.MasterStripChannel, dawRegular);
                // Channel numbers sent through this control reach the per-DAW selected channels
                // setter.
                Assigner.TheAssigner.AssignById(m_selectionSetterControl.Id, targetSelectionSetterId);

                // Subscribe to 3x3-Mode auto-select control elements (e.g. from C24) to change assign mode.
                var autoSelectAssignedControl = new EventAssignerControl(prefix + ".AutoSelModeCtrl", AssignerRegularity.MasterStripChannel, dawRegular);
                // Only the subscription keeps this control in use; no field refers to it.
                autoSelectAssignedControl.DisplayChanged += AutoSelectControlOnDisplayChanged;

                m_scrollInputFunction = new EventScrollAssignerFunction(new FunctionId(prefix + ".Scroller", AssignerRegularity.MasterStripChannel, dawRegular),
                    DisplayAs.GenericToggle, new[] { "MScl", "Layer Scroll" });
                m_scrollInputFunction.Scrolled += ScrollInputFunctionOnScrolled;
                m_dawMessageReceiver = new PendingDawMessageReceiver(dawRegular, selectedChannelsListPublisher);
                m_dawMessageReceiver.PendingDawMessageFeedbackReceived += OnPendingDawMessageFeedbackReceived;
                m_dawMessageReceiver.PendingDawMessageFeedbackTimedOut += OnPendingDawMessageFeedbackTimedOut;

                m_bankingIdsManager = new ChanRangeAndBankingIdsManager(prefix, dawRegular);
                m_bankingIdsManager.ChannelRangeChanged += OnChannelRangeChanged;
                m_bankingIdsManager.BankUpAndDownIdsChanged += OnBankUpAndDownIdsChanged;
                // These calls run with a null sender so the selection function gets its window and
                // the bank controls get targets at once. SetMinMaxRegulars also moves the
                // selection to the first channel.
                OnChannelRangeChanged(null, System.EventArgs.Empty);
                OnBankUpAndDownIdsChanged(null, System.EventArgs.Empty);
            }


            private void OnChannelRangeChanged(object sender, System.EventArgs e)
            {
                int min, max;
                m_bankingIdsManager.GetMinAndMaxChanRange(m_dawRegular, out min, out max);
                m_masterStripSelectionFunction.SetMinMaxRegulars(min, max);
            }

            private void OnBankUpAndDownIdsChanged(object sender, System.EventArgs e)
            {
                FunctionId bankUpId, bankDownId;
                m_bankingIdsManager.GetBankUpAndDownFunctionIds(out bankUpId, out bankDownId);
                // Reassigning the existing controls retargets them, so later bank presses go to
                // the current ids.
                Assigner.TheAssigner.AssignById(m_bankUpControl.Id, bankUpId);
                Assigner.TheAssigner.AssignById(m_bankDownControl.Id, bankDownId);
                s_trace.TraceEvent(TraceEventType.Verbose, $"OnBankUpAndDownIdsChanged DAW {m_dawRegular} assigned {bankUpId.Name} {bankDownId.Name} ");
            }


            private void AutoSelectControlOnDisplayChanged(object sender, ValueEventArgs e)
            {
                var valueEvent = e as LedValueEventArgs;
                if (valueEvent != null)
                {
                    // LED On selects auto mode and any other LED status selects direct mode.
                    // Non-LED events are ignored.
                    var newAssignMode = valueEvent.LedStatus == LedStatus.On ?
                        MasterStripAssignMode.AutoFromLastSelection :
                        MasterStripAssignMode.DirectAssignment;
                    SetAssignMode(newAssignMode);
                }
            }

            private void SetAssignMode(MasterStripAssignMode newMode)
            {
                lock(m_lock)
                {
                    if (newMode != m_masterStripAssignMode)
                    {
                        m_masterStripAssignMode = newMode;
                        s_trace.TraceEvent(TraceEventType.Verbose, $"SetAssignMode called for DAW {m_dawRegular} with {newMode} ");
                        if (m_masterStripAssignMode == MasterStripAssignMode.DirectAssignment)
                        {
                            // Returning to direct mode resets the position to the first channel of
                            // the window. Entering auto mode leaves the selection as it is.
                            SetNewPositionInChannelsWindow(m_masterStripSelectionFunction.MinRegular);
                        }
                    }
                }
            }
           
            private void ScrollInputFunctionOnScrolled(object sender, ScrollValueEventArgs e)
            {
                // Only the direction counts, so a scroll value of +3 moves one channel, and 0 does
                // nothing.
                if (e.ScrollValue != 0)
                {
                    HandleScrollChange(e.ScrollValue > 0 ? +1 : -1);
                }
            }


            private void HandleScrollChange(int scrollAmount)
            {
                // Ignore any scroll events if we're still waiting on confirmation from the DAW.
                if (m_dawMessageReceiver.PendingSelectionOrBankMessage())
                {
                    // The pending check runs outside the lock, before any position is read.
                    return;
                }
                lock (m_lock)
                {
                    // When at the end of the window, trigger banking if possible.
                    int currentRegular = m_masterStripSelectionFunction.LastSelectedRegular;
                    int newRegular = currentRegular + scrollAmount;
                    s_trace.TraceEvent(TraceEventType.Verbose, $"HandleScrollChange DAW {m_dawRegular} called with " +
                        $"amt={scrollAmount} cur={currentRegular} new={newRegular}");

                    // For example, with window 1..8 and current 1, scrolling down sends bank down.
                    // In direct mode the selection jumps to 8 at once, and the bank feedback may
                    // set it to the maximum again.
                    if (currentRegular == m_masterStripSelectionFunction.MinRegular && scrollAmount < 0)
                    {
                        SendBankCommand(false);
                        if (m_masterStripAssignMode == MasterStripAssignMode.DirectAssignment)
                        {
                            SetNewPositionInChannelsWindow(m_masterStripSelectionFunction.MaxRegular);
                        }
                    }
                    else if (currentRegular == m_masterStripSelectionFunction.MaxRegular && scrollAmount > 0)
                    {
                        SendBankCommand(true);
                        if (m_masterStripAssignMode == MasterStripAssignMode.DirectAssignment)
                        {
                            SetNewPositionInChannelsWindow(m_masterStripSelectionFunction.MinRegular);
                        }
                    }
                    else // just move the window
                    {
                        // In auto mode newRegular is not range-checked before the tap. In direct
                        // mode an out-of-range value is ignored by UpdateSelectionAndStripNumber.
                        if (m_masterStripAssignMode == MasterStripAssignMode.AutoFromLastSelection)
                        {
                            // We "tap" to select the channel moved to in the DAW Mixer
                            SendSelectionPressRelease(newRegular);
                        }
                        else
                        {
                            SetNewPositionInChannelsWindow(newRegular);
                        }
                    }
                }
            }

            private void SendSelectionPressRelease(int newChannelNumber)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, $"SendSelectionPressRelease DAW {m_dawRegular} called with {newChannelNumber}");
                // The channel is sent first and then registered as pending, so further scrolls are
                // blocked until feedback or timeout.
                m_selectionSetterControl.Send(new IntValueEventArgs(newChannelNumber));
                m_dawMessageReceiver.SetPendingMessage(new SelectionDawMessage(newChannelNumber));
            }

            private void OnPendingDawMessageFeedbackReceived(object sender, PendingDawMessageEventArgs e)
            {
                lock (m_lock)
                {
                    // Only bank messages need follow-up here; selection feedback changes nothing
                    // in this class.
                    if (e.Message is BankDawMessage bankDawMessage)
                    {
                        AssignPositionAfterDetectedBankDawMessage(bankDawMessage);
                    }
                }
            }

            private void OnPendingDawMessageFeedbackTimedOut(object sender, PendingDawMessageEventArgs e)
            {
                lock (m_lock)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, $"OnPendingDawMessageTimedOut DAW {m_dawRegular}");
                    // On timeout the new position is still applied if the bank message detected a
                    // selection change.
                    if (e.Message is BankDawMessage bankDawMessage && bankDawMessage.SelectionChangeDetected)
                    {
                        AssignPositionAfterDetectedBankDawMessage(bankDawMessage);
                    }
                }
            }

            private void AssignPositionAfterDetectedBankDawMessage(BankDawMessage bankDawMessage)
            {
                // If no selection change was detected, neither mode moves the position.
                if (bankDawMessage.SelectionChangeDetected)
                {
                    if (bankDawMessage.BankUp)
                    {
                        if (m_masterStripAssignMode == MasterStripAssignMode.AutoFromLastSelection)
                        {
                            // Do not wrap around selection - select the first channel of the new window - unless its the last allowed channel in total,
                            // in this case we select the selection wrap-around instead.
                            if (bankDawMessage.NewDawSelections.Count == 1 && bankDawMessage.NewDawSelections[0] != m_masterStripSelectionFunction.MaxRegular)
                            {
                                SendSelectionPressRelease(bankDawMessage.NewDawSelections[0] + 1);
                            }
                            else
                            {
                                SendSelectionPressRelease(m_masterStripSelectionFunction.MinRegular);
                            }
                        }
                        else
                        {
                            SetNewPositionInChannelsWindow(m_masterStripSelectionFunction.MinRegular);
                        }
                    }
                    else
                    {
                        if (m_masterStripAssignMode == MasterStripAssignMode.AutoFromLastSelection)
                        {
                            // Do not wrap around selection - select the last channel of the new window - unless its the first allowed channel in total,
                            // in this case we select the selection wrap-around instead.
                            if (bankDawMessage.NewDawSelections.Count==1 && bankDawMessage.NewDawSelections[0] != m_masterStripSelectionFunction.MinRegular)
                            {
                                SendSelectionPressRelease(bankDawMessage.NewDawSelections[0] - 1);
                            }
                            else
                            {
                                SendSelectionPressRelease(m_masterStripSelectionFunction.MaxRegular);
                            }
                        }
                        else
                        {
                            SetNewPositionInChannelsWindow(m_masterStripSelectionFunction.MaxRegular);
                        }
                    }
                }
            }


            private void SendBankCommand(bool bankUp)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, $"SendBankCommand DAW {m_dawRegular} called with {(bankUp ? "BankUp" : "BankDown")}");

                // Remember the state before the bank move, since we need re-compute it after trigger the bank.
                var chansBeforeBank = m_dawMessageReceiver.CurrentDawSelections;
                if (bankUp)
                {
                    // Each bank command is a press followed immediately by a release on the same
                    // control.
                    m_bankUpControl.Send(SwitchValueEventArgs.Press);
                    m_bankUpControl.Send(SwitchValueEventArgs.Release);
                }
                else
                {
                    m_bankDownControl.Send(SwitchValueEventArgs.Press);
                    m_bankDownControl.Send(SwitchValueEventArgs.Release);
                }
                // The message is registered after the press and release, carrying the selections
                // captured beforehand.
                m_dawMessageReceiver.SetPendingMessage(new BankDawMessage(bankUp, chansBeforeBank));
            }

            private void SetNewPositionInChannelsWindow(int channelRegular)
            {
                // In auto mode this is a no-op, so auto-mode paths move the selection only through
                // taps.
                if (m_masterStripAssignMode == MasterStripAssignMode.DirectAssignment)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, $"SetNewPositionInChannelsWindow DAW {m_dawRegular} called with {channelRegular}");
                    m_masterStripSelectionFunction.UpdateSelectionAndStripNumber(channelRegular);
                }
            }
        }
    }
}
