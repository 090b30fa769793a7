/*
 * Adapts TextWriter output to TelnetListener.TelnetSend, so text written here is broadcast to
 * every connected Telnet client.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace PRIRORA.Telnet;

public class TelnetWriter : TextWriter
{
  public override void Write(char[] buffer, int index, int count)
  {
    TelnetListener.TelnetSend(buffer, index, count);
  }

  public override void Write(char value)
  {
    TelnetListener.TelnetSend(value);
  }

  public override Encoding Encoding => Console.Out.Encoding;
}
