/*
 * Runs the controller side of the MCU connection handshake on a timer thread.
 * ReceivedSysExConnectionMessage stores the last valid connection message id, its payload and its
 * arrival time under m_lock, then kicks the poll timer. CheckForDawReplies acts on that message:
 * it answers a device query with a connection query, or marks the link authenticated when a
 * connection reply arrives within 300 ms of the last send; with no new message it re-sends the
 * query once a second. The timer runs only after StartConnectionHandshaking and while processing
 * is Active, and stops repeating once authenticated.
 */
using System;
using System.Diagnostics;
using System.Threading;
using PRIRORA.MidiUtilsLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControl
{
    internal class McuConnectionManager : DawControlProtocolConnectionManager, IDisposable
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(McuConnectionManager), SourceLevels.Information);

        public enum State
        {
            Disabled,
            Active
        }

        private const int OneSecPollIntervalMs = 1000;
        /// <summary>
        /// Window, in TickCount64 milliseconds, between our latest send and the DAW's reply for
        /// that reply to be accepted.
        /// </summary>
        private const int ReplyTimeoutMs = 300;

        private readonly object m_lock = new object();
        private Timer m_pollingTimer;
        private State m_connectionState;
        /// <summary>
        /// Id of the last DAW connection message not yet handled; 0xff is the idle value it starts
        /// with and gets back after each poll that handles a message.
        /// </summary>
        private byte m_lastDawMessageId = 0xff;
        private byte[] m_lastDawMessagePayload;
        private ulong m_lastSendTicks;
        private ulong m_lastReplyTicks;
        private bool m_authenticatedOk;
        /// <summary>
        /// True until StartConnectionHandshaking is called; while set, the timer stays parked even
        /// if processing is Active.
        /// </summary>
        private bool m_waitingToStart;

        public event EventHandler ProcessingStateChanged;

        public McuConnectionManager(IDawControlInterface controller)
        {
            Controller = controller;

            // Mackie-compatible DAWs don't seem to issue a hello message from the controller or the DAW, we just have to do a query/response.
            // Also it doesn't appear we can just connect to the Mackie ports while the DAW is already running since the queries will not be triggered, reconnecting devices does appear to work.

            m_waitingToStart = true;

            // Due time and period of int.MaxValue ms keep the timer parked until
            // SetTimerPollingIntervalFromConnectionState reschedules it.
            m_pollingTimer = new Timer(CheckForDawReplies, null, int.MaxValue, int.MaxValue);
        }

        public override void StartConnectionHandshaking()
        {
            m_waitingToStart = false;
            // With the waiting flag cleared, an Active manager gets due time 0 and a one-second
            // period, so polling starts at once.
            SetTimerPollingIntervalFromConnectionState();
        }

        public override bool ShouldProcessHandshakeMessages 
        { 
            get
            {
                lock (m_lock)
                {
                    return m_connectionState != State.Disabled;
                }
            }
            set
            {
                // After Dispose the setter is ignored, so a disposed manager sees no state change,
                // timer change or event.
                if (!Disposed)
                    SetConnectionProcessingState(value ? State.Active : State.Disabled);
            }
        }

        public bool AuthenticatedOk
        { 
            get
            {
                lock (m_lock)
                {
                    return m_authenticatedOk;
                }
            }
            private set
            {
                lock (m_lock)
                {
                    m_authenticatedOk = value;
                }
            }
        }

        /// <summary>
        /// Messages are dropped while Disabled; a message whose id is not a valid connection id is
        /// only logged and leaves the stored message as it was.
        /// </summary>
        public override void ReceivedSysExConnectionMessage(byte[] data)
        {
            lock (m_lock)
            {
                // The getter takes m_lock again, which works because Monitor locks are re-entrant.
                if (!ShouldProcessHandshakeMessages)
                    return;

                byte id = McuSysExUtils.GetMcuSysExMessageId(data);
                if (McuSysExUtils.IsValidConnectionMessageId(id))
                {
                    m_lastDawMessageId = id;
                    m_lastDawMessagePayload = McuSysExUtils.GetMcuSysExDataPayload(data);
                    m_lastReplyTicks = EnvironmentEx.TickCount64;

                    // Due time 0 makes the timer thread handle this message right away instead of
                    // at the next one-second tick, provided handshaking has started and is Active.
                    SetTimerPollingIntervalFromConnectionState();
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, $"Bad sysEx message type {id} received.");
                }
            }
        }

        /// <summary>
        /// Timer callback: it returns early after Dispose, during shutdown or before a MIDI handler
        /// exists, and does all handshake work under m_lock so it cannot interleave with
        /// ReceivedSysExConnectionMessage.
        /// </summary>
        private void CheckForDawReplies(object o)
        {
            try
            {
                MidiHandler midiHandler = Controller.DawProtocolHandler.MidiHandler;
                if (Disposed || LifetimeManagement.ApplicationHasBegunShuttingDown)
                    return;

                if (midiHandler == null)
                    return;

                var index = midiHandler.MidiPort.Index;
                ThreadManager.AddAndSetDebugName($"MCU Connection Manager thread port {index}");

                lock (m_lock)
                {
                    if (McuSysExUtils.IsValidConnectionMessageId(m_lastDawMessageId))
                    {
                        // Id 0 is answered with a ConnectionQuery, and the send restarts the 300
                        // ms reply window.
                        if (m_lastDawMessageId == 0)
                        {
                            s_trace.TraceEvent(TraceEventType.Information, 0, "CheckForDawReplies got device query from DAW - sending connection challenge message.");
                            SendConnectionMessageToDaw(DawControlMessage.ConnectionQuery);
                        }

                        // Both tick values are ulong: a send at 1000 and a reply at 1200 give 200
                        // and pass, while a reply recorded before the latest send wraps the
                        // subtraction to a huge value, so neither OK nor error is sent.
                        if (!AuthenticatedOk && m_lastDawMessageId == 2)
                        {
                            // Once we get a "connection reply" from the DAW, the MCU docs says we need to reply within
                            // 300ms with a "challenge".
                            if ((m_lastReplyTicks - m_lastSendTicks) < ReplyTimeoutMs)
                            {
                                if (ChallengeResponseValid())
                                {
                                    AuthenticatedOk = true;
                                    s_trace.TraceEvent(TraceEventType.Information, 0, "CheckForDawReplies got authenticated reply from DAW.");
                                    SendConnectionMessageToDaw(DawControlMessage.QueryResponseOk);
                                    SetTimerPollingIntervalFromConnectionState(); // Turns polling off if we've authenticated OK.
                                }
                                else
                                {
                                    s_trace.TraceEvent(TraceEventType.Warning, 0, "CheckForDawReplies got bad reply from DAW.");
                                    SendConnectionMessageToDaw(DawControlMessage.QueryResponseError);
                                }
                            }
                        }

                        // 0xff matches neither 0 nor 2, so the message just handled is not acted
                        // on again at the next tick.
                        m_lastDawMessageId = 0xff;
                    }
                    else
                    {
                        // No new message since the last tick, so keep asking the DAW once per
                        // period until it answers.
                        s_trace.TraceEvent(TraceEventType.Verbose, 0, "CheckForDawReplies sending connection challenge message.");
                        SendConnectionMessageToDaw(DawControlMessage.ConnectionQuery);
                    }
                }
            }
            catch (Exception ex) // the thread goes away quietly if we don't do this, make sure we didn't already get disconnected and re-connect
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Unhandled exception in CheckForDawReplies: {0}", ex);
                // Rethrows only when the process is set to end on unhandled exceptions; otherwise
                // the error is logged and the timer keeps firing.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
            finally
            {
                // Runs on every exit, including the early returns taken before the debug name was
                // set.
                ThreadManager.ClearDebugName();
            }
        }

        private bool ChallengeResponseValid()
        {
            return true;
        }

        /// <summary>
        /// Callers hold m_lock; the send time is taken before sending, so the reply window counts
        /// from when the query left.
        /// </summary>
        private void SendConnectionMessageToDaw(DawControlMessage message)
        {
            m_lastSendTicks = EnvironmentEx.TickCount64;

            Controller.DawProtocolHandler.SendMessageToDaw(DawControlChannel.Handshaking, message, null);
        }

        private void SetConnectionProcessingState(State newState)
        {
            lock (m_lock)
            {
                // Setting the same state again does nothing: no timer change and no
                // ProcessingStateChanged event.
                if (m_connectionState != newState)
                {
                    m_connectionState = newState;
                    if (m_connectionState == State.Active)
                    {
                        // Entering Active clears authentication, so the handshake starts over and
                        // one-second polling resumes.
                        AuthenticatedOk = false;
                    }

                    SetTimerPollingIntervalFromConnectionState();
                    OnProcessingStateChanged();
                }
            }
        }

        /// <summary>
        /// DueTime still returns 0 once authenticated, so a call made then schedules one more
        /// immediate callback; only the repeat is dropped. The null-conditional call does nothing
        /// after Dispose has nulled the timer.
        /// </summary>
        private void SetTimerPollingIntervalFromConnectionState()
        {
            // Start polling - immediately once a second, or stop repeating in case we've already authenticated from the DAW.
            m_pollingTimer?.Change(DueTime(), PeriodMs());

            int PeriodMs()
            {
                if (m_waitingToStart || m_connectionState == State.Disabled)
                    return int.MaxValue;
                return AuthenticatedOk ? int.MaxValue : OneSecPollIntervalMs;
            }

            int DueTime()
            {
                if (m_waitingToStart || m_connectionState == State.Disabled)
                    return int.MaxValue;
                return 0;
            }
        }

        private void OnProcessingStateChanged()
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, $"Processing State changed to {m_connectionState}");
            ProcessingStateChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool Disposed { get; set; }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The field is nulled before disposing, so later rescheduling calls skip the
                // timer.
                var pollingTimer = m_pollingTimer;
                m_pollingTimer = null;
                pollingTimer.Dispose();
                Disposed = true;
            }
        }
    }
}
