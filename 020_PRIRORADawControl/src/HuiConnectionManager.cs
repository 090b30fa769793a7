/*
 * Tracks whether the HUI link to the DAW is alive from the time the last active sense message
 * arrived, and keeps a heartbeat going on a background polling thread. ReceivedActiveSense records
 * each arrival, and in passive mode it echoes the message straight back. CheckerTask compares the
 * time since that arrival with the timeouts, flips the connection state and, in active mode, sends
 * active sense on each poll. StartConnectionHandshaking must be called to start the thread, and
 * setting Disposed ends the loop. The arrival time is shared between the thread that calls
 * ReceivedActiveSense and the checker thread.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Threading;
using PRIRORA.MidiUtilsLib;
using PRIRORA.Severity;
using PRIRORA.DawControl;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControl
{
    /// <summary>
    /// Interface to the useful handshake messages that comes from HUI and needs to be sent back.
    /// Provides 'Active Sense' mechanism, although
    /// it's been implemented in a slightly different way to request / halt messages (!).
    /// </summary>
    internal class HuiConnectionManager :
        DawControlProtocolConnectionManager,
        IDisposable
    {
        /// <summary>
        /// ActiveHeartbeat means the checker sends active sense on every poll while the link is up;
        /// PassiveHeartbeat means this side only replies to each received message.
        /// </summary>
        public enum DawControlMode
        {
            ActiveHeartbeat,
            PassiveHeartbeat,
        }

        /// <summary>
        /// Milliseconds of silence after which a live link is declared dead, compared with
        /// TimeSinceLastReceived.
        /// </summary>
        private const int LinkTimeout = 8000;
        /// <summary>
        /// Used only while the mode is unknown (null), to time the probe in CheckerTask.
        /// </summary>
        private const int ReplyTimeout = 500;
        private const int SecondReplyTimeout = 4000;
        /// <summary>
        /// Pause at the end of each loop pass, so active mode sends roughly every 250 ms.
        /// </summary>
        private const int PollInterval = 250;

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(
            "HuiConnectionManager", SourceLevels.Error);

        private static readonly DawControlValue s_activeSenseDawControlValue = new IntDawControlValue(0);

        /// <summary>
        /// Environment.TickCount of the last received active sense. It starts at 0, so the link
        /// reads as dead until a message arrives, unless the system has been up less than 8000 ms.
        /// </summary>
        private int m_lastReceived;
        /// <summary>
        /// Null means the heartbeat direction is unknown and CheckerTask probes for it.
        /// </summary>
        private DawControlMode? m_mode;
        private DawControlMode? m_desiredMode;
        private bool m_connectionAlive;
        /// <summary>
        /// When false the checker loop skips all link checks but keeps polling.
        /// </summary>
        private bool m_processingEnabled = true;
        private readonly Thread m_checkerTaskThread;
        /// <summary>
        /// Captured lazily by CheckForValidMidiHandler; null until the protocol handler exposes
        /// one.
        /// </summary>
        private MidiHandler m_midiHandler;

        /// <summary>
        /// Picks the heartbeat mode from the product family and builds the checker thread without
        /// starting it.
        /// </summary>
        public HuiConnectionManager(
            IDawControlInterface controller)
        {
            Controller = controller;

            m_connectionAlive = false;

            if (Options.Options.IsBroadcastFamily ||
                Options.Options.IsLiveFamily)
            {
                // Broadcast / Live expected to use 'active' mode
                m_desiredMode = DawControlMode.ActiveHeartbeat;
            }
            else if (Options.Options.IsControlRoomCoreFamily)
            {
                // CR / Core seems to be using it backwards
                m_desiredMode = DawControlMode.PassiveHeartbeat;
            }
            else
            {
                // Unknown families fall back to passive mode after the assert.
                PriroraAssert.Fail("HuiConnectionManager: Desired heartbeat mode must be specified for product family");
                m_desiredMode = DawControlMode.PassiveHeartbeat;
            }

            m_mode = m_desiredMode;

            m_checkerTaskThread = new Thread(CheckerTask)
            {
                IsBackground = true, // So that it ends when the general application LifetimeManagement.ApplicationShuttingDown
            };
            ThreadManager.Add(m_checkerTaskThread);
        }

        /// <summary>
        /// Reports the link offline (DawOffline LED on) before the thread runs. Call it only once,
        /// because starting a running thread throws ThreadStateException.
        /// </summary>
        public override void StartConnectionHandshaking()
        {
            SetConnectionState(false);
            m_checkerTaskThread.Start();
        }

        public override bool ShouldProcessHandshakeMessages
        {
            get
            {
                return m_processingEnabled;
            }

            set
            {
                // After disposal the value is frozen.
                if (!Disposed)
                {
                    m_processingEnabled = value;
                }
            }
        }

        /// <summary>
        /// Used only in trace text, and shows "?" until a MIDI handler has been captured.
        /// </summary>
        private string PortIndexString
        {
            get
            {
                if (m_midiHandler is null)
                {
                    return "?";
                }
                else
                {
                    return m_midiHandler.MidiPort.Index.ToString(CultureInfo.CurrentCulture);
                }
            }
        }

        /// <summary>
        /// Polling loop that decides link state and heartbeat direction. Each pass does nothing
        /// until a MIDI handler exists and processing is enabled.
        /// </summary>
        public void CheckerTask()
        {
            try
            {
                ThreadManager.Add((string)null);

                // Exit is only checked between passes, so a probe can delay it by up to about 4.75
                // s.
                while (!Disposed && !LifetimeManagement.ApplicationHasBegunShuttingDown)
                {
                    if (CheckForValidMidiHandler() && m_processingEnabled)
                    {
                        if (m_connectionAlive)
                        {
                            if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                            {
                                s_trace.TraceEvent(TraceEventType.Verbose, 0,
                                    "CheckerTask: Port {0} link currently active", PortIndexString);
                            }
                            // For example, a last arrival 9000 ms ago is over 8000, so the link
                            // goes offline.
                            if (TimeSinceLastReceived() > LinkTimeout)
                            {
                                SetConnectionState(false);
                                if (m_desiredMode is null)
                                {
                                    SetMode(null);
                                }
                            }
                            else if (m_mode == DawControlMode.ActiveHeartbeat)
                            {
                                SendActiveSense();
                            }
                        }
                        else
                        {
                            if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                            {
                                s_trace.TraceEvent(TraceEventType.Verbose, 0,
                                    "CheckerTask: Port {0} link currently dead", PortIndexString);
                            }
                            // The link is dead but a message arrived within 8000 ms, so it comes
                            // back online.
                            if (TimeSinceLastReceived() < LinkTimeout)
                            {
                                SetConnectionState(true);
                                // The first arrival while the mode is unknown means the DAW is
                                // sending on its own, so this side becomes passive and answers at
                                // once.
                                if (!m_mode.HasValue)
                                {
                                    SetMode(DawControlMode.PassiveHeartbeat);
                                    SendActiveSense();
                                }
                                else if (m_mode == DawControlMode.ActiveHeartbeat)
                                {
                                    SendActiveSense();
                                }
                            }
                            else
                            {
                                // The link is dead and silent. Active mode keeps prompting the DAW
                                // every poll, and passive mode waits quietly.
                                if (m_mode != DawControlMode.PassiveHeartbeat)
                                {
                                    SendActiveSense();
                                    // Probe for an unknown mode: send once, wait 500 ms, and
                                    // require a reply inside that window followed by 4000 ms
                                    // without another message. For example, send at t=0 and get a
                                    // reply at t=200: at t=500 the gap is 300, so it sleeps to
                                    // t=4500, and a gap of 4300 > 4000 selects active mode.
                                    if (m_mode is null)
                                    {
                                        Sleep(ReplyTimeout);
                                        if (TimeSinceLastReceived() < ReplyTimeout)
                                        {
                                            Sleep(SecondReplyTimeout);
                                            if (TimeSinceLastReceived() > SecondReplyTimeout)
                                            {
                                                SetConnectionState(true);
                                                SetMode(DawControlMode.ActiveHeartbeat);
                                            }
                                            else
                                            {
                                                // A further message during the 4000 ms wait leaves
                                                // the mode unknown, so the probe repeats on a later
                                                // pass.
                                                s_trace.TraceEvent(TraceEventType.Information, 0,
                                                    "CheckerTask: Active sense message from DAW received after SecondReplyTimeout on port {0}",
                                                    PortIndexString);
                                            }
                                        }
                                        else
                                        {
                                            s_trace.TraceEvent(TraceEventType.Information, 0,
                                                "CheckerTask: Active sense message from DAW port {0} took too long!",
                                                PortIndexString);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    Sleep(PollInterval);
                }
            }
            catch (Exception ex)
            {
                // Logs the failure. Unless the process policy rethrows, the thread then ends and
                // the heartbeat stops.
                s_trace.TraceEvent(
                    TraceEventType.Error, 0,
                    string.Format("Unhandled exception in {0} port {1}: {2}",
                    "CheckerTask", PortIndexString, 0), ex);
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
            finally
            {
                // Runs on both normal exit and exception exit.
                ThreadManager.ClearDebugName();
            }
        }

        private void Sleep(int time)
        {
            Thread.Sleep(time);
        }

        /// <summary>
        /// Caches the handler only when running on the checker thread, so the thread rename applies
        /// to that thread. Returns false while the protocol handler still has no MIDI handler.
        /// </summary>
        private bool CheckForValidMidiHandler()
        {
            if (m_midiHandler != null)
            {
                return true;
            }

            var tentativeMidiHandler = Controller.DawProtocolHandler.MidiHandler;
            if (tentativeMidiHandler != null &&
                Thread.CurrentThread == m_checkerTaskThread)
            {
                m_midiHandler = tentativeMidiHandler;
                m_checkerTaskThread.Name = FormattableString.Invariant(
                    $"HUI Heartbeat task for port {m_midiHandler.MidiPort.Index}");
            }

            return m_midiHandler != null;
        }

        /// <summary>
        /// The LED is inverted: an alive link turns the DawOffline LED off, and a dead one turns it
        /// on, on channel 0.
        /// </summary>
        private void SetConnectionState(bool connectionAlive)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0,
                string.Format(CultureInfo.CurrentCulture,
                    "SetConnectionState called with {0}.", connectionAlive));
            m_connectionAlive = connectionAlive;
            Controller.DawProtocolHandler.InvokeActionHandler(
                DawControlMessage.DawOffline, 0,
                m_connectionAlive ? LedDawControlValue.LedOff : LedDawControlValue.LedOn);
        }

        /// <summary>
        /// Logs the old and new mode, printing "unknown" where the description is null.
        /// </summary>
        private void SetMode(DawControlMode? newMode)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0,
                "SetMode called with " + (newMode.ToDescription() ?? "unknown") +
                ". Old = " + (m_mode.ToDescription() ?? "unknown"));
            m_mode = newMode;
        }

        /// <summary>
        /// Milliseconds since the last arrival, e.g. now 6000 and last 1000 gives 5000. A negative
        /// difference, such as after TickCount wraps to negative, becomes int.MaxValue, which
        /// counts as timed out.
        /// </summary>
        private int TimeSinceLastReceived()
        {
            var time = (NowTicks() - m_lastReceived);
            if (time < 0)
            {
                time = int.MaxValue;
            }
            return time;
        }

        /// <summary>
        /// Sends ActiveSensing with value 0 on channel 0 through the protocol handler.
        /// </summary>
        private void SendActiveSense()
        {
            if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0,
                    "Sending active sense message on port " + PortIndexString + ".");
            }
            Controller.DawProtocolHandler.SendMessageToDaw(0, DawControlMessage.ActiveSensing,
                s_activeSenseDawControlValue);
        }

        /// <summary>
        /// Called for each incoming active sense. Active mode doesn't echo because the checker
        /// already sends on its own schedule.
        /// </summary>
        public override void ReceivedActiveSense()
        {
            if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0,
                    "Received an active sense message on port " + PortIndexString + ".");
            }
            m_lastReceived = NowTicks();
            if (m_mode == DawControlMode.PassiveHeartbeat)
            {
                SendActiveSense();
            }
        }

        /// <summary>
        /// Milliseconds since system start, as a signed 32-bit value that wraps.
        /// </summary>
        private int NowTicks()
        {
            return Environment.TickCount;
        }

        /// <summary>
        /// Read by the checker loop and the ShouldProcessHandshakeMessages setter; it is publicly
        /// settable too.
        /// </summary>
        public bool Disposed
        {
            get; set;
        }

        [Obfuscation(Exclude = true, Feature = "renaming")]
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Only sets the flag. The background thread stops on its next pass rather than being
        /// joined.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Disposed = true;
            }
        }
    }
}
