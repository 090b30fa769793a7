/*
 * Sends and receives datagrams on one multicast group and port, using a socket that the receive
 * thread opens, joins on the provider's local interface and publishes in m_udpClient for the
 * transmit thread. Setting ReceiveEnabled or SendEnabled starts both threads on first use and
 * signals the receive thread. SendData queues items and signals the transmit thread. SetPort and
 * provider address changes close the published socket and set m_applyNewLocalIpAddress, so the
 * receive thread rebuilds the socket with the new port or interface.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkUtils
{
    /// <summary>
    /// Multicast UDP client on a fixed group address. A receive thread owns the socket's lifetime,
    /// and a transmit thread sends queued items through the current socket. Both threads are
    /// created lazily and live until the application shuts down or the client is disposed.
    /// </summary>
    public class PriroraUdpClient : IDisposable
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(PriroraUdpClient), SourceLevels.Information);

        private readonly string m_udpClientName;

        /// <summary>
        /// Null means no socket is opened and nothing is sent; SetPort also sets it to null briefly
        /// while switching ports.
        /// </summary>
        private int? m_port;
        /// <summary>
        /// Published by the receive thread after a successful join and read by the transmit thread;
        /// SetPort and SetLocalIpAddress take it under m_udpClientLock and close it to end the
        /// current receive loop.
        /// </summary>
        private UdpClient m_udpClient;
        /// <summary>
        /// Limits tracing of repeated socket errors in the receive thread; reset after each
        /// successful join.
        /// </summary>
        private readonly MaxCountThrottler m_socketExceptionTraceThrottler = new MaxCountThrottler(1);
        private readonly object m_udpClientLock = new object();

        private readonly IPAddress m_multicastAddress = IPAddress.Parse("225.0.0.37");
        /// <summary>
        /// Group address plus m_port, or null while no port is set; the transmit thread reads it
        /// once per item.
        /// </summary>
        private IPEndPoint m_multicastEndpoint;

        private readonly IHostNetworkInfoProvider m_clientNetworkInfoProvider;
        /// <summary>
        /// Interface used to join the group. It is IPAddress.Any without a provider and otherwise
        /// the parsed provider address, or null while none is known, in which case the receive
        /// thread keeps waiting.
        /// </summary>
        private IPAddress m_localIpAddress;
        /// <summary>
        /// Set under m_newLocalIpAddressLock when the port or address changes, and cleared when the
        /// receive thread takes its snapshot; while it is true, the receive loop stops and rebuilds
        /// the socket.
        /// </summary>
        private bool m_applyNewLocalIpAddress;
        private readonly object m_newLocalIpAddressLock = new object();

        /// <summary>
        /// Incremented only by EnsureThreadsCreated; the value 1 marks the single caller that
        /// creates the threads.
        /// </summary>
        private int m_createdCommsThreads;

        private bool m_receiveEnabled;
        private bool m_sendEnabled;

        private readonly Queue<TxItem> m_txQueue = new Queue<TxItem>();
        private readonly object m_txQueueLock = new object();

        /// <summary>
        /// Setting either flag, true or false, signals the receive thread; enabling also creates
        /// the threads on first use.
        /// </summary>
        public bool ReceiveEnabled
        {
            get => m_receiveEnabled;
            set
            {
                m_receiveEnabled = value;
                if (m_receiveEnabled)
                {
                    EnsureThreadsCreated();
                }
                m_startSetupAndReceive.Set();
            }
        }

        /// <summary>
        /// Auto-reset, so several setter calls made before the receive thread waits collapse into
        /// one wake-up.
        /// </summary>
        private readonly AutoResetEvent m_startSetupAndReceive = new AutoResetEvent(false);

        /// <summary>
        /// Sending also needs the socket that the receive thread opens, so this setter wakes that
        /// thread too.
        /// </summary>
        public bool SendEnabled
        {
            get => m_sendEnabled;
            set
            {
                m_sendEnabled = value;
                if (m_sendEnabled)
                {
                    EnsureThreadsCreated();
                }
                m_startSetupAndReceive.Set();
            }
        }

        /// <summary>
        /// Signalled by SendData; the transmit thread drains the whole queue on each wake-up, so
        /// coalesced signals lose no items.
        /// </summary>
        private readonly AutoResetEvent m_dataToTransmit = new AutoResetEvent(false);

        public delegate void PacketReceivedHandlerDelegate(byte[] receivedBytes);

        /// <summary>
        /// No threads start here, and with no port the multicast endpoint stays null until SetPort
        /// supplies one. A provider is subscribed for address changes and read at once through
        /// SetLocalIpAddress.
        /// </summary>
        public PriroraUdpClient(int? port, IHostNetworkInfoProvider ipNetworkInfoProvider, string udpClientName)
        {
            m_port = port;
            m_udpClientName = udpClientName;

            if (m_port.HasValue)
            {
                m_multicastEndpoint = new IPEndPoint(m_multicastAddress, m_port.Value);
            }

            if (ipNetworkInfoProvider != null)
            {
                m_clientNetworkInfoProvider = ipNetworkInfoProvider;
                m_clientNetworkInfoProvider.IpAddressChanged += ClientAdapterConfigOnIpAddressChanged;
                SetLocalIpAddress();
            }
            else
            {
                m_localIpAddress = IPAddress.Any;
            }
        }

        /// <summary>
        /// Asserts that the handler is non-null and is set only once.
        /// </summary>
        public void SetReceivedPacketHandler(PacketReceivedHandlerDelegate packetReceivedHandler)
        {
            PriroraAssert.Assert(m_udpPacketReceivedHandler == null);
            PriroraAssert.Assert(packetReceivedHandler != null);
            m_udpPacketReceivedHandler = packetReceivedHandler;
        }

        private PacketReceivedHandlerDelegate m_udpPacketReceivedHandler;

        /// <summary>
        /// The same port, including null to null, returns at once. Otherwise the port is cleared
        /// first, so the receive thread cannot reopen on the old port. The current socket is then
        /// closed, which makes its pending Receive fail. Finally the new port, endpoint and apply
        /// flag are set together under the lock the receive thread snapshots with.
        /// </summary>
        public void SetPort(int? port)
        {
            if (port == m_port)
            {
                return;
            }

            // Disable receive functionality while we switch sockets to avoid
            // trying to allocate the new and old port simultaneously.
            m_port = null;

            try
            {
                UdpClient tempUdpClient;
                lock (m_udpClientLock)
                {
                    tempUdpClient = m_udpClient;
                    m_udpClient = null;
                }

                tempUdpClient?.Close();
            }
            catch (SocketException ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, m_udpClientName + " SetListenerPort: SocketException {0}: {1}", ex.ErrorCode, ex.Message);
            }

            lock (m_newLocalIpAddressLock)
            {
                m_port = port;
                m_applyNewLocalIpAddress = true;

                m_multicastEndpoint = m_port.HasValue
                    ? new IPEndPoint(m_multicastAddress, m_port.Value)
                    : null;
            }
        }

        /// <summary>
        /// The plain read skips the atomic increment once threads exist. When two callers race past
        /// it, only the one whose increment returns 1 creates threads.
        /// </summary>
        private void EnsureThreadsCreated()
        {
            if (m_createdCommsThreads == 0)
            {
                if (Interlocked.Increment(ref m_createdCommsThreads) == 1)
                {
                    CreateThreads();
                }
            }
        }

        /// <summary>
        /// Items are dropped without notice while SendEnabled is false. delayAfterSend is in
        /// milliseconds, and the transmit thread applies it after this item's send.
        /// </summary>
        public void SendData(byte[] data, int delayAfterSend = 0)
        {
            if (!SendEnabled)
            {
                return;
            }

            lock (m_txQueueLock)
            {
                m_txQueue.Enqueue(new TxItem(data, delayAfterSend));
            }

            m_dataToTransmit.Set();
        }

        /// <summary>
        /// A null payload becomes an empty array, which the transmit thread does not send but whose
        /// delay it still applies. Delays over 1000 ms assert and are clamped, so 5000 becomes
        /// 1000.
        /// </summary>
        private class TxItem
        {
            private static readonly byte[] s_noData = Array.Empty<byte>();

            public TxItem(byte[] data, int delayAfterSend = 0)
            {
                Data = data ?? s_noData;
                if (delayAfterSend > 1000)
                {
                    PriroraAssert.Assert(false, "PriroraUdpClient requested to delay for too long: " + delayAfterSend);
                    delayAfterSend = 1000;
                }
                DelayAfterSend = delayAfterSend;
            }

            public byte[] Data { get; }
            public int DelayAfterSend { get; }
        }

        /// <summary>
        /// Background threads do not keep the process alive; each is passed to ThreadManager.Add
        /// before it starts.
        /// </summary>
        private void CreateThreads()
        {
            Thread setupAndReceiveThread = new Thread((ClientSetupAndReceiveThread))
            {
                IsBackground = true,
                Name = m_udpClientName + " Rx"
            };
            ThreadManager.Add(setupAndReceiveThread);
            setupAndReceiveThread.Start();

            Thread transmitThread = new Thread((ClientTransmitThread))
            {
                IsBackground = true,
                Name = m_udpClientName + " Tx"
            };
            ThreadManager.Add(transmitThread);
            transmitThread.Start();
        }

        private void ClientAdapterConfigOnIpAddressChanged(object sender, IpAddressChangeEventArgs e)
        {
            SetLocalIpAddress();
        }

        /// <summary>
        /// Clears the address first, then detaches and closes the published socket so the receive
        /// loop leaves its Receive. An empty provider address yields null and a warning, and a
        /// parseable one is stored with the apply flag under m_newLocalIpAddressLock. A string that
        /// IPAddress.Parse rejects is only traced, leaving the address null, so while enabled the
        /// receive thread keeps retrying every two seconds until a later change supplies a valid
        /// address.
        /// </summary>
        private void SetLocalIpAddress()
        {
            PriroraAssert.Assert(m_clientNetworkInfoProvider != null);

            m_localIpAddress = null;

            try
            {
                UdpClient tempUdpClient;
                lock (m_udpClientLock)
                {
                    tempUdpClient = m_udpClient;
                    m_udpClient = null;
                }

                tempUdpClient?.Close();
            }
            catch (SocketException ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, m_udpClientName + " SetLocalIpAddress: SocketException {0}: {1}", ex.ErrorCode, ex.Message);
            }

            string localIp = string.Empty;
            try
            {
                localIp = m_clientNetworkInfoProvider.IpAddress;

                IPAddress ip;
                if (string.IsNullOrEmpty(localIp))
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, "SetLocalIpAddress: no valid local IP address found for client \"{0}\"", m_udpClientName);
                    ip = null;
                }
                else
                {
                    ip = IPAddress.Parse(localIp);
                }

                s_trace.TraceEvent(TraceEventType.Information, 0, "{0} setting client local IP address to {1}", m_udpClientName, (ip != null) ? localIp : "null (\"" + localIp + "\")");

                lock (m_newLocalIpAddressLock)
                {
                    m_localIpAddress = ip;
                    m_applyNewLocalIpAddress = true;
                }
            }
            catch (FormatException)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "{0} given invalid IP address {1}", m_udpClientName, localIp);
            }
        }

        /// <summary>
        /// The outer loop waits for a setter signal and returns once the event is disposed. The
        /// inner loop runs while either flag is set: it snapshots address and port, opens a socket
        /// bound to the port, joins the group on that interface and receives until both flags clear
        /// or the apply flag is set. Each rebuild, failure or missing address leads back to the
        /// snapshot, after a pause for failures and missing values.
        /// </summary>
        private void ClientSetupAndReceiveThread()
        {
            ThreadManager.Add();
            while (!LifetimeManagement.ApplicationHasBegunShuttingDown)
            {
                try
                {
                    m_startSetupAndReceive.WaitOne();
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                while ((ReceiveEnabled || SendEnabled) && !LifetimeManagement.ApplicationHasBegunShuttingDown)
                {
                    try
                    {
                        IPAddress localIpAddress;
                        int? port;
                        lock (m_newLocalIpAddressLock)
                        {
                            // Clearing the flag in the same lock as the snapshot means any change
                            // made after this point sets it again and ends the next receive loop.
                            m_applyNewLocalIpAddress = false;
                            localIpAddress = m_localIpAddress;
                            port = m_port;
                        }

                        if ((localIpAddress != null) && (port != null))
                        {
                            UdpClient udpClient = null;
                            try
                            {
                                // Bound to the port on all local addresses; the local interface
                                // only selects where the group is joined.
                                udpClient = new UdpClient(port.Value);
                                // Datagrams this host sends to the group are not delivered back to
                                // it.
                                udpClient.MulticastLoopback = false;
                                udpClient.JoinMulticastGroup(m_multicastAddress, localIpAddress);

                                m_socketExceptionTraceThrottler.ResetState();

                                lock (m_udpClientLock)
                                {
                                    m_udpClient = udpClient;
                                }

                                // The conditions are checked only after Receive returns, so a
                                // change takes effect at the next datagram or when another thread
                                // closes this socket.
                                while ((ReceiveEnabled || SendEnabled) && !m_applyNewLocalIpAddress)
                                {
                                    IPEndPoint receiveEndpoint = null;
                                    // Blocks until a datagram arrives; receiveEndpoint is filled
                                    // with the sender, which is not used.
                                    byte[] buf = udpClient.Receive(ref receiveEndpoint);

                                    // A failing handler is traced, and the socket stays open for
                                    // the next datagram; with only sending enabled, datagrams are
                                    // read and discarded.
                                    try
                                    {
                                        if (ReceiveEnabled)
                                        {
                                            OnUdpPacketReceived(buf);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        s_trace.TraceEvent(TraceEventType.Error, 0, m_udpClientName + " ClientSetupAndReceiveThread: Exception processing message: {0}", ex);
                                    }
                                }
                            }
                            finally
                            {
                                // Unpublished before closing so the transmit thread stops using
                                // it; this runs on every exit path, including a failed join.
                                lock (m_udpClientLock)
                                {
                                    m_udpClient = null;
                                }
                                udpClient?.Close();
                            }
                        }
                        else
                        {
                            // Failed to set up client to receive UDP broadcasts... wait for a bit before we try again...
                            Thread.Sleep(2000);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Socket errors, such as a port already in use or a closed socket, go
                        // through the throttler, while other exceptions are always traced; the
                        // one-second pause keeps a failing setup from spinning.
                        if (ex is SocketException sx)
                        {
                            if (!m_socketExceptionTraceThrottler.ShouldThrottle())
                            {
                                s_trace.TraceEvent(TraceEventType.Error, 0, m_udpClientName + " ClientSetupAndReceiveThread: SocketException {0}: {1}", sx.ErrorCode, ex.Message);
                            }
                        }
                        else
                        {
                            s_trace.TraceEvent(TraceEventType.Error, 0, m_udpClientName + " ClientSetupAndReceiveThread: Exception: {0}", ex);
                        }

                        Thread.Sleep(1000);
                    }
                }
            }
        }

        /// <summary>
        /// Waits for a SendData signal, then drains the queue one item at a time, holding the queue
        /// lock only for the dequeue so sends and delays do not block SendData. Items taken while
        /// sending is disabled are discarded with no delay. An item is also not sent when it is
        /// empty, no endpoint is set or no socket is published.
        /// </summary>
        private void ClientTransmitThread()
        {
            ThreadManager.Add();
            while (!LifetimeManagement.ApplicationHasBegunShuttingDown)
            {
                try
                {
                    m_dataToTransmit.WaitOne();
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                bool emptyTxQueue = false;
                while (!emptyTxQueue)
                {
                    TxItem txItem = null;
                    lock (m_txQueueLock)
                    {
                        if (m_txQueue.Count > 0)
                        {
                            txItem = m_txQueue.Dequeue();
                        }
                        else
                        {
                            emptyTxQueue = true;
                        }
                    }

                    if (SendEnabled && txItem != null)
                    {
                        byte[] message = txItem.Data;
                        int messageLength = message.Length;
                        // Read once, so a concurrent SetPort cannot swap the endpoint between the
                        // check and the send.
                        IPEndPoint multicastEndpoint = m_multicastEndpoint;

                        if ((messageLength > 0) && (multicastEndpoint != null))
                        {
                            try
                            {
                                m_udpClient?.Send(message, messageLength, multicastEndpoint);
                            }
                            catch (Exception ex)
                            {
                                if (ex is SocketException sx)
                                {
                                    s_trace.TraceEvent(TraceEventType.Error, 0, m_udpClientName + " SendData: SocketException {0}: {1}", sx.ErrorCode, ex.Message);
                                }
                                else
                                {
                                    s_trace.TraceEvent(TraceEventType.Error, 0, m_udpClientName + " SendData: Exception: {0}", ex);
                                }
                            }
                        }

                        // The delay runs even when the send was skipped for an empty payload, a
                        // missing endpoint or a missing socket.
                        if (txItem.DelayAfterSend > 0)
                        {
                            // Waiting until we can guarantee that no packets are
                            // lost at DHT startup proves problematic... instead we
                            // just delay here a little to allow the responder code
                            // a chance to see this unveil client request.

                            Thread.Sleep(txItem.DelayAfterSend);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With no handler set, received packets are discarded.
        /// </summary>
        protected void OnUdpPacketReceived(byte[] msg)
        {
            m_udpPacketReceivedHandler?.Invoke(msg);
        }

        /// <summary>
        /// Disposing the published socket makes a blocked Receive fail. The receive thread then
        /// finds both flags cleared and returns to its wait on the disposed event.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_receiveEnabled = false;
                m_sendEnabled = false;
                m_startSetupAndReceive?.Set();
                m_dataToTransmit?.Set();
                m_startSetupAndReceive?.Dispose();
                m_dataToTransmit?.Dispose();
                // Clearing the flags and waking both threads lets them leave their loops and
                // exit when they next wait on a disposed event.
                m_udpClient?.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
