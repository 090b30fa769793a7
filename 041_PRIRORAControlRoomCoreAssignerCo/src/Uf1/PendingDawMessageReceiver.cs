namespace PRIRORA.ControlRoomCore.AssignerConfig.Uf1
{
    using AssignerLib;
    using NetworkTypes;
    using Severity;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using UtilsLib;

    /// <summary>
    /// Base class for a message sent to the DAW.
    /// </summary>
    public abstract class DawMessage
    {
    }

    /// <summary>
    /// Message to command DAW to change selection.
    /// </summary>
    public class SelectionDawMessage : DawMessage
    {
        public SelectionDawMessage(int chanRegular)
        {
            ChanRegular = chanRegular;
        }
        public int ChanRegular { get; }

        public override string ToString()
        {
            return "Sel " + ChanRegular;
        }
    }

    /// <summary>
    /// A message to command DAW to change banking.
    /// The expected outcome is that the currently selected channels will be augmented.
    /// i.e. if 1 is selected and the control surface is in the 1-8 bank, the DAW will  change 1 to channel 9.
    /// </summary>
    public class BankDawMessage : DawMessage
    {
        public BankDawMessage(bool isBankUp, IReadOnlyList<int> curDawSelections)
        {
            BankUp = isBankUp;
            CurrentDawSelections = curDawSelections;
            NewDawSelections = new List<int>();
        }

        public bool BankUp { get; }
        public IReadOnlyList<int> CurrentDawSelections { get; }
        public IReadOnlyList<int> NewDawSelections { get; private set; }

        /// <summary>
        /// Compares in order, so the same channels in another order count as a change; the
        /// publisher sorts lists before they arrive here.
        /// </summary>
        public bool SelectionChangeDetected => !CurrentDawSelections.SequenceEqual(NewDawSelections);

        public void SetNewDawSelections(IReadOnlyList<int> newDawSelections)
        {
            // Copies the list so later changes to the caller's list do not alter the recorded
            // outcome.
            NewDawSelections = new List<int>(newDawSelections);
        }
        public override string ToString() { return (BankUp ? "Bank Up" : "Bank Down") + " " + CurrentDawSelections.AsString(); }
    }

    /// <summary>
    /// Arguments for PendingDawMessageFeedbackReceived event
    /// </summary>
    public class PendingDawMessageEventArgs : EventArgs
    {
        public PendingDawMessageEventArgs(DawMessage message)
        {
            Message = message;
        }

        /// <summary>
        /// Get the DAW message the event is about
        /// </summary>
        public DawMessage Message { get; }
    }

    /// <summary>
    /// Arguments for DawSelectedChannelsListPublisher event
    /// </summary>
    public class SelectedChansEventArgs : EventArgs
    {
        public SelectedChansEventArgs(IReadOnlyList<int> newSelChanList)
        {
            SelChanList = newSelChanList;
        }

        /// <summary>
        /// Get the selected chans that have been sent from DAW
        /// </summary>
        public IReadOnlyList<int> SelChanList { get; }
    }

    /// <summary>
    /// Object to publish changes to the currently selected channels
    /// </summary>
    public class DawSelectedChannelsListPublisher
    {
        /// <summary>
        /// Event that gets raised when the DAW sends an updated list of selected channels
        /// </summary>
        public event EventHandler<SelectedChansEventArgs> SelectedChansChanged;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="daw">The daw number.</param>
        /// <param name="receivesSelectedChannels">An interface to monitor changes to the DAW selected channels.</param>
        public DawSelectedChannelsListPublisher(int daw, IReceivesSelectedChannels receivesSelectedChannels)
        {
            m_dawRegular = daw;
            m_receivesSelectedChannels = receivesSelectedChannels;
            var selChangeFunc = new EventAssignerControl("PendingDawMessageReceiveSelChange", AssignerRegularity.Daw, m_dawRegular, 0);

            selChangeFunc.DisplayChanged += SelectionChangeCtrlOnDisplayChanged;
            Assigner.TheAssigner.AssignById(selChangeFunc.Id, new FunctionId("PerDawSelectedDawChannels", AssignerRegularity.Daw, m_dawRegular, 0));
        }

        /// <summary>
        /// Function triggered by "PerDawSelectedDawChannels" assigned control.
        /// We know what the output of this function is when the DAW sends its selected channels list because the
        /// output script decorates the response with the DAW number.
        /// </summary>
        private void SelectionChangeCtrlOnDisplayChanged(object sender, ValueEventArgs e)
        {
            if (e is IntListValueEventArgs selectionChangeValueEventArgs)
            {
                // Sorting lets the order-sensitive comparison treat the same set as unchanged
                // whatever order the DAW sends.
                var newSelectedChannels = selectionChangeValueEventArgs.IntListValue.OrderBy((sel) => sel).ToList();
                if (!m_selectedChannels.SequenceEqual(newSelectedChannels))
                {
                    // Listeners are told before the stored list is replaced; a handler that reads
                    // this object still sees the old list.
                    m_receivesSelectedChannels?.SelectedChannelsChanged(newSelectedChannels);
                    SelectedChansChanged?.Invoke(this, new SelectedChansEventArgs(newSelectedChannels));
                    m_selectedChannels = newSelectedChannels;
                }
            }
            else
            {
                PriroraAssert.Fail("DawSelectedChannelsReceiver Bad display type: " + e.GetType());
            }
        }

        private readonly int m_dawRegular;
        private readonly IReceivesSelectedChannels m_receivesSelectedChannels;
        private IReadOnlyList<int> m_selectedChannels = new List<int>();
    }

    /// <summary>
    /// Used to wait for an expected message in from the DAW.
    /// The current implementation has no kind of message queue for outgoing commands.
    /// Any DAW messages will be added to the current pending message and send to the DAW.
    /// The response to the message can then be caught with this class.
    /// At the moment this only waits for responses to single selections.
    /// This is because:
    /// 1) these will be the most visible to users and
    /// 2) responses to changing channels in the DAW banking are more complicated
    ///     since the result of a bank operation depends on what channels were selected before the operation.
    /// </summary>
    public class PendingDawMessageReceiver : IDisposable
    {
        /// <summary>
        /// Normal timeout for a pending message; bank responses that first report an empty
        /// selection get the shorter timeout instead.
        /// </summary>
        private const int ReceiveFeedbackMsDelay = 500;
        private const int ReceiveFeedbackNoSelectionDelay = 200;
        private const int ReceiveFeedbackShortMsDelay = 100;

        /// <summary>
        /// Event that gets raised when the DAW sends a selection that matches the pending message
        /// </summary>
        public event EventHandler<PendingDawMessageEventArgs> PendingDawMessageFeedbackReceived;

        /// <summary>
        /// Event that gets raised when the pending dawMessage has been cleared due to the timer expiring
        /// </summary>
        public event EventHandler<PendingDawMessageEventArgs> PendingDawMessageFeedbackTimedOut;

        public PendingDawMessageReceiver(int dawRegular, DawSelectedChannelsListPublisher selectedChannelsListPublisher)
        {
            m_dawRegular = dawRegular;
            m_eventWaitTimer = new Timer(DawEventWaitCallback);
            selectedChannelsListPublisher.SelectedChansChanged += SelectionChangeCtrlOnDisplayChanged;
        }

        public bool PendingSelectionOrBankMessage()
        {
            lock (m_lock)
            {
                return m_pendingMessage != null;
            }
        }

        /// <summary>
        /// Function triggered by "PerDawSelectedDawChannels" assigned control.
        /// We know what the output of this function is when the DAW sends its selected channels list because the
        /// output script decorates the response with the DAW number.
        /// </summary>
        private void SelectionChangeCtrlOnDisplayChanged(object sender, SelectedChansEventArgs e)
        {
            var newSelectedChannels = e.SelChanList;
            DawMessage messageReceived = null;

            lock (m_lock)
            {
                // An empty selection arriving within 200 ms of sending is taken as the transient
                // clear a DAW sends before the real selection.
                bool transientEmptySelection = (newSelectedChannels.Count == 0) && m_stopwatch.ElapsedMilliseconds < ReceiveFeedbackNoSelectionDelay;

                // Identical repeats are ignored; every change is recorded, pending message or not.
                if (!m_lastDawSelectionChanList.SequenceEqual(newSelectedChannels))
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, "SelectionChangeCtrlOnDisplayChanged old=[" + m_lastDawSelectionChanList.AsString() + "] new=[" + newSelectedChannels.AsString() + "]");
                    if (m_pendingMessage != null)
                    {
                        if (m_pendingMessage is SelectionDawMessage selChan)
                        {
                            if (transientEmptySelection)
                            {
                                // Don't clear the pending message until the next message actually comes in.
                                s_trace.TraceEvent(TraceEventType.Verbose, "SelectionChangeCtrlOnDisplayChanged got zero selection for " + m_pendingMessage);
                            }
                            else if ((newSelectedChannels.Count == 1) && (newSelectedChannels[0] == selChan.ChanRegular))
                            {
                                messageReceived = m_pendingMessage;
                            }
                        }

                        if (m_pendingMessage is BankDawMessage banking)
                        {
                            // Bank responses are matched only when exactly one channel was
                            // selected; otherwise the message just times out.
                            if (banking.CurrentDawSelections.Count == 1)
                            {
                                if (transientEmptySelection)
                                {
                                    // don't wait as long for a zero selection as they aren't meaningful
                                    // and responses to banking generate them prior to the expected selection change
                                    m_eventWaitTimer.Change(ReceiveFeedbackShortMsDelay, Timeout.Infinite);
                                }
                                else if (!newSelectedChannels.Contains(banking.CurrentDawSelections[0]))
                                {
                                    // There is a selection change and it is different from the previous selection
                                    messageReceived = m_pendingMessage;
                                    // Records the outcome before the event is raised so handlers
                                    // can read it.
                                    banking.SetNewDawSelections(newSelectedChannels);
                                }
                            }
                        }
                    }

                    // Save the last selection so there is a point of comparison
                    m_lastDawSelectionChanList = newSelectedChannels;
                }
            }

            // Need to clear the pending message outside of the lock because it raises an event and the handler will want to lock anyway
            if (messageReceived != null)
            {
                // By now another thread may have replaced or cleared m_pendingMessage, so this
                // trace may not name the received message.
                s_trace.TraceEvent(TraceEventType.Verbose, "SelectionChangeCtrlOnDisplayChanged got the selection change for " + m_pendingMessage);
                PendingDawMessageFeedbackReceived?.Invoke(this, new PendingDawMessageEventArgs(messageReceived));
                // The event runs before clearing; the reference check in ClearPendingMessage stops
                // a message set by a handler from being cleared.
                ClearPendingMessage(messageReceived);
            }
        }

        public IReadOnlyList<int> CurrentDawSelections
        {
            get
            {
                lock (m_lock)
                {
                    // Returns a copy so callers cannot see later updates or alter the stored list.
                    return new List<int>(m_lastDawSelectionChanList);
                }
            }
        }

        /// <summary>
        /// Replaces any pending message without notifying anyone about the old one, and restarts
        /// both the timeout and the stopwatch.
        /// </summary>
        public void SetPendingMessage(DawMessage message)
        {
            lock (m_lock)
            {
                if (m_pendingMessage != null)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, string.Format("SetPendingMessage to {0} from old message {1}", message, m_pendingMessage));
                }
                m_pendingMessage = message;
                m_eventWaitTimer.Change(ReceiveFeedbackMsDelay, Timeout.Infinite);
                m_stopwatch.Reset();
                m_stopwatch.Start();
            }
        }

        private void ClearPendingMessage(DawMessage message)
        {
            lock (m_lock)
            {
                // Clears only if the given message is still the pending one, so a late or
                // timed-out reply cannot cancel a newer message.
                if (ReferenceEquals(m_pendingMessage, message) && m_pendingMessage != null)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, "ClearPendingMessage clearing message " + m_pendingMessage);
                    m_pendingMessage = null;
                    m_eventWaitTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    m_stopwatch.Stop();
                }
            }
        }
        #region DawEventTimer

        /// <summary>
        /// Runs on a thread pool thread. On timeout a bank message records whatever selection was
        /// last seen as its outcome.
        /// </summary>
        private void DawEventWaitCallback(object o)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("DawEventWaitCallback " + m_dawRegular);
                DawMessage timedOutMessage = null;
                lock (m_lock)
                {
                    timedOutMessage = m_pendingMessage;

                    if (m_pendingMessage is BankDawMessage banking)
                    {
                        banking.SetNewDawSelections(m_lastDawSelectionChanList);
                    }

                    s_trace.TraceEvent(TraceEventType.Verbose, "DawEventWaitCallback clearing pending message " + m_pendingMessage);
                    // The lock is reentrant on the same thread, so clearing here under the held
                    // lock works; the event itself is raised after the lock is released.
                    ClearPendingMessage(timedOutMessage);
                }

                if (timedOutMessage != null)
                {
                    // A null message means it was already received or cleared before the timer
                    // fired, so no timeout is reported.
                    PendingDawMessageFeedbackTimedOut?.Invoke(this, new PendingDawMessageEventArgs(timedOutMessage));
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, "DawEventWaitCallback threw " + e);
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    // Rethrowing on a timer thread ends the process, so this is done only when
                    // that is configured.
                    throw;
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }
        #endregion

        #region IDisposable
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
            {
                m_eventWaitTimer?.Dispose();
                m_eventWaitTimer = null;
            }
        }
        #endregion

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PendingDawMessageReceiver", SourceLevels.Information);

        private readonly object m_lock = new object();
        private readonly int m_dawRegular;

        private DawMessage m_pendingMessage;
        private IReadOnlyList<int> m_lastDawSelectionChanList = new List<int>();

        private Timer m_eventWaitTimer;
        private readonly Stopwatch m_stopwatch = new Stopwatch();
    }

}
