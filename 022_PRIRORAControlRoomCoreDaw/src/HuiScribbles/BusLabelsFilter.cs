/*
 * Collects one bank of scribble-strip text labels for a single DAW control port and, optionally,
 * the matching V-Pot display updates, within a one-second window. ActivateReceive arms the filter
 * with a set of channel regulars. Labels then come in through OnTextLabelChanged, and V-Pot
 * display changes come in through event subscriptions made in the constructor. When every enabled
 * channel has a label and auto-send is on, or when the timer expires, OnBankLabelsReceived is
 * raised with all labels and a destination that depends on whether the V-Pots arrived. Callers can
 * instead poll with TryGetWholeBankData. All state is guarded by m_lock.
 */
namespace PRIRORA.ControlRoomCore.Daw.HuiScribbles
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using AssignerLib;
    using NetworkTypes;
    using Severity;
    using UtilsLib;

    public class BusLabelsFilter : IDisposable
    {
        public enum UpdateType
        {
            LabelsOnly,
            LabelsAndVPots
        }

        public event EventHandler<TextLabelsCacheEventArgs> OnBankLabelsReceived;

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(BusLabelsFilter), SourceLevels.Warning);
        /// <summary>
        /// Length of the receive window; if the bank is not complete by then, TimerCallback
        /// delivers whatever labels have arrived.
        /// </summary>
        private static readonly TimeSpan s_updateTimeout = TimeSpan.FromMilliseconds(1000);

        private readonly object m_lock = new object();
        private readonly int m_portRegular;
        /// <summary>
        /// Keyed by channel regular and filled once in the constructor, so the key set is fixed for
        /// the object's lifetime and activation only enables or disables entries.
        /// </summary>
        private readonly Dictionary<int, VPotAndLabelData> m_vpotAndLabelData = new Dictionary<int, VPotAndLabelData>();
        private readonly Timer m_checkerTimer;

        /// <summary>
        /// True from StartTimer until CancelTimer or the timer callback clears it; every public
        /// entry point checks it first.
        /// </summary>
        private bool m_activelyReceivingLabels;
        private UpdateType m_updateType;
        private LabelDestination m_filterDestination;
        private LabelDestination m_defaultDestination;
        private DateTime m_activateStartTime;
        /// <summary>
        /// When false, a complete bank does not raise the event, so labels reach the caller only
        /// through polling or the timeout.
        /// </summary>
        private bool m_autoSendCompletedBank;

        public BusLabelsFilter(int portRegular)
        {
            m_portRegular = portRegular;
            // Listeners are subscribed before the timer exists, but any V-Pot event that arrives
            // this early is ignored because the receiving flag is still false.
            CreateLabelDataAndVPotListeners();
            // Infinite due time and period, so the timer stays disarmed until ActivateReceive
            // calls StartTimer.
            m_checkerTimer = new Timer(TimerCallback, null, -1, -1);
        }

        public bool IsActive
        {
            get
            {
                lock (m_lock)
                {
                    return m_activelyReceivingLabels;
                }
            }
        }

        public bool ActivateReceive(LabelDestination filterDestination, LabelDestination defaultDestination, UpdateType updateType, HashSet<int> labelsToReceive, bool autoSendCompletedBank = true)
        {
            lock (m_lock)
            {
                // A second activation is refused until the current round ends by auto-send,
                // polling or timeout; a null set would throw on Count below.
                if (m_activelyReceivingLabels)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"{nameof(ActivateReceive)}: already receiving for port {m_portRegular}");
                    return false;
                }

                if (labelsToReceive.Count == 0)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"{nameof(ActivateReceive)}: called with an empty set of indices");
                    return false;
                }

                s_trace.TraceInformation($"{nameof(ActivateReceive)} called with label destination {filterDestination} indices: \"{labelsToReceive.AsString(false, false, " ")}\" {updateType} for port {m_portRegular}");

                m_updateType = updateType;
                m_autoSendCompletedBank = autoSendCompletedBank;
                m_activateStartTime = DateTime.Now;
                m_filterDestination = filterDestination;
                m_defaultDestination = defaultDestination;

                // Resets every channel's label and V-Pot state so nothing from a previous round
                // carries over; only regulars present in labelsToReceive count towards bank
                // completion.
                Initialise(labelsToReceive);

                // Sets the receiving flag and arms a one-shot timer, so the round ends after one
                // second at the latest.
                StartTimer(s_updateTimeout);

                return true;
            }
        }

        public bool TryGetWholeBankData(out List<string> labelData, bool checkForVPotUpdates)
        {
            lock (m_lock)
            {
                // Callers get an empty list, not null, whenever the method returns false.
                labelData = new List<string>();

                if (!m_activelyReceivingLabels)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, $"{nameof(TryGetWholeBankData)} not configured to receive labels for port {m_portRegular}.");
                    return false;
                }

                // With checkForVPotUpdates the bank counts as whole only in LabelsAndVPots mode
                // once every enabled V-Pot has reported; in LabelsOnly mode this path always
                // fails.
                bool wholeBank = checkForVPotUpdates && m_updateType == UpdateType.LabelsAndVPots && AllVPotsUpdated;
                // Without the V-Pot check, a single received label is enough; for example, labels
                // on 2 of 8 channels give 8 entries, 6 of them null.
                bool partialAvailable = !checkForVPotUpdates && m_vpotAndLabelData.Values.Any(v => v.LabelText != null);
                bool success = wholeBank || partialAvailable;

                if (success)
                {
                    s_trace.TraceInformation($"{nameof(TryGetWholeBankData)} returning labels...");
                    // Returns one entry per channel of the port, in dictionary enumeration order,
                    // including disabled channels and null for labels not received.
                    labelData = m_vpotAndLabelData.Values.Select(x => x.LabelText).ToList();
                }

                // Runs whether or not data was returned, so even a failed poll ends the round and
                // later labels are logged as errors.
                CancelTimer();

                return success;
            }
        }

        /// <summary>
        /// Returns true only when the label was stored for a channel that had none yet; an unknown
        /// chanRegular throws from the dictionary indexer.
        /// </summary>
        public bool OnTextLabelChanged(int chanRegular, string label)
        {
            bool fireNow = false;
            lock (m_lock)
            {
                if (m_activelyReceivingLabels)
                {
                    // Only the first label per channel is kept; a null label leaves the slot
                    // empty, so the channel still counts as not received.
                    if (m_vpotAndLabelData[chanRegular].LabelText == null)
                    {
                        s_trace.TraceEvent(TraceEventType.Information, 0, $"{nameof(OnTextLabelChanged)} updating chan {chanRegular} with {label} for port {m_portRegular}");
                        m_vpotAndLabelData[chanRegular].UpdateLabelText(label);
                        fireNow = true;
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, $"{nameof(OnTextLabelChanged)} cannot update label {chanRegular} twice for port {m_portRegular}");
                    }

                    // Runs even for a rejected duplicate, so a bank completed earlier but not yet
                    // delivered is still sent.
                    CheckForEndOfBank();
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"{nameof(OnTextLabelChanged)} not actively receiving for port {m_portRegular}!");
                }
            }
            return fireNow;
        }

        /// <summary>
        /// Called with m_lock held.
        /// </summary>
        private void CheckForEndOfBank()
        {
            // Only enabled channels are checked; with regulars {1, 3} enabled, a label on 1 does
            // nothing and the later label on 3 fires the event.
            if (m_vpotAndLabelData.Values.Where(v => v.UpdatesEnabled).All(d => d.LabelUpdated) && m_autoSendCompletedBank)
            {
                TimeSpan elapsed = DateTime.Now - m_activateStartTime;
                s_trace.TraceEvent(TraceEventType.Information, 0, $"{nameof(CheckForEndOfBank)} got a whole or partial bank, took {elapsed.Milliseconds}ms");
                // The event is raised while m_lock is held, so handlers run inside the lock;
                // CancelTimer then ends the round.
                FireLabelReceiveEvent();
                CancelTimer();
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, $"{nameof(CheckForEndOfBank)} called, no complete bank for auto-send yet.");
            }
        }

        private void OnVPotValueChanged(object sender, EventArgs e)
        {
            lock (m_lock)
            {
                // V-Pot changes matter only during a round that was activated with LabelsAndVPots.
                if (m_activelyReceivingLabels && m_updateType == UpdateType.LabelsAndVPots)
                {
                    if (sender is EventAssignerControl control)
                    {
                        int channel = control.Regular;
                        bool noVPotsReceivedYet = m_vpotAndLabelData.Values.All(x => !x.VPotUpdated);
                        bool thisVPotAlreadyReceived = m_vpotAndLabelData[channel].VPotUpdated;
                        // Checks every lower channel, disabled ones included, so V-Pot updates are
                        // accepted strictly in ascending channel order.
                        bool aVPotUpdateForThisBankHeldOver = m_vpotAndLabelData.Values.Where(i => i.Regular < channel).All(x => x.VPotUpdated) && !thisVPotAlreadyReceived;

                        // The first update of a round must come from the lowest channel of the
                        // port; for channels 1 to 8, an update on 1 starts the sequence, an update
                        // on 2 is accepted only after 1, and one on 5 before 2 to 4 is dropped as
                        // out of order.
                        if (noVPotsReceivedYet && channel == LowestLabelRegular)
                        {
                            s_trace.TraceEvent(TraceEventType.Information, 0, $"{nameof(OnVPotValueChanged)} first V-Pot update...");
                            m_vpotAndLabelData[channel].UpdateVPot();
                        }
                        else if (aVPotUpdateForThisBankHeldOver)
                        {
                            s_trace.TraceEvent(TraceEventType.Information, 0, $"{nameof(OnVPotValueChanged)} update from V-Pot {channel}.");
                            m_vpotAndLabelData[channel].UpdateVPot();
                            if (AllVPotsUpdated)
                            {
                                s_trace.TraceEvent(TraceEventType.Information, 0, $"{nameof(OnVPotValueChanged)} all V-Pots in bank are now updated.");
                            }
                            // A V-Pot update can complete a bank whose labels all arrived earlier,
                            // so auto-send is checked here too.
                            CheckForEndOfBank();
                        }
                        else if (thisVPotAlreadyReceived)
                        {
                            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"{nameof(OnVPotValueChanged)} V-Pot was already received at chan {channel}");
                        }
                        else
                        {
                            s_trace.TraceEvent(TraceEventType.Information, 0, $"{nameof(OnVPotValueChanged)} out-of-order V-Pot receive at chan {channel}.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Enables exactly the entries whose regular is in the set; regulars in the set that are
        /// not channels of this port are ignored.
        /// </summary>
        private void Initialise(HashSet<int> labelIndicesToReceive)
        {
            foreach (VPotAndLabelData vPotAndLabelData in m_vpotAndLabelData.Values)
            {
                vPotAndLabelData.Initialise(labelIndicesToReceive.Contains(vPotAndLabelData.Regular));
            }
        }
        /// <summary>
        /// True when no channel is enabled, because All over an empty sequence is true; the lock is
        /// re-entrant, so callers that already hold it do not block.
        /// </summary>
        private bool AllVPotsUpdated
        {
            get
            {
                lock (m_lock)
                {
                    return m_vpotAndLabelData.Values.Where(v => v.UpdatesEnabled).All(v => v.VPotUpdated);
                }
            }
        }

        /// <summary>
        /// Smallest channel regular of the port, not of the enabled set; Min throws if the port has
        /// no channels.
        /// </summary>
        private int LowestLabelRegular => m_vpotAndLabelData.Keys.Min();
        
        /// <summary>
        /// Changes the receiving flag, so callers hold m_lock.
        /// </summary>
        private void StartTimer(TimeSpan dueTime)
        {
            m_activelyReceivingLabels = true;
            // A period of -1 makes the timer one-shot.
            m_checkerTimer.Change(dueTime, TimeSpan.FromMilliseconds(-1));
        }

        private void CancelTimer()
        {
            m_activelyReceivingLabels = false;
            m_checkerTimer.Change(TimeSpan.FromMilliseconds(-1), TimeSpan.FromMilliseconds(-1));
        }

        /// <summary>
        /// Runs on a thread-pool thread when a round outlives s_updateTimeout; it delivers a
        /// partial bank, or only logs an error if no label arrived.
        /// </summary>
        private void TimerCallback(object dummy)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("BusLablesFilter.TimerCallback");
                lock (m_lock)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, $"{nameof(TimerCallback)} called due to slow receipt of expected labels for port {m_portRegular}");
                    FireLabelReceiveEvent();
                    // The one-shot timer has already fired, so clearing the flag is enough to end
                    // the round.
                    m_activelyReceivingLabels = false;
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"{nameof(TimerCallback)} failed with {e}");
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    // Rethrows only when the process is configured to terminate on unhandled
                    // exceptions; otherwise the failure is only logged.
                    throw;
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        private void FireLabelReceiveEvent()
        {
            // The event is raised only if at least one channel has a label; an all-empty bank is
            // logged and dropped.
            if (m_vpotAndLabelData.Values.Any(x => x.LabelText != null))
            {
                // The array has one slot per channel of the port, with null for channels that sent
                // no label.
                OnBankLabelsReceived?.Invoke(this, new TextLabelsCacheEventArgs(m_vpotAndLabelData.Values.Select(val => val.LabelText).ToArray(), DetermineCallbackDestination()));
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"{nameof(FireLabelReceiveEvent)} called, but no updated labels for port {m_portRegular}");
            }
        }

        private LabelDestination DetermineCallbackDestination()
        {
            // LabelsOnly always goes to the filter destination; LabelsAndVPots goes there only
            // when every enabled V-Pot reported, otherwise to the default destination.
            LabelDestination destination = m_updateType == UpdateType.LabelsOnly
                                               ? m_filterDestination
                                               : (AllVPotsUpdated ? m_filterDestination : m_defaultDestination);
            s_trace.TraceEvent(TraceEventType.Information, 0, $"{nameof(DetermineCallbackDestination)} sending labels to {destination} for port {m_portRegular}");
            return destination;
        }
        /// <summary>
        /// Per-channel state for one round: whether this channel counts (UpdatesEnabled), its first
        /// received label and whether its V-Pot reported; Initialise resets all three.
        /// </summary>
        private class VPotAndLabelData
        {
            public VPotAndLabelData(int regular) => Regular = regular;

            public int Regular { get; }
            public bool VPotUpdated { get; private set; }
            public string LabelText { get; private set; }
            public bool UpdatesEnabled { get; private set; }

            public void UpdateLabelText(string text) => LabelText = text;
            public void UpdateVPot() => VPotUpdated = true;
            
            public bool ChangedFromInitialData => LabelUpdated || VPotUpdated;
            /// <summary>
            /// A label counts as received only when it is non-null.
            /// </summary>
            public bool LabelUpdated => LabelText != null;

            public void Initialise(bool enableUpdates)
            {
                VPotUpdated = false;
                LabelText = null;
                UpdatesEnabled = enableUpdates;
            }
        }

        private void CreateLabelDataAndVPotListeners()
        {
            // Adding a duplicate regular from this list would make Dictionary.Add throw.
            foreach (int chanRegular in RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(m_portRegular))
            {
                m_vpotAndLabelData.Add(chanRegular, new VPotAndLabelData(chanRegular));
                EventAssignerControl otherVPotLedsScribbleValues = new EventAssignerControl("LabelRedirect.VPotLeds",
                                                                                            Regularity.Daw.DefaultClientGroup.LabelRedirect.VPotLeds.Regularity,
                                                                                            chanRegular,
                                                                                            0);
                // Each channel's V-Pot LED display change is routed to OnVPotValueChanged, and the
                // sender's Regular identifies the channel.
                otherVPotLedsScribbleValues.DisplayChanged += OnVPotValueChanged;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the timer is released; the V-Pot control subscriptions are left in place.
                m_checkerTimer.Dispose();
            }
        }
    }
}
