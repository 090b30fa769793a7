/*
 * Receives UDP datagrams on a background thread and splits each one into framed messages for
 * subscribers. StartReceiving launches ReceiveThread. That thread binds a UdpClient to a port the
 * OS picks on the given address, reports the port through ReceivePortOpened, then loops on
 * Receive. A datagram may hold several messages, each an 8-byte header with its payload size at
 * offset 4, and each complete one is copied out and raised through MessageReceived on the receive
 * thread. Socket failures close the client, and the loop binds again after a pause of up to four
 * seconds.
 */
namespace PRIRORA.DrameTia
{
  using System;
  using System.Diagnostics;
  using System.Net;
  using System.Net.Sockets;
  using System.Threading;
  using PRIRORA.Severity;
  using PRIRORA.UtilsLib;

  /// <summary>
  /// Carries the local port the receiver is bound to, raised after each successful bind.
  /// </summary>
  public class UdpPortOpenedEventArgs : EventArgs
  {
    public UdpPortOpenedEventArgs(Int32 port)
    {
      this.Port = port;
    }

    public Int32 Port { get; }
  }

  /// <summary>
  /// Carries one message cut out of a datagram, including its 8-byte header.
  /// </summary>
  public class UdpMessageReceivedEventArgs : EventArgs
  {
    public UdpMessageReceivedEventArgs(Byte[] message)
    {
      this.Message = message;
    }

    public Byte[] Message { get; }
  }

  public class UdpReceiver : IDisposable
  {
    private static readonly SeverityTraceSource s_trace =
      new SeverityTraceSource(nameof(UdpReceiver), SourceLevels.Information);

    // Instance variables

    private readonly AutoResetEvent m_receiveThreadContinueEvent = new AutoResetEvent(false);
    /// <summary>
    /// Manual-reset, so once ReceiveThread sets it at exit it stays set for StopReceiving's wait.
    /// </summary>
    private readonly EventWaitHandle m_waitForReceiveThreadToFinish = new EventWaitHandle(false, EventResetMode.ManualReset);
    private readonly IPAddress m_ipAddress;
    private readonly String m_debugId;

    /// <summary>
    /// Checked by ReceiveThread on every loop pass and set only by StopReceiving.
    /// </summary>
    private Boolean m_stopReceiveThread = false;
    private Boolean m_forceReceiverReconnect = false;
    private Boolean m_receiveThreadRunning = false;
    /// <summary>
    /// Null means not bound; ReceiveThread treats null as the cue to try binding again.
    /// </summary>
    private UdpClient m_udpClientReceiver = null;
    /// <summary>
    /// Zero until the first bind succeeds, then the port the OS chose.
    /// </summary>
    private Int32 m_udpReceivePort = 0;

    // External events

    /// <summary>
    /// Signalled once the UDP receiver port is opened.
    /// </summary>
    public event EventHandler<UdpPortOpenedEventArgs> ReceivePortOpened;

    /// <summary>
    /// Signalled when a UDP message is received.
    /// </summary>
    public event EventHandler<UdpMessageReceivedEventArgs> MessageReceived;

    /// <summary>
    /// Only stores the bind address and the label used in thread names and log lines; no socket is
    /// opened until the thread runs.
    /// </summary>
    public UdpReceiver(IPAddress ipAddress, String debugId)
    {
      this.m_ipAddress = ipAddress;
      this.m_debugId = debugId;
    }

    /// <summary>
    /// Begin listening for UDP messages
    /// </summary>
    public void StartReceiving()
    {
      // A background thread, so it does not keep the process alive on exit.
      Thread thread = new Thread(this.ReceiveThread) { IsBackground = true, Name = "UDP Receive Thread " + this.m_debugId };
      ThreadManager.Add(thread);
      thread.Start();
    }

    /// <summary>
    /// Stop listening for UDP messages
    /// </summary>
    public void StopReceiving()
    {
      // The flag is set before the event, so the woken thread sees it when it rechecks the loop
      // condition.
      this.m_stopReceiveThread = true;
      this.m_receiveThreadContinueEvent.Set();
      // Returns only after ReceiveThread sets this event on its way out, so this call belongs
      // after StartReceiving.
      this.m_waitForReceiveThreadToFinish.WaitOne();
    }

    private void ConnectUdpReceiverClient(Int32 connectAttemptCount)
    {
      // Logging is skipped for attempts the throttler marks, so repeated bind failures do not
      // flood the trace.
      Boolean log = !ExpBackoffThrottler.ShouldThrottle(connectAttemptCount);

      if (log)
      {
        s_trace.TraceEvent(TraceEventType.Verbose, 0, $"{this.m_debugId}: Attempt {connectAttemptCount} to enable receive meter data messages on port {this.m_udpReceivePort}.");
      }

      try
      {
        // Port 0 lets the OS pick a free port; the real number is read back from LocalEndPoint
        // below.
        var endPoint = new IPEndPoint(this.m_ipAddress, 0);
        this.m_udpClientReceiver = new UdpClient(endPoint);
        // A one-second timeout makes an idle Receive throw SocketError.TimedOut, so the loop
        // rechecks the stop flag and the shutdown state about once a second.
        this.m_udpClientReceiver.Client.ReceiveTimeout = 1000;

        this.m_udpReceivePort = ((IPEndPoint) this.m_udpClientReceiver.Client.LocalEndPoint).Port;

        // Raised on the receive thread after every successful bind, so a rebind after an error
        // reports the new port again.
        this.ReceivePortOpened?.Invoke(this, new UdpPortOpenedEventArgs(this.m_udpReceivePort));

        s_trace.TraceEvent(TraceEventType.Verbose, 0, $"{this.m_debugId}: Created UDP client for remote connection (on attempt {connectAttemptCount}) with port number {this.m_udpReceivePort}.");
      }
      catch (SocketException ex)
      {
        // On failure m_udpClientReceiver stays null, which sends ReceiveThread into its
        // wait-and-retry branch.
        if (log)
        {
          s_trace.TraceEvent(TraceEventType.Error, 0, $"{this.m_debugId}: Failed to create UDP client (connection attempt {connectAttemptCount}) : {ex}");
        }
      }
    }

    private void CloseUdpReceiverConnection(Int32 connectAttemptCount)
    {
      Boolean log = !ExpBackoffThrottler.ShouldThrottle(connectAttemptCount);

      try
      {
        if (this.m_udpClientReceiver != null)
        {
          if (log)
          {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"{this.m_debugId} Closing UDP connection (attempt {connectAttemptCount}) on port {this.m_udpReceivePort}.");
          }

          this.m_udpClientReceiver.Close();
        }
      }
      catch (Exception ex)
      {
        if (log)
        {
          s_trace.TraceEvent(TraceEventType.Error, 0, $"{this.m_debugId}: Failed to Close UdpClient (connection attempt {connectAttemptCount}): {ex}");
        }
      }
      // Cleared even when Close throws, so the next loop pass binds a new client instead of
      // reusing a broken one.
      this.m_udpClientReceiver = null;
    }

    private void ReceiveThread()
    {
      ThreadManager.Add();
      this.m_receiveThreadRunning = true;
      // Counts bind attempts for the log throttle; it is reset to zero only on a forced reconnect.
      Int32 connectAttemptCount = 0;

      while (!LifetimeManagement.ApplicationHasBegunShuttingDown && !this.m_stopReceiveThread)
      {
        try
        {
          if (this.m_forceReceiverReconnect)
          {
            this.m_forceReceiverReconnect = false;
            connectAttemptCount = 0;
            this.CloseUdpReceiverConnection(connectAttemptCount);
          }

          if (this.m_udpClientReceiver != null)
          {
            IPEndPoint endPoint = null;
            // Blocks for at most the one-second timeout; endPoint receives the sender's address,
            // which the loop does not use.
            Byte[] message = this.m_udpClientReceiver.Receive(ref endPoint);
            Int32 messageLength = message.Length;

            if (messageLength > 0)
            {
              IntegerBufferCopy.CopyUInt32FromByteArray(message, 0);

              // Payload size of the first message, read from byte 4 of its header.
              UInt32 thisMessageSize = IntegerBufferCopy.CopyUInt32FromByteArray(message, CommsConstants.MessageSizePosition);

              Int32 startIndex = 0;

              // Example: for a 40-byte datagram whose first size is 12, a 20-byte message is
              // copied and startIndex becomes 20. The size at byte 24 is then read, and if it is
              // 12, a second message ends exactly at byte 40. The next size would need bytes 44 to
              // 48, so it becomes 0 and the loop stops. A trailing partial message is dropped.
              while (thisMessageSize > 0 && (startIndex + thisMessageSize + CommsConstants.JuceHeaderSize) <= messageLength)
              {
                UInt32 messageSizeWithJuceHeader = thisMessageSize + CommsConstants.JuceHeaderSize;
                // Each message gets its own array, so a handler receives exactly one message with
                // its header and nothing after it.
                Byte[] copiedMessage = new Byte[messageSizeWithJuceHeader];
                Buffer.BlockCopy(message, startIndex, copiedMessage, 0, Convert.ToInt32(messageSizeWithJuceHeader));
                startIndex += Convert.ToInt32(messageSizeWithJuceHeader);

                this.MessageReceived?.Invoke(this, new UdpMessageReceivedEventArgs(copiedMessage));

                // The next size is read only when its four bytes lie inside the datagram;
                // otherwise 0 ends the loop.
                thisMessageSize = (startIndex + CommsConstants.MessageSizePosition + sizeof(UInt32) <= messageLength)
                  ? IntegerBufferCopy.CopyUInt32FromByteArray(message, startIndex + CommsConstants.MessageSizePosition)
                  : 0;
              }
            }
          }
          else
          {
            // Incremented before each bind, so the first attempt logs as 1.
            connectAttemptCount++;
            this.ConnectUdpReceiverClient(connectAttemptCount);

            // The continue event lets StopReceiving cut this four-second pause short.
            if (this.m_udpClientReceiver == null)
            {
              // Wait 4 seconds or until we get a signal to continue
              this.m_receiveThreadContinueEvent.WaitOne(4000);
            }
          }
        }
        catch (Exception ex)
        {
          // Only log receive errors if they aren't a simple timeout
          if (!(ex is SocketException socketException && socketException.SocketErrorCode == SocketError.TimedOut))
          {
            // Timeouts skip this block and leave the client open. Any other error is logged, the
            // client is closed, and the thread pauses before the null-client branch binds again.
            if (ex is SocketException socketException2)
            {
              s_trace.TraceEvent(TraceEventType.Error, 0, $"{this.m_debugId}: Exception when receiving UDP is a SocketException with error code {socketException2.SocketErrorCode} : {ex}");
            }
            else
            {
              s_trace.TraceEvent(TraceEventType.Error, 0, $"{this.m_debugId}: Exception when receiving UDP : {ex}");
            }

            this.CloseUdpReceiverConnection(connectAttemptCount);

            // Wait 4 seconds or until we get a signal to continue
            this.m_receiveThreadContinueEvent.WaitOne(4000);
          }
        }
      }
      // Runs after both loop exits, a stop request or application shutdown, so the socket is
      // released before the finish event is set.
      this.CloseUdpReceiverConnection(connectAttemptCount);
      this.m_receiveThreadRunning = false;
      this.m_waitForReceiveThreadToFinish.Set();
    }

    public override String ToString()
    {
      return $"[IPAddress: {this.m_ipAddress} | Port: {this.m_udpReceivePort} | Receiving: {this.m_receiveThreadRunning} | Stopping: {this.m_stopReceiveThread}]";
    }

    // IDisposable support

    protected virtual void Dispose(Boolean canDisposeManagedResources)
    {
      if (canDisposeManagedResources)
      {
        // StopReceiving is called only while the thread is running, since otherwise nothing would
        // set the event it waits on.
        if (this.m_receiveThreadRunning)
        {
          // Stop the thread
          this.StopReceiving();
        }

        this.m_udpClientReceiver?.Dispose();
        this.m_receiveThreadContinueEvent?.Dispose();
        this.m_waitForReceiveThreadToFinish?.Dispose();
      }
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
