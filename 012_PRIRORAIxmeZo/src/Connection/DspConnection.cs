/*
 * Dispatches messages received from a DSP to handlers registered per message type, and tracks
 * whether the DSP is connected and whether it is connected and ready. A subclass supplies the
 * transport: it implements SendMessage, passes raw received bytes to ReceiveMessage and reports
 * link changes through SetDspConnected, while SetDspReady marks readiness later. Received messages
 * are checked against the version handlers first, at any time, and against the ordinary handlers
 * only once ready. MeterDataHandler is one ordinary handler: it takes meter value table messages
 * and passes their raw data on by table number.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.IxmeZo.DspMessages;
using PRIRORA.Severity;

namespace PRIRORA.IxmeZo.Connection
{
    public abstract class DspConnection
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(DspConnection), SourceLevels.Information);
        /// <summary>
        /// Ordinary handlers, keyed by the exact runtime type of the message; lookup uses GetType,
        /// so a message whose type only derives from a registered type finds no handler. They are
        /// consulted only while DspIsConnectedAndReady is true.
        /// </summary>
        private readonly Dictionary<Type, Action<DspMessage>> m_messageHandlers = new Dictionary<Type, Action<DspMessage>>();
        /// <summary>
        /// Version handlers are consulted for every received message, whatever the ready state, and
        /// win over an ordinary handler registered for the same type.
        /// </summary>
        private readonly Dictionary<Type, Action<DspMessage>> m_versionMessageHandlers = new Dictionary<Type, Action<DspMessage>>();
        public MeterDataHandler MeterDataHandler { get; }
        internal VersionHandler VersionHandler { get; }

        internal bool DspIsConnected { get; private set; }
        internal event EventHandler OnConnectedStateChanged;

        /// <summary>
        /// Always false while DspIsConnected is false, because SetDspConnected(false) clears it; it
        /// becomes true only through SetDspReady.
        /// </summary>
        public bool DspIsConnectedAndReady { get; private set; }
        public event EventHandler OnConnectedAndReadyStateChanged;

        /// <summary>
        /// Field initializers have already built both dictionaries here, so the MeterDataHandler
        /// constructor can register its handler on this instance straight away.
        /// </summary>
        protected DspConnection(int minSupportedDspMajorVersion, int maxSupportedDspMajorVersion)
        {
            MeterDataHandler = new MeterDataHandler(this);
            VersionHandler = new VersionHandler(this, minSupportedDspMajorVersion, maxSupportedDspMajorVersion);
        }

        /// <summary>
        /// Ownership of the message passes to this call: when not ready it is disposed instead of
        /// being sent or queued, so the caller must not reuse it either way.
        /// </summary>
        public void SendMessageIfReady(DspMessage dspMessage)
        {
            if(DspIsConnectedAndReady)
            {
                SendMessage(dspMessage);
            }
            else
            {
                dspMessage.Dispose();
            }
        }

        public abstract void SendMessage(DspMessage dspMessage);

        /// <summary>
        /// Runs the message through DspMessageFactory; a null array is logged and dropped, and a
        /// null result from the factory is dropped without a log entry.
        /// </summary>
        protected void ReceiveMessage(byte[] rawDspRxMessage)
        {
            if(rawDspRxMessage == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "ReceiveMessage: Expected a non-null message.");
                return;
            }

            DspMessage dspMessage = DspMessageFactory.CreateMessage(rawDspRxMessage);
            if(dspMessage != null)
            {
                // Version handlers are looked up first, so version messages keep being processed
                // before the DSP is ready.
                Action<DspMessage> handler = GetVersionHandler(dspMessage);
                if(handler != null)
                {
                    handler.Invoke(dspMessage);
                }
                else if (DspIsConnectedAndReady)
                {
                    // Reached only when ready and no version handler matched; before readiness
                    // other messages are dropped silently, and an unmatched type gets a warning
                    // from GetHandler.
                    handler = GetHandler(dspMessage);
                    handler?.Invoke(dspMessage);
                }
            }
        }

        private Action<DspMessage> GetHandler(DspMessage dspMessage)
        {
            lock (m_messageHandlers)
            {
                if(m_messageHandlers.TryGetValue(dspMessage.GetType(), out var handler))
                {
                    return handler;
                }
            }
            // The warning is traced after the lock is released, so tracing never holds up
            // registrations.
            s_trace.TraceEvent(TraceEventType.Warning, 0, $"GetHandler: No handler registered for DSP message of type {dspMessage.GetType()}");
            return null;
        }

        private Action<DspMessage> GetVersionHandler(DspMessage dspMessage)
        {
            lock (m_versionMessageHandlers)
            {
                if (m_versionMessageHandlers.TryGetValue(dspMessage.GetType(), out var handler))
                {
                    return handler;
                }
            }
            return null;
        }

        /// <summary>
        /// Errors are logged instead of thrown: a type that is not a strict subclass of DspMessage
        /// (DspMessage itself fails too) or a type already registered leaves the table unchanged,
        /// so the first registration wins.
        /// </summary>
        internal void RegisterVersionMessageHandler(Type messageType, Action<DspMessage> handler)
        {
            if (!messageType.IsSubclassOf(typeof(DspMessage)))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"RegisterVersionMessageHandler: message type must be a subclass of DspMessage which {messageType} is not.");
                return;
            }

            lock (m_versionMessageHandlers)
            {
                if (m_versionMessageHandlers.ContainsKey(messageType))
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"RegisterVersionMessageHandler: Handler already registered for messages of type {messageType}");
                    return;
                }

                m_versionMessageHandlers.Add(messageType, handler);
            }
        }

        /// <summary>
        /// Same rules as RegisterVersionMessageHandler, applied to the ordinary handler table.
        /// </summary>
        internal void RegisterMessageHandler(Type messageType, Action<DspMessage> handler)
        {
            if (!messageType.IsSubclassOf(typeof(DspMessage)))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"RegisterMessageHandler: message type must be a subclass of DspMessage which {messageType} is not.");
                return;
            }

            lock (m_messageHandlers)
            {
                if (m_messageHandlers.ContainsKey(messageType))
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"RegisterMessageHandler: Handler already registered for messages of type {messageType}");
                    return;
                }

                m_messageHandlers.Add(messageType, handler);
            }
        }

        /// <summary>
        /// On disconnect the ready flag is cleared before any event is raised, so
        /// OnConnectedStateChanged subscribers already see both flags false; then
        /// OnConnectedAndReadyStateChanged follows. On connect only OnConnectedStateChanged is
        /// raised, and readiness waits for SetDspReady.
        /// </summary>
        protected void SetDspConnected(bool connected)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "SetConnectedAndReady: Called with connected state {0}", connected);
            DspIsConnected = connected;
            if (!connected)
            {
                DspIsConnectedAndReady = false;
            }
            OnConnectedStateChanged?.Invoke(this, EventArgs.Empty);

            if(!connected)
            {
                OnConnectedAndReadyStateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sets ready without checking DspIsConnected and raises the event on every call, even if
        /// already ready.
        /// </summary>
        internal void SetDspReady()
        {
            DspIsConnectedAndReady = true;
            OnConnectedAndReadyStateChanged?.Invoke(this, EventArgs.Empty);
        }

    }

    /// <summary>
    /// Registers itself as the ordinary handler for MeterValueTableDspMessage on construction, so
    /// its data flows only while the connection is ready.
    /// </summary>
    public class MeterDataHandler
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(MeterDataHandler), SourceLevels.Information);
        private readonly Dictionary<int, Action<byte[]>> m_handlers = new Dictionary<int, Action<byte[]>>();

        internal MeterDataHandler(DspConnection dspConnection)
        {
            dspConnection.RegisterMessageHandler(typeof(MeterValueTableDspMessage), HandleMeterData);
        }

        private void HandleMeterData(DspMessage message)
        {
            if (message is MeterValueTableDspMessage meterValueTableDspMessage)
            {
                // TableNumber is cast to int to match the keys; tables with no registered handler
                // are ignored without logging.
                if (m_handlers.TryGetValue((int)meterValueTableDspMessage.TableNumber, out var handler))
                {
                    handler(meterValueTableDspMessage.RawMeterData);
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"HandleMeterData: Expected message of type {typeof(MeterValueTableDspMessage)} but got message of type {message.GetType()}");
            }
        }

        /// <summary>
        /// A second registration for the same table number is logged and ignored, so the first
        /// handler stays.
        /// </summary>
        public void RegisterMeterDataHandler(int tableNumber, Action<byte[]> handler)
        {
            if (m_handlers.ContainsKey(tableNumber))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"RegisterMeterDataHandler: Handler already registered for table:{tableNumber}.");
                return;
            }
            m_handlers.Add(tableNumber, handler);
        }
    }
}
