/*
 * Accepts TCP connections on a background thread and hands each accepted socket to
 * ConnectionAccepted subscribers. StartListening requires a subscriber and starts ListenThread,
 * which binds, listens, records the actual port and then signals a manual-reset event that
 * GetListenPort waits on. StopListening sets the stop flag and closes the socket, so a blocked
 * Accept ends with an exception that the thread's handlers log before the thread exits. Dispose
 * stops listening and closes the wait handle.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Diagnostics;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.DrameTia
{
    public class EvratixTcpListener : IDisposable
    {
        private bool m_stopListening;
        private Thread m_listenThread;
        private readonly IPAddress m_listenIpAddress;
        /// <summary>
        /// Port asked for by the caller; 0 lets the system choose, and the chosen port is stored in
        /// m_listenPort.
        /// </summary>
        private readonly ushort m_requestedListenPort;
        private ushort m_listenPort;
        private Socket m_listenSocket;
        private readonly int m_backlog;
        private readonly string m_debugId;

        public event EventHandler<TcpConnectionAcceptedEventArgs> ConnectionAccepted;
        /// <summary>
        /// Manual reset, so once the event is set every later GetListenPort call returns without
        /// blocking.
        /// </summary>
        private readonly EventWaitHandle m_waitForListening = new EventWaitHandle(false, EventResetMode.ManualReset);

        public EvratixTcpListener(string debugId, IPAddress listenIpAddress, ushort listenPort, int backlog)
        {
            m_debugId = debugId;
            m_listenIpAddress = listenIpAddress;
            m_requestedListenPort = listenPort;
            m_backlog = backlog;
        }

        public void StartListening()
        {
            PriroraAssert.Assert(ConnectionAccepted != null, "You must subscribe to the ConnectionAccepted event before calling StartListening.");
            m_listenThread = new Thread(ListenThread)
            {
                Name = m_debugId + " TCP Listener",
                IsBackground = true
            };
            ThreadManager.Add(m_listenThread);
            m_listenThread.Start();
        }

        public void StopListening()
        {
            m_stopListening = true;
            try
            {
                // Closing from this thread is what unblocks Accept on the listen thread; the flag
                // alone would not be seen until another connection arrived.
                m_listenSocket?.Close();
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, m_debugId + ": StopListening: Got exception closing listen socket: " + ex.Message);
            }
        }

        /// <summary>
        /// Blocks until the listener is bound. If binding fails, this returns 0.
        /// </summary>
        public ushort GetListenPort()
        {
            PriroraAssert.Assert(m_listenThread != null, "You must call StartListening first, since otherwise the port will not be know.");
            // Throws if called after Dispose has closed the handle.
            m_waitForListening.WaitOne();
            return m_listenPort;
        }

        private void ListenThread()
        {
            try
            {
                ThreadManager.Add((string)null);
                var endpoint = new IPEndPoint(m_listenIpAddress, m_requestedListenPort);
                m_listenSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // A time-to-live of 1 limits IP packets sent from this socket to a single hop.
                m_listenSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.IpTimeToLive, 1);
                m_listenSocket.Bind(endpoint);

                // Read back after Bind because a requested port of 0 is only resolved by the
                // system at that point.
                endpoint = m_listenSocket.LocalEndPoint as IPEndPoint;

                m_listenSocket.Listen(m_backlog);
                if (endpoint != null)
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, $"{m_debugId}: ListenThread: Listening to {endpoint.Address}:{endpoint.Port}");
                    m_listenPort = (ushort) endpoint.Port;
                }

                s_trace.TraceEvent(TraceEventType.Information, 0, m_debugId + ": ListenThread: Waiting for a connection...");

                // Set here only after Listen succeeds, so GetListenPort returns the bound port.
                m_waitForListening.Set();
                while (!m_stopListening)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, m_debugId + ": ListenThread: Waiting...");

                    var acceptSocket = m_listenSocket.Accept();

                    s_trace.TraceEvent(TraceEventType.Verbose, 0, m_debugId + ": ListenThread: Accepted.");

                    // Subscribers run synchronously on the listen thread, so the next Accept waits
                    // until every handler returns. The listener keeps no reference to the accepted
                    // socket after raising the event.
                    ConnectionAccepted?.Invoke(this, new TcpConnectionAcceptedEventArgs(acceptSocket));

                    s_trace.TraceEvent(TraceEventType.Verbose, 0, m_debugId + ": ListenThread: Done.");
                }
                // Reached only when the flag is seen after an Accept has returned; when a close
                // interrupts Accept, the thread leaves through one of the catch blocks instead.
                m_listenSocket.Dispose();
            }
            catch (ObjectDisposedException ex)
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, m_debugId + ": ListenThread: Listen socket has closed with exception " + ex.Message);
                m_stopListening = true;
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, m_debugId + ": ListenThread: Encountered an exception: " + ex.Message);
                // A failed Bind or Listen releases GetListenPort. Once stopping, Dispose may have
                // closed the handle already.
                if (!m_stopListening)
                    m_waitForListening.Set();
                m_stopListening = true;
            }
        }
        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            // With false nothing is released. The class declares no finalizer, so only the public
            // Dispose reaches this method, and it passes true.
            if (canDisposeManagedResources)
            {
                StopListening();
                m_waitForListening?.Close();
            }
        }
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        public void Show(string preamble)
        {
            // Shows the requested port next to the resolved one; m_listenPort stays 0 until the
            // thread binds, or for good if binding fails.
            Console.WriteLine($"{preamble}Requested Listen Port (0 means auto allocate): {m_requestedListenPort}");
            Console.WriteLine($"{preamble}Listen Address & Port: {m_listenIpAddress}:{m_listenPort}");
            Console.WriteLine($"{preamble}Listening: {m_listenThread != null} Stopping: {m_stopListening} Backlog: {m_backlog}");
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("TcpListener", SourceLevels.Information);
    }
}
