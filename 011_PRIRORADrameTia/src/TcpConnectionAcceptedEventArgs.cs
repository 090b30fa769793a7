/*
 * Event data that hands the Socket of a newly accepted TCP connection to handlers.
 */
namespace PRIRORA.DrameTia
{
  using System;
  using System.Net.Sockets;

  public class TcpConnectionAcceptedEventArgs : EventArgs
  {
    public TcpConnectionAcceptedEventArgs(Socket connection)
    {
      this.Connection = connection;
    }

    public Socket Connection { get; }
  }
}
