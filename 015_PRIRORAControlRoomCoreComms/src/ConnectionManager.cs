/*
 * Accepts TCP connections on the loopback address and advertises the listener's endpoint through a
 * periodic UDP broadcast, leaving the concrete connection type to subclasses. StartBroadcasting
 * starts the listener, then builds a broadcaster that announces the port the listener reports.
 * Each accepted socket is wrapped by CreateNewRemoteConnection and kept in a shared list until
 * that connection raises ConnectionClosed, when it is removed and disposed. ActiveConnectionsLock
 * guards the list, and methods that act on connections copy it under the lock and work outside it.
 * StopBroadcastingAndCloseConnections silences the broadcaster and listener before disconnecting
 * every connection in parallel.
 */
namespace PRIRORA.ControlRoomCore.Comms
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading.Tasks;

    using CmdInterp;

    using DrameTia;

    using NetworkTypes.Constants;

    using Severity;

    using UtilsLib;

    using UtilsLib.Hashing;

    public abstract class ConnectionManager : IDisposable
    {
        /// <summary>
        /// Default broadcast period, used unless the constructor is given a
        /// standardBroadcastIntervalMs.
        /// </summary>
        private const int BroadcastIntervalMs = 1000;

        /// <summary>
        /// The UDP port on which connectors on this machine listen for the endpoint broadcasts.
        /// </summary>
        public const ushort GeneralPurposePort = NetworkPortNumbers.UdpControlRoomInternalPluginDiscoveryPort;

        /// <summary>
        /// Holds every connection created by this manager, including ones whose connection is not
        /// yet established; reads and writes go through ActiveConnectionsLock.
        /// </summary>
        private List<RemoteConnection> ActiveConnections { get; } = new List<RemoteConnection>();

        private object ActiveConnectionsLock { get; } = new object();

        private EvratixTcpListener m_tcpListener;

        private EndpointBroadcaster m_broadcaster;

        private int m_standardBroadcastIntervalMs = BroadcastIntervalMs;

        private readonly IPAddress m_broadcastIpAddress;

        private readonly ushort m_broadcastPort;

        /// <summary>
        /// Null means an accepted connection never triggers a temporary shorter broadcast interval.
        /// </summary>
        private readonly int? m_onConnectionBroadcastIntervalMs;

        /// <summary>
        /// Called from the accept handler for each new socket; the returned connection must raise
        /// ConnectionClosed to be removed from the active list and disposed.
        /// </summary>
        protected abstract RemoteConnection CreateNewRemoteConnection(List<string> supportedFeatures, Socket connection);

        private string DebugIdentifier { get; }

        protected SeverityTraceSource Trace { get; }

        private List<string> SupportedFeatures { get; }

        public event EventHandler AnyConnectionMade;

        public event EventHandler AnyConnectionLost;

        /// <summary>
        /// Besides storing settings, registers two debug commands whose names are prefixed with
        /// debugIdentifier, so an identifier of "Core" yields "CoreConnections" and
        /// "CoreStopHeartbeat".
        /// </summary>
        protected ConnectionManager(
            string debugIdentifier,
            IPAddress broadcastIpAddress,
            ushort broadcastPort,
            List<string> supportedFeatures = null,
            int? standardBroadcastIntervalMs = null,
            int? onConnectionBroadcastIntervalMs = null)
        {
            m_broadcastIpAddress = broadcastIpAddress;
            m_broadcastPort = broadcastPort;
            Trace = new SeverityTraceSource(
                debugIdentifier,
                SourceLevels.Information);
            SupportedFeatures = supportedFeatures;
            DebugIdentifier = debugIdentifier;
            // A null argument keeps the 1000 ms default.
            if (standardBroadcastIntervalMs != null)
            {
                m_standardBroadcastIntervalMs = standardBroadcastIntervalMs.Value;
            }

            m_onConnectionBroadcastIntervalMs = onConnectionBroadcastIntervalMs;
            var utilsDebugCmdLevel = Singleton<Interp>.Instance.FindOrAddLevel(
                "Connections",
                "Access to ConnectionManager commands, which control connections for local and external connectors");
            utilsDebugCmdLevel.AddCmd(
                new Cmd(
                    DebugIdentifier + "Connections",
                    "Prints out a list of all the connections for this manager and their instance ids",
                    ListConnectionsCmd));
            utilsDebugCmdLevel.AddCmd(
                new Cmd(
                    DebugIdentifier + "StopHeartbeat",
                    "Stops heartbeat for all connections.",
                    StopHeartbeatCmd));
        }

        /// <summary>
        /// Adding and subscribing under the same lock means that a close handled on another thread
        /// waits in OnConnectionClosed until the connection is in the list; AnyConnectionMade is
        /// raised after the lock is released.
        /// </summary>
        private void StartNewRemoteConnection(Socket connection)
        {
            RemoteConnection remoteConnection = CreateNewRemoteConnection(SupportedFeatures, connection);
            lock (ActiveConnectionsLock)
            {
                ActiveConnections.Add(remoteConnection);
                remoteConnection.ConnectionClosed += OnConnectionClosed;
            }

            AnyConnectionMade?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Counts only connections that report HasEstablishedConnection, so a socket that has been
        /// accepted but is not yet established is left out.
        /// </summary>
        public int NumberOfEstablishedConnections()
        {
            lock (ActiveConnectionsLock)
            {
                return ActiveConnections.Count(rc => rc.HasEstablishedConnection);
            }
        }

        /// <summary>
        /// The order matters: the listener must be listening before the broadcaster is built,
        /// because the broadcast advertises the port read back from the listener.
        /// </summary>
        public void StartBroadcasting()
        {
            m_tcpListener = new EvratixTcpListener(
                DebugIdentifier,
                ChooseCommunicationIpAddress(),
                0,
                100);
            m_tcpListener.ConnectionAccepted += TcpListenerOnConnectionAccepted;
            m_tcpListener.StartListening();

            m_broadcaster = new EndpointBroadcaster(
                DebugIdentifier,
                m_standardBroadcastIntervalMs,
                m_broadcastIpAddress,
                m_broadcastPort,
                ChooseCommunicationIpAddress(),
                m_tcpListener.GetListenPort());
            m_broadcaster.StartBroadcasting();
        }

        private void TcpListenerOnConnectionAccepted(
            object sender,
            TcpConnectionAcceptedEventArgs e)
        {
            StartNewRemoteConnection(e.Connection);
            // With a value such as 200, every accept asks the broadcaster to use 200 ms for a
            // while instead of the standard 1000 ms.
            if (m_onConnectionBroadcastIntervalMs != null)
            {
                m_broadcaster.UseShorterBroadcastIntervalTemporarily(
                    m_onConnectionBroadcastIntervalMs.Value);
            }
        }

        /// <summary>
        /// Unsubscribes first so this connection cannot run the handler again. A failed removal is
        /// only logged, and disposal and AnyConnectionLost both happen outside the lock.
        /// </summary>
        private void OnConnectionClosed(
            object sender,
            EventArgs e)
        {
            RemoteConnection conn = sender as RemoteConnection;
            if (conn != null)
            {
                conn.ConnectionClosed -= OnConnectionClosed;

                lock (ActiveConnectionsLock)
                {
                    if (!ActiveConnections.Remove(conn))
                    {
                        Trace.TraceEvent(
                            TraceEventType.Error,
                            0,
                            "OnConnectionLost: Error removing RemoteConnection {0} from the list of active connections.",
                            conn);
                    }
                }

                conn.Dispose();

                AnyConnectionLost?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                Trace.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "OnConnectionLost: Expected sender to be a RemoteConnection but got {0}",
                    sender);
            }
        }

        /// <summary>
        /// The broadcaster and listener are stopped first so no new connection is accepted while
        /// the existing ones close; the null-conditional calls let this run before
        /// StartBroadcasting or after Dispose.
        /// </summary>
        public void StopBroadcastingAndCloseConnections()
        {
            m_broadcaster?.StopBroadcasting();
            m_tcpListener?.StopListening();

            RemoteConnection[] copy;

            lock (ActiveConnectionsLock)
            {
                // Copying under the lock lets the disconnects run without holding it, so
                // OnConnectionClosed stays free to remove entries.
                copy = ActiveConnections.ToArray();
            }

            List<Task> tasksToWaitFor = new List<Task>();

            // Disconnect each connection on its own task, waiting at most 1s in total for all of them.
            foreach (RemoteConnection conn in copy)
            {
                tasksToWaitFor.Add(
                    Task.Run(
                        () =>
                        {
                            conn.Disconnect(
                                GetType()
                                    .Name + ".StopBroadcasting: Shutting down.",
                                ConnectionCloseReason.WeAreShuttingDown,
                                true);
                        }));
            }

            // Returns false if any disconnect is still running after one second; those tasks are
            // only logged and keep running. With no connections the array is empty and the wait
            // succeeds at once.
            bool tasksComplete = Task.WaitAll(tasksToWaitFor.ToArray(), TimeSpan.FromSeconds(1));

            if (!tasksComplete)
            {
                Trace.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "StopBroadcasting: Failed to wait for all connections to close.");
            }
        }

        /// <summary>
        /// Returns loopback unconditionally, so both the listening socket and the advertised
        /// address are local to this machine.
        /// </summary>
        protected IPAddress ChooseCommunicationIpAddress()
        {
            return IPAddress.Loopback;
        }

        /// <summary>
        /// Goes to every connection in the snapshot, established or not. Only the hash of the
        /// command string is sent, with an empty payload, so the text itself never leaves this
        /// process.
        /// </summary>
        public void SendCommand(
            string commandString)
        {
            RemoteConnection[] copy;

            lock (ActiveConnectionsLock)
            {
                copy = ActiveConnections.ToArray();
            }

            foreach (RemoteConnection conn in copy)
            {
                conn.SendNewMessage(
                    EMessageEventType.EMET_CallInvokeFor,
                    HashingJuce.GetJuceHash(commandString),
                    new byte[0]);
            }
        }

        /// <summary>
        /// The lock is held for all the printing, so the listed connections cannot change part-way
        /// through.
        /// </summary>
        protected void ListConnectionsCmd()
        {
            lock (ActiveConnectionsLock)
            {

                Console.WriteLine(DebugIdentifier + " Broadcaster:");
                m_broadcaster?.Show("    ");
                if (m_onConnectionBroadcastIntervalMs != null)
                {
                    Console.WriteLine(
                        $"    We ask as our broadcaster for the shorter interval of {m_onConnectionBroadcastIntervalMs.Value}ms after a connection.");
                }

                Console.WriteLine();

                Console.WriteLine(DebugIdentifier + " Listener:");
                m_tcpListener?.Show("    ");
                Console.WriteLine();

                if (ActiveConnections.Count > 0)
                {
                    Console.WriteLine("The following connections exist for " + DebugIdentifier + " :");
                    foreach (RemoteConnection conn in ActiveConnections)
                    {
                        Console.WriteLine();
                        conn.Show("    ");
                    }
                }
                else
                {
                    Console.WriteLine("There are no connections for " + DebugIdentifier + ".");
                }
            }
        }

        private void StopHeartbeatCmd()
        {
            RemoteConnection[] copy;

            lock (ActiveConnectionsLock)
            {
                copy = ActiveConnections.ToArray();
            }

            foreach (RemoteConnection conn in copy)
            {
                // Only sets the flag on each connection; what it stops is up to RemoteConnection.
                conn.StopHeartbeat = true;
            }
        }

        /// <summary>
        /// Clearing the field after disposal makes a later StopBroadcastingAndCloseConnections skip
        /// StopListening.
        /// </summary>
        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
            {
                m_tcpListener?.Dispose();
                m_tcpListener = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
