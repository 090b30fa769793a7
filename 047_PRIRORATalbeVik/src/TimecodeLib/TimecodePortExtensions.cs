/*
 * Keeps a list of timecode ports, picks one as current, and republishes that port's events as the
 * manager's own events. Changing CurrentPort, directly or through Add, Remove, CurrentSource or
 * the console Set command, does several things. It moves the manager's relay handlers and every
 * saved input-action handler from the old port to the new one, resets the valid-timecode flag, and
 * pushes the new port's source, frame rate and MMC-locate state to subscribers. Ports are matched
 * by the UIDs that RequestNewPortUid hands out, and the constructor registers a TIMEman command
 * level with Show and Set commands.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.InputActionLib;
using PRIRORA.UtilsLib;
using static PRIRORA.NetworkTypes.TimecodeLib.CFrameRate;

using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.TimecodeLib;

namespace PRIRORA.TalbeVik.TimecodeLib
{
    public static class TimecodePortExtensions
    {
        /// <summary>
        /// Builds a source descriptor from the port's UID, name and currently selected source;
        /// GetAllValidSources passes ValidSources instead.
        /// </summary>
        public static TimecodeSource BuildTimecodeSource(this ITimecodePort timecodePort)
        {
            return new TimecodeSource(timecodePort.TimecodePortUid, timecodePort.TimecodePortName, timecodePort.CurrentSource);
        }
    }

    [SuppressMessage("ReSharper", "NotAccessedField.Local")]
    public sealed class TimecodePortManager : Singleton<TimecodePortManager>
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("TimecodePortManager");

        public event EventHandler<CFrameRate> FrameRateChangedEvent;
        public event EventHandler<TimecodeValueEventArgs> TimecodeWithFrameRateChangedEvent;
        public event EventHandler<TimecodeInputEventArgs> TimecodeChangedEvent;
        public event EventHandler<TimecodeSourceValueEventArgs> SourceChangedEvent;
        public event EventHandler<BoolValueEventArgs> LastTimecodeWasMmcLocateChanged;
        public event EventHandler<BoolValueEventArgs> ValidTimecodeReceivedFromCurrentPortChanged;

        public CFrameRate FrameRate
        {
            // With no current port, the getter falls back to DefaultFrameRate and the setter does
            // nothing; otherwise the port decides whether it accepts the new rate.
            get {
                return (CurrentPort != null)
                    ? CurrentPort.CurrentFrameRate
                    : DefaultFrameRate;
            }
            set {
                CurrentPort?.TrySetFrameRate(value);
            }
        }

        public TimecodeSource CurrentSource
        {
            get {
                return CurrentPort?.BuildTimecodeSource();
            }
            set {
                // The lookup result becomes current even when nothing matches, so an unknown
                // PortId leaves no current port. The source is applied only if the port's
                // ValidSources contains all of its bits; otherwise the port changes but keeps its
                // own source.
                CurrentPort = m_ports.Find(p => p.TimecodePortUid == value.PortId);
                if ((CurrentPort != null) && CurrentPort.ValidSources.HasFlag(value.Source))
                {
                    CurrentPort.CurrentSource = value.Source;
                }
            }

        }

        public bool ValidTimecodeReceivedFromCurrentPort
        {
            get { return m_validTimecodeReceivedFromCurrentPort; }
            // Raises ValidTimecodeReceivedFromCurrentPortChanged only on a real change, so
            // timecodes after the first one don't fire it again.
            private set {
                if (value != m_validTimecodeReceivedFromCurrentPort)
                {
                    m_validTimecodeReceivedFromCurrentPort = value;
                    OnValidTimecodeReceivedFromCurrentPortChanged();
                }
            }
        }

        private readonly List<ITimecodePort> m_ports = new List<ITimecodePort>();
        /// <summary>
        /// Input-action handlers kept so they can be moved onto whichever port becomes current; at
        /// any moment they are attached only to the current port.
        /// </summary>
        private readonly List<EventHandler<TimecodeInputEventArgs>> m_inputHandlers = new List<EventHandler<TimecodeInputEventArgs>>();

        public TimecodePortManager()
        {
            CmdLevel cmdLevelTimeman = new CmdLevel("TIMEman", "Timecode port manager commands.");
            cmdLevelTimeman.AddCmd(new Cmd("Show", "Show all available timecode ports (* indicates current port)", ShowCmd));
            cmdLevelTimeman.AddCmd(new Cmd("Set", "Set default timecode port", SetCmd,
                new MandatoryArgument("uid", "Port UID. Use \"Show\" to list available ports and see UIDs.")));
            Interp.Instance.AddCmd(cmdLevelTimeman);
        }

        /// <summary>
        /// Available sources.
        /// </summary>
        /// <returns></returns>
        public List<TimecodeSource> GetAllValidSources()
        {
            return m_ports
                .Select(port => new TimecodeSource(port.TimecodePortUid, port.TimecodePortName, port.ValidSources))
                .ToList();
        }

        /// <summary>
        /// Attach an event listener wrapper that will be applied to all ports
        /// managed by this TimecodePortManager as they are added. 
        /// </summary>
        /// <param name="handle"></param>
        public void AttachInputActionListener(EventHandler<TimecodeInputEventArgs> handle)
        {
            // Save it.
            if (!m_inputHandlers.Contains(handle))
            {
                // Duplicates are ignored, so this method never subscribes a handler twice to the
                // same port.
                m_inputHandlers.Add(handle);

                // Attach to current port.
                if (CurrentPort != null)
                {
                    CurrentPort.NewTimecodeValueArrived += handle;
                }
            }
        }

        /// <summary>
        /// Detach an event listener wrapper that will no longer be applied to newly added ports. 
        /// </summary>
        /// <param name="handle"></param>
        public void DetachInputActionListener(EventHandler<TimecodeInputEventArgs> handle)
        {
            // Stop saving it.
            if (m_inputHandlers.Contains(handle))
            {
                // Only a handler that was saved is unsubscribed here, matching the single
                // subscription made by AttachInputActionListener.
                m_inputHandlers.Remove(handle);

                // Detach from current port.
                if (CurrentPort != null)
                {
                    CurrentPort.NewTimecodeValueArrived -= handle;
                }
            }
        }

        #region Current Port Management

        private ITimecodePort CurrentPort
        {
            get { return m_currentPort; }
            set {
                s_trace.TraceEvent(TraceEventType.Information, 0, "CurrentPort: setting current port to {0}", value?.ToString() ?? "NULL");
                // Choosing the same port again skips all rewiring and notifications; only the two
                // trace lines run.
                if (value != m_currentPort)
                {
                    if (m_currentPort != null)
                    {
                        // The old port is unhooked before the field changes, so its later events
                        // cannot reach subscribers after the switch.
                        m_currentPort.FrameRateChanged -= OnFrameRateChanged;
                        m_currentPort.NewTimecodeValueWithFrameRateArrived -= OnTimecodeWithFrameRateChanged;
                        m_currentPort.TimecodeSourceChanged -= OnSourceChanged;
                        m_currentPort.NewTimecodeValueArrived -= OnTimecodeChanged;
                        m_currentPort.LastTimecodeWasMmcLocateChanged -= OnLastTimecodeWasMmcLocateChanged;

                        // Detach common event listeners.
                        foreach (EventHandler<TimecodeInputEventArgs> handle in m_inputHandlers)
                        {
                            m_currentPort.NewTimecodeValueArrived -= handle;
                        }
                    }

                    // Assigning before the flag reset means the false notification that follows is
                    // raised with the new port already current.
                    m_currentPort = value;

                    // Clear out the calculated source.
                    ValidTimecodeReceivedFromCurrentPort = false;

                    // Hooks the relays and saved handlers onto the new port, then replays its
                    // state through the relay methods, whose null check now passes: first the
                    // source with its valid frame rates, then the frame rate, then the MMC-locate
                    // state.
                    if (m_currentPort != null)
                    {
                        m_currentPort.FrameRateChanged += OnFrameRateChanged;
                        m_currentPort.NewTimecodeValueWithFrameRateArrived += OnTimecodeWithFrameRateChanged;
                        m_currentPort.TimecodeSourceChanged += OnSourceChanged;
                        m_currentPort.NewTimecodeValueArrived += OnTimecodeChanged;
                        m_currentPort.LastTimecodeWasMmcLocateChanged += OnLastTimecodeWasMmcLocateChanged;

                        // Reattach common event listeners.
                        foreach (EventHandler<TimecodeInputEventArgs> handle in m_inputHandlers)
                        {
                            m_currentPort.NewTimecodeValueArrived += handle;
                        }

                        // Force the new port to clear the current frame rate and to update the current source.
                        OnSourceChanged(this, new TimecodeSourceValueEventArgs(m_currentPort.BuildTimecodeSource()) { ValidFrameRates = m_currentPort.FrameRatesAvailableInCurrentSource() });
                        OnFrameRateChanged(this, m_currentPort.CurrentFrameRate);
                        OnLastTimecodeWasMmcLocateChanged(this, new BoolValueEventArgs(m_currentPort.LastTimecodeWasMmcLocate));
                    }
                }
                s_trace.TraceEvent(TraceEventType.Information, 0, "CurrentPort: now set to {0}", m_currentPort);
            }
        }

        /// <summary>
        /// Shared counter for RequestNewPortUid; it starts at zero.
        /// </summary>
        static int s_uid;

        #endregion

        #region Port Management

        public int RequestNewPortUid()
        {
            // Post-increment returns the old value: the first call gives 0, the next gives 1, and
            // so on.
            return s_uid++;
        }

        public void Add(ITimecodePort port, bool makeCurrent = false)
        {
            // A null port, or one whose UID is already listed, is only traced as an error; the
            // list and the current port stay unchanged.
            if (port == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Add: attempt to add a NULL port!");
            }
            else if (m_ports.Any(p => p.TimecodePortUid == port.TimecodePortUid))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Add: port {0} has already been added.", port);
            }
            else
            {
                m_ports.Add(port);
                // The new port becomes current when asked or when there is none yet, so the first
                // port added always becomes current.
                if (makeCurrent)
                {
                    CurrentPort = port;
                }
                else if (CurrentPort == null)
                {
                    CurrentPort = port;
                }

                // The source is announced again after every successful add, whether or not the
                // current port changed.
                if (m_currentPort != null)
                {
                    // Force the new port to update the current source selection.
                    OnSourceChanged(this, new TimecodeSourceValueEventArgs(m_currentPort.BuildTimecodeSource()) { ValidFrameRates = m_currentPort.FrameRatesAvailableInCurrentSource() });
                }
            }
        }

        public void Remove(int uid)
        {
            ITimecodePort portToRemove = m_ports.Find(p => p.TimecodePortUid == uid);
            if (portToRemove == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Remove: could not find port with UID {0} to remove.", uid);
            }
            else
            {
                // Clearing the current port first unhooks its events before it leaves the list.
                // Example: ports with UIDs 0, 1 and 2, with 1 current. Remove(1) empties
                // CurrentPort and leaves 0 and 2, then makes 0 current because it comes first in
                // insertion order.
                if (portToRemove == CurrentPort)
                {
                    CurrentPort = null;
                }

                // Removes every entry with that UID, though Add never lets two ports share one.
                m_ports.RemoveAll(p => p.TimecodePortUid == uid);

                if (CurrentPort == null && m_ports.Count > 0)
                {
                    CurrentPort = m_ports.First();
                }

                if (m_currentPort != null)
                {
                    // Force the new port to update the current source selection.
                    OnSourceChanged(this, new TimecodeSourceValueEventArgs(m_currentPort.BuildTimecodeSource()) { ValidFrameRates = m_currentPort.FrameRatesAvailableInCurrentSource() });
                }
            }
        }

        private void ShowCmd()
        {
            Console.WriteLine("List of available timecode ports. A * indicates the current port.");
            foreach (ITimecodePort port in m_ports)
            {
                Console.WriteLine("  {0}Port \"{1}\" UID:{2} Source:{3} Rate:{4} Valid sources:{5}",
                                  port == CurrentPort ? "*" : " ",
                                  port.TimecodePortName,
                                  port.TimecodePortUid,
                                  port.CurrentSource,
                                  port.CurrentFrameRate,
                                  port.ValidSources);
            }
        }

        private void SetCmd(UserArgumentValues args)
        {
            int uid;
            // A UID that parses but matches no port makes Find return null, which clears the
            // current port; an unparsable argument changes nothing.
            if (args.GetInt32ValueForArgument("uid", out uid))
                CurrentPort = m_ports.Find(p => p.TimecodePortUid == uid);
        }

        #endregion

        #region Event Relays

        private bool m_validTimecodeReceivedFromCurrentPort;
        private ITimecodePort m_currentPort;

        void OnFrameRateChanged(object o, CFrameRate frameRate)
        {
            // Each relay forwards only while a current port exists, and it passes the manager as
            // sender instead of the port.
            if (CurrentPort != null)
            {
                FrameRateChangedEvent?.Invoke(this, frameRate);
            }
        }

        void OnTimecodeWithFrameRateChanged(object o, TimecodeValueEventArgs e)
        {
            if (CurrentPort != null)
            {
                TimecodeWithFrameRateChangedEvent?.Invoke(this, e);
                // Set after subscribers have run, so the first timecode from a new current port
                // raises the valid-flag change once.
                ValidTimecodeReceivedFromCurrentPort = true;
            }
        }

        void OnSourceChanged(object o, TimecodeSourceValueEventArgs source)
        {
            if (CurrentPort != null)
            {
                SourceChangedEvent?.Invoke(this, source);
            }
        }

        void OnTimecodeChanged(object sender, TimecodeInputEventArgs e)
        {
            if (CurrentPort != null)
            {
                TimecodeChangedEvent?.Invoke(this, e);
                ValidTimecodeReceivedFromCurrentPort = true;
            }
        }

        void OnLastTimecodeWasMmcLocateChanged(object sender, BoolValueEventArgs e)
        {
            if (CurrentPort != null)
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, "LastTimecodeWasMmcLocateChanged: {0}", e.BoolValue);
                LastTimecodeWasMmcLocateChanged?.Invoke(this, e);
            }
        }

        private void OnValidTimecodeReceivedFromCurrentPortChanged()
        {
            // Sends the flag's value as read after it changed.
            ValidTimecodeReceivedFromCurrentPortChanged?.Invoke(this, new BoolValueEventArgs(ValidTimecodeReceivedFromCurrentPort));
        }

        #endregion
    }
}
