/*
 * Base for a DSP link whose derived class supplies SendMessage and feeds raw received bytes to
 * ReceiveMessage. Received bytes are turned into messages by DspMessageFactory and dispatched by
 * exact runtime type. Version handlers run at any time, while ordinary handlers run only once the
 * connection is connected and ready. Connection state moves in two steps: the derived class
 * reports connected or disconnected through SetDspConnected, and the VersionHandler built in the
 * constructor calls SetDspReady once it accepts the DSP's versions. The MeterDataHandler created
 * alongside it registers on the ordinary table.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.SimpleControlProtocol.DspMessages;

namespace PRIRORA.SimpleControlProtocol.Connection
{
    public abstract class DspConnection
    {
        /// <summary>
        /// Ordinary handlers keyed by exact message type, one per type; a subclass of a registered
        /// type does not match. Access is guarded by locking the dictionary itself.
        /// </summary>
        private readonly Dictionary<Type, Action<DspMessage>> m_messageHandlers = new Dictionary<Type, Action<DspMessage>>();
        /// <summary>
        /// Handlers that bypass the ready check, so version replies can be processed before the
        /// connection is ready.
        /// </summary>
        private readonly Dictionary<Type, Action<DspMessage>> m_versionMessageHandlers = new Dictionary<Type, Action<DspMessage>>();

        public abstract void SendMessage(DspMessage dspMessage);

        protected DspConnection(int minSupportedDspMajorVersion, int maxSupportedDspMajorVersion)
        {
            // Field initializers have already created both handler tables, which these handlers
            // register into from their constructors.
            MeterDataHandler = new MeterDataHandler(this);
            VersionHandler = new VersionHandler(this, minSupportedDspMajorVersion, maxSupportedDspMajorVersion);
        }

        public void SendMessageIfReady(DspMessage dspMessage)
        {
            if (DspIsConnectedAndReady)
            {
                SendMessage(dspMessage);
            }
            else
            {
                // A message that is not sent is disposed here, so the caller hands the message
                // over either way.
                dspMessage.Dispose();
            }
        }

        internal bool DspIsConnected { get; private set; }

        public bool DspIsConnectedAndReady { get; private set; }

        internal event EventHandler OnConnectedStateChanged;
        public event EventHandler OnConnectedAndReadyStateChanged;

        public MeterDataHandler MeterDataHandler { get; }
        internal VersionHandler VersionHandler { get; }

        protected void ReceiveMessage(Byte[] rawDspRxMessage)
        {
            if (rawDspRxMessage == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "ReceiveMessage: Expected a non-null message.");
                return;
            }

            var dspMessage = DspMessageFactory.CreateMessage(rawDspRxMessage);
            if (dspMessage == null)
            {
                return;
            }

            // Version handlers are checked first and end dispatch, so a type registered in both
            // tables only reaches its version handler.
            var versionHandler = GetVersionHandler(dspMessage);
            if (versionHandler != null)
            {
                versionHandler(dspMessage);
                return;
            }

            // Ordinary messages that arrive before the versions are accepted are dropped without a
            // trace.
            if (DspIsConnectedAndReady)
            {
                // A type with no handler is traced as a warning by GetHandler and then dropped.
                GetHandler(dspMessage)?.Invoke(dspMessage);
            }
        }

        private Action<DspMessage> GetHandler(DspMessage dspMessage)
        {
            // The handler is found under the lock but invoked by the caller after the lock is
            // released.
            lock (m_messageHandlers)
            {
                if (m_messageHandlers.TryGetValue(dspMessage.GetType(), out var action))
                {
                    return action;
                }
            }
            
            s_trace.TraceEvent(TraceEventType.Warning, 0, $"GetHandler: No handler registered for DSP message of type {dspMessage.GetType()}");
            return null;
        }

        private Action<DspMessage> GetVersionHandler(DspMessage dspMessage)
        {
            lock (m_versionMessageHandlers)
            {
                if (m_versionMessageHandlers.TryGetValue(dspMessage.GetType(), out var action))
                {
                    return action;
                }
            }

            return null;
        }

        internal void RegisterVersionMessageHandler(Type messageType, Action<DspMessage> handler)
        {
            // IsSubclassOf is false for DspMessage itself, so only derived message types can be
            // registered.
            if (!messageType.IsSubclassOf(typeof(DspMessage)))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"RegisterVersionMessageHandler: message type must be a subclass of {nameof(DspMessage)} which {messageType} is not.");
                return;
            }

            lock (m_versionMessageHandlers)
            {
                // A duplicate registration is traced and ignored, and the first handler is kept.
                if (m_versionMessageHandlers.ContainsKey(messageType))
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"RegisterVersionMessageHandler: Handler already registered for messages of type {messageType}");
                }
                else
                {
                    m_versionMessageHandlers.Add(messageType, handler);
                }
            }
        }

        internal void RegisterMessageHandler(Type messageType, Action<DspMessage> handler)
        {
            if (!messageType.IsSubclassOf(typeof(DspMessage)))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"RegisterMessageHandler: message type must be a subclass of {nameof(DspMessage)} which {messageType} is not.");
                return;
            }

            lock (m_messageHandlers)
            {
                if (m_messageHandlers.ContainsKey(messageType))
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"RegisterMessageHandler: Handler already registered for messages of type {messageType}");
                }
                else
                {
                    m_messageHandlers.Add(messageType, handler);
                }
            }
        }

        protected void SetDspConnected(bool connected)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "SetConnectedAndReady: Called with connected state {0}", connected);
            DspIsConnected = connected;
            // Ready is cleared before OnConnectedStateChanged fires, so listeners never see ready
            // together with disconnected.
            if (!connected)
            {
                DspIsConnectedAndReady = false;
            }
            OnConnectedStateChanged?.Invoke(this, EventArgs.Empty);
            // Connecting raises only the connected event, and the ready event waits for
            // SetDspReady; disconnecting raises both events.
            if (!connected)
            {
                OnConnectedAndReadyStateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        internal void SetDspReady()
        {
            // The event is raised on every call, even when the connection was already ready.
            DspIsConnectedAndReady = true;
            OnConnectedAndReadyStateChanged?.Invoke(this, EventArgs.Empty);
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(DspConnection), SourceLevels.Information);
    }
}
