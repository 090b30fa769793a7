/*
 * Sends framed messages as UDP datagrams to one remote endpoint. The constructor creates a
 * UdpClient connected to that endpoint. SendUdpMessage builds a packet with
 * CommsUtils.CreateMessagePacket from the type, destination, stored header and value bytes, and
 * passes it to SendUdp. A failed send disposes the client, and the next send creates a new one
 * through GetClient. One-shot warning flags keep repeated failures from flooding the log, and
 * after Disconnect every send is dropped with a single warning.
 */
namespace PRIRORA.DrameTia
{
  using System;
  using System.Diagnostics;
  using System.Globalization;
  using System.Net;
  using System.Net.Sockets;
  using PRIRORA.Severity;

  public class UdpSender : IDisposable
  {
    private static readonly SeverityTraceSource s_trace =
      new SeverityTraceSource(nameof(UdpSender), SourceLevels.Information);

    // Instance variables

    private readonly String m_debugId;
    /// <summary>
    /// Passed to every CreateMessagePacket call; this class never modifies it.
    /// </summary>
    private readonly Byte[] m_messagePacketHeader;
    private readonly IPEndPoint m_remoteEndPoint;

    private UdpClient m_udpClient = null;
    /// <summary>
    /// Set by Disconnect and never cleared in this class, so disconnecting is one-way.
    /// </summary>
    private Boolean m_disconnecting = false;
    private Boolean m_warnedOfSendingWhileDisconnecting = false;
    /// <summary>
    /// Set on the first send error and cleared by the next successful send, so only the first
    /// failure and the recovery are logged.
    /// </summary>
    private Boolean m_warnedOfBadSend = false;
    private Boolean m_warnedOfBadClose = false;

    // Properties (construction)
    public UdpSender(IPEndPoint remoteEndpoint, String debugId, Byte[] messagePacketHeader)
    {
      this.m_debugId = debugId;
      this.m_messagePacketHeader = messagePacketHeader;
      this.m_remoteEndPoint = remoteEndpoint;

      try
      {
        // Connect on UDP fixes the default destination, so Send can be called without an endpoint.
        this.m_udpClient = new UdpClient();
        this.m_udpClient.Connect(this.m_remoteEndPoint);
      }
      catch (Exception ex)
      {
        s_trace.TraceEvent(TraceEventType.Error, 0, $"UdpSender: Failed to create and connect UDP client because {ex}");
        // A failed setup leaves m_udpClient null, and the first send tries again through
        // GetClient.
        this.KillClient();
      }
    }

    private void SendUdp(Byte[] byteData)
    {
      try
      {
        if (!this.m_disconnecting)
        {
          // If GetClient itself throws, the catch below handles it like a failed send.
          this.GetClient().Send(byteData, byteData.Length);

          if (this.m_warnedOfBadSend)
          {
            s_trace.TraceEvent(TraceEventType.Information, 0, $"{this.m_debugId}: UDP data sent OK (on thread {Environment.CurrentManagedThreadId})");
            this.m_warnedOfBadSend = false;
          }
        }
        else
        {
          if (!this.m_warnedOfSendingWhileDisconnecting)
          {
            s_trace.TraceEvent(TraceEventType.Error, 0, this.m_debugId + ": Asked to send UDP data but connection is disconnecting...");
            this.m_warnedOfSendingWhileDisconnecting = true;
          }
        }
      }
      catch (Exception ex)
      {
        if (!this.m_warnedOfBadSend)
        {
          s_trace.TraceEvent(TraceEventType.Error, 0, $"{this.m_debugId}: Error sending UDP data (on thread {Environment.CurrentManagedThreadId}): {ex}");
          this.m_warnedOfBadSend = true;
        }
        // Dropping the client makes GetClient build and connect a fresh one on the next send.
        this.KillClient();
      }
    }

    private UdpClient GetClient()
    {
      // Client can be set to null if killed
      if (this.m_udpClient == null)
      {
        // Rebuilds after KillClient or a failed constructor; an exception here reaches SendUdp's
        // catch.
        this.m_udpClient = new UdpClient();
        this.m_udpClient.Connect(this.m_remoteEndPoint);
      }
      return this.m_udpClient;
    }

    private void KillClient()
    {
      try
      {
        this.m_udpClient?.Close();
        this.m_udpClient?.Dispose();
        this.m_udpClient = null;
      }
      catch (Exception ex)
      {
        if (!this.m_warnedOfBadClose)
        {
          s_trace.TraceEvent(TraceEventType.Error, 0, $"KillClient: Failed to close UDP client because {ex}");
          this.m_warnedOfBadClose = true;
        }
      }
    }

    /// <summary>
    /// The whole packet goes out as a single datagram.
    /// </summary>
    public void SendUdpMessage(EMessageEventType messageType, Int64 whereTo, Byte[] valueBytes)
    {
      var byteData = CommsUtils.CreateMessagePacket(messageType, whereTo, this.m_messagePacketHeader, valueBytes);
      this.SendUdp(byteData);
    }

    public void Disconnect(String reason)
    {
      s_trace.TraceEvent(TraceEventType.Information, 0, this.m_debugId + ": Disconnect: Called because \"" + reason + "\"");
      // Set before closing, so later sends take the warn-and-skip path instead of GetClient
      // recreating the client.
      this.m_disconnecting = true;
      try
      {
        this.m_udpClient?.Close();
      }
      catch (Exception ex)
      {
        s_trace.TraceEvent(TraceEventType.Error, 0, $"Disconnect: Error closing client was {ex}");
      }
    }

    public override String ToString()
    {
      return $"[Connected: {(this.m_udpClient?.Client?.Connected != null ? "Yes" : "No")} | Port: {(this.m_udpClient?.Client != null ? ((IPEndPoint)this.m_udpClient.Client.LocalEndPoint).Port.ToString(CultureInfo.InvariantCulture) : "Not connected")} | Disconnecting: {this.m_disconnecting} ]";
    }

    // IDisposable support

    protected virtual void Dispose(Boolean canDisposeManagedResources)
    {
      if (canDisposeManagedResources)
      {
        this.m_udpClient?.Dispose();
      }
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
