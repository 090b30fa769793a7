/*
 * Serves a console over Telnet. The constructor starts a background thread that binds the first
 * free port of ten consecutive ones and spawns a session thread per accepted client. Each session
 * registers its stream in s_streams, negotiates options, then reads bytes. It answers IAC commands
 * and edits a line buffer with backspace and up/down history recall. It hands each finished CR LF
 * line to the WriteableReader set through SetReader. Output goes the other way through TelnetSend,
 * which broadcasts to every registered stream.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.TermMan;
using System.Runtime.InteropServices;
using PRIRORA.UtilsLib;

namespace PRIRORA.Telnet;

public class TelnetListener
{
  private const int CHAR_BS = 8;
  private const int CHAR_LF = 10;
  private const int CHAR_CR = 13;
  private const int CHAR_ESC = 27;
  private const int CHAR_SPACE = 32;
  private const int CHAR_DEL = 127;
  /// <summary>
  /// Telnet command bytes: IAC introduces each command, and WILL, WONT, DO or DONT is followed by
  /// one option code.
  /// </summary>
  private const byte WILL = 251;
  private const byte WONT = 252;
  private const byte DO = 253;
  private const byte DONT = 254;
  private const byte IAC = 255;
  private const int OPTION_NEGOTIATION_COMMAND_LENGTH = 3;
  private const int OPTION_ECHO = 1;
  private const int OPTION_SUPRESS_GO_AHEAD = 3;
  private const int OPTION_LINEMODE = 34;
  /// <summary>
  /// ANSI cursor-up and cursor-down sequences, as sent by the arrow keys; TelnetLoop compares its
  /// first three collected escape bytes with them.
  /// </summary>
  private static readonly byte[] s_upArrow = Encoding.ASCII.GetBytes("\x1b[A");
  private static readonly byte[] s_downArrow = Encoding.ASCII.GetBytes("\x1b[B");
  private static readonly byte[] s_delLine = Encoding.ASCII.GetBytes("\x1b[80D\x1b[K");
  /// <summary>
  /// Backspace, space, backspace: blanks one echoed character on the client screen and leaves the
  /// cursor there.
  /// </summary>
  private static readonly byte[] s_delChar = { CHAR_BS, CHAR_SPACE, CHAR_BS };
  /// <summary>
  /// Guards s_telnetReader, which SetReader can replace while sessions push input.
  /// </summary>
  private static readonly object s_telnetReaderLock = new();
  private static WriteableReader? s_telnetReader = null;
  private static readonly List<NetworkStream> s_streams = new();
  private static readonly SeverityTraceSource s_trace = new("Telnet");
  private static readonly SeverityTraceSource s_infoTrace = new("Telnet(info)", SourceLevels.Information);
  /// <summary>
  /// Negotiation parser state kept by HandleTelnetControlChar between bytes; being static, all
  /// session threads share it.
  /// </summary>
  private static bool s_nextByteIsTelnetControl = false;
  private static byte s_option = 0;
  /// <summary>
  /// Set by the constructor. s_echo makes sessions echo typed characters and accept
  /// suppress-go-ahead. s_lineMode false makes each session send IAC DONT LINEMODE on connect.
  /// </summary>
  private static bool s_echo;
  private static bool s_lineMode;

  public TelnetListener(int port = 23)
  {
    // Stored before the thread starts because TelnetListen reads it as the first port to try.
    s_port = port;
    s_echo = true; // default
    s_lineMode = false; // default
    Thread thr = new(TelnetListen)
    {
      IsBackground = true,
      Name = "Telnet Listener"
    };
    ThreadManager.Add(thr);
    thr.Start();
  }
  private static readonly byte[] s_carriageReturnByteArray = { CHAR_CR };

  /// <summary>
  /// Sends text to all connected clients
  /// </summary>
  public static void TelnetSend(char[] buffer, int index, int count)
  {
    // Holding the lock while writing keeps sessions from adding or removing streams
    // mid-enumeration, which would make foreach throw.
    lock (s_streams)
    {
      foreach (NetworkStream s in s_streams)
      {
        byte[] bytes = Encoding.ASCII.GetBytes(buffer, index, count);
        try
        {
          // Copies byte by byte, inserting CR ahead of each LF, so a, LF, b goes out as a, CR, LF,
          // b.
          if(RuntimeInformation.IsOSPlatform(OSPlatform.Linux) || RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
          {
            // Add extra '\r' before each newline to make telnet work (at least on linux/osx)
            for (int i = 0; i < bytes.Length; ++i)
            {
              if (bytes[i] == CHAR_LF)
              {
                s.Write(s_carriageReturnByteArray, 0, 1);
              }
              s.Write(bytes, i, 1);
            }
          }
          else
          {
            s.Write(bytes, 0, bytes.Length);
          }
        }
        catch
        {
          // ignore errors, client is gone. Client loop will remove it.
        }
      }
    }
  }

  /// <summary>
  /// Sends a char to the client
  /// </summary>
  public static void TelnetSend(char chr)
  {
    TelnetSend(new char[] { chr }, 0, 1);
  }

  /// <summary>
  /// Sends a message to a client
  /// </summary>
  private static void TelnetSendClient(NetworkStream stream, params byte[] msg)
  {
    if(msg.Length == 0 )
    {
      return;
    }
    
    try
    {
      stream.Write(msg, 0, msg.Length);
    }
    catch
    {
      // ignore errors for telnet client; loop will remove client
      return;
    }
  }

  /// <summary>
  /// Sends an Esc sequence at specifed position
  /// </summary>
  private static void TelnetSendClientDelLastChars(NetworkStream stream, int lastNum)
  {
    // ESC[nD moves the cursor n columns left and ESC[K erases to the end of the line; lastNum 5
    // yields ESC[5D ESC[K, while zero sends nothing.
    if(lastNum > 0)
    {
      string seq = $"\x1b[{lastNum:D}D\x1b[K";
      byte[] bytes = Encoding.ASCII.GetBytes(seq);
      TelnetSendClient(stream, bytes);
    }
  }

  private static void PushData(byte[] data, int length)
  {
    // Pushes one char per byte under the reader lock; with no reader set, the input is dropped.
    lock (s_telnetReaderLock)
    {
      if(s_telnetReader is not null)
      {
        s_trace.TraceEvent(TraceEventType.Verbose, 0, "Push data");
        for (int inx = 0; inx < length; inx++)
        {
          s_trace.TraceEvent(TraceEventType.Verbose, 0, "Push {0}", data[inx]);
          s_telnetReader.Push((char)data[inx]);
        }
      }
    }
  }

  private static void RemoveStream(NetworkStream stream)
  {
    lock (s_streams)
    {
      // Breaking right after Remove stops the foreach before it advances over the modified list,
      // which would throw.
      foreach (NetworkStream s in s_streams)
      {
        if (s == stream)
        {
          s_trace.TraceEvent(TraceEventType.Information, 0, "Remove stream as Telnet client goes...");
          s_streams.Remove(s);
          break;
        }
      }
    }
  }

  public static void SetReader(WriteableReader tread)
  {
    lock (s_telnetReaderLock)
    {
      s_telnetReader = tread;
    }
  }

  /// <summary>
  /// Answers negotiations with the client
  /// </summary>
  private static void HandleTelnetControlChar(byte controlChar, NetworkStream stream)
  {
    // Two-stage state machine. With no verb pending, the byte is IAC or a verb and is recorded.
    // With a verb pending, the byte is the option code and gets a reply.
    if(s_option != 0)
    {
      if(s_option == WILL)
      {
        s_trace.TraceEvent(TraceEventType.Verbose, 0, "Will {0}", controlChar);
        byte[] msg = new byte[OPTION_NEGOTIATION_COMMAND_LENGTH];
        // An offered option is accepted only for suppress-go-ahead while echoing: IAC WILL 3 is
        // answered IAC DO 3, and any other code gets IAC DONT.
        if (s_echo && controlChar == OPTION_SUPRESS_GO_AHEAD)
        {
          msg[0] = IAC;
          msg[1] = DO;
          msg[2] = OPTION_SUPRESS_GO_AHEAD;
        }
        else
        {
          msg[0] = IAC;
          msg[1] = DONT;
          msg[2] = controlChar;
        }

        // respond
        try
        {
          stream.Write(msg, 0, OPTION_NEGOTIATION_COMMAND_LENGTH);
        }
        catch 
        { 
          // ignore errors, client is gone and loop will remove it
        }
      }
      else if(s_option == WONT)
      {
        s_trace.TraceEvent(TraceEventType.Verbose, 0, "Won't {0}", controlChar);
      }
      else if(s_option== DO)
      {
        // A request to enable an option is agreed only for suppress-go-ahead while echoing; IAC DO
        // 24 gets IAC WONT 24.
        s_trace.TraceEvent(TraceEventType.Verbose, 0, "Do {0}", controlChar);
        byte[] msg = new byte[OPTION_NEGOTIATION_COMMAND_LENGTH];
        if(s_echo && controlChar == OPTION_SUPRESS_GO_AHEAD)
        {
          msg[0] = IAC;
          msg[1] = WILL;
          msg[2] = OPTION_SUPRESS_GO_AHEAD;
          stream.Write(msg, 0, OPTION_NEGOTIATION_COMMAND_LENGTH);
          // do not send CLIENT_CHANGE_TO_CHAR, we want to use line mode
        }
        else
        {
          msg[0] = IAC;
          msg[1] = WONT;
          msg[2] = controlChar;
        }

        // respond
        try
        {
          stream.Write(msg, 0, OPTION_NEGOTIATION_COMMAND_LENGTH);
        }
        catch
        { 
          // ignore errors, client is gone and loop will remove it
        }
      }
      else if (s_option == DONT)
      {
        s_trace.TraceEvent(TraceEventType.Verbose, 0, "Don't {0}", controlChar);
      }
      else
      {
        s_trace.TraceEvent(TraceEventType.Error, 0, "Error processing options!");
      }
      s_nextByteIsTelnetControl = false;
      s_option = 0;
    }
    else
    {
      // After IAC, the next byte also comes here; after a verb, the following option byte does
      // too.
      if (controlChar == IAC)
      {
        s_nextByteIsTelnetControl = true;
      }
      else if (controlChar == WILL || controlChar == WONT || controlChar == DO || controlChar == DONT)
      {
        s_nextByteIsTelnetControl = true;
        s_option = controlChar;
      }
      else
      {
        // Any other byte after IAC, such as a two-byte command, ends the command without a reply.
        s_nextByteIsTelnetControl = false;
        s_option = 0;
      }
    }
  }

  private static bool IsEscapeSequence(byte[] testSeq, byte[] knownEscSeq)
  {
    // Prefix test: only the first knownEscSeq.Length bytes are compared, so the eight-byte escBuf
    // can match a three-byte arrow sequence.
    if (testSeq.Length < knownEscSeq.Length)
    {
      return false;
    }
    for (int inx = 0; inx < knownEscSeq.Length; inx++)
    {
      if (testSeq[inx] != knownEscSeq[inx])
      {
        return false;
      }
    }
    return true;
  }

  private static int s_port;
  private static TcpListener? s_server = null;

  private static void TelnetLoop(TcpClient client)
  {
    ThreadManager.Add((string)null);
    s_trace.TraceEvent(TraceEventType.Information, 0, "Telnet loop starts");
    // Get a stream object for reading and writing
    NetworkStream stream = client.GetStream();
    // Registered first, so broadcasts from TelnetSend reach this client during negotiation too.
    lock (s_streams)
    {
      s_streams.Add(stream);
    }

    if (!s_lineMode)
    {
      // change client to char mode
      s_trace.TraceEvent(TraceEventType.Information, 0, "Asking for char mode...");
      TelnetSendClient(stream, IAC, DONT, OPTION_LINEMODE);
    }
    if (s_echo)
    {
      // ask client to echo
      s_trace.TraceEvent(TraceEventType.Information, 0, "Asking for echo mode...");
      TelnetSendClient(stream, IAC, DO, OPTION_ECHO);
    }

    try
    {
      byte[] charBuffer = new byte[256];
      int chars;
      byte prevChar = 0;
      int typedLen = 0;
      // data holds the line being edited, while typedLen counts the characters echoed on screen,
      // which history recall must erase.
      byte[] data = new byte[256];
      int dataLength = 0;
      byte[] escBuf = new byte[8];
      int escWriter = 0;
      bool escMode = false;
      History history = new();

      while ((chars = stream.Read(charBuffer, 0, charBuffer.Length)) != 0)
      {
        for (int l = 0; l < chars; ++l)
        {
          // Command bytes are consumed here and never reach the line buffer or the escape
          // handling.
          if (charBuffer[l] == IAC || s_nextByteIsTelnetControl)
          {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "Telnet gets [{0}]", charBuffer[l]);
            HandleTelnetControlChar(charBuffer[l], stream);
            continue;
          }
          else
          {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "User bytes gets [{0:X}]", charBuffer[l]);
          }
          
          char c = (char)charBuffer[l];
          // A line ends on CR followed by LF or NUL; a lone LF or NUL falls through and, being a
          // control character, is ignored.
          if (charBuffer[l] == 0 || charBuffer[l] == CHAR_LF) // not defined for char mode
          {
            // Outside an unfinished escape sequence, the line is stored in history without CR LF
            // and pushed; otherwise only the editing state is reset.
            if (prevChar == CHAR_CR)
            {
              //new line
              if(!escMode)
              {
                history.AddMessage(data, dataLength);
                if(dataLength > 0)
                {
                  // Moves the cursor back over the dataLength echoed characters and erases them
                  // before the line is pushed.
                  TelnetSendClientDelLastChars(stream, dataLength);
                }
                data[dataLength++] = CHAR_CR;
                data[dataLength++] = CHAR_LF;
                // send to application
                PushData(data, dataLength);
                typedLen = 0;
              }
              history.Reset();
              dataLength = 0;
              prevChar = 0;
              escWriter = 0;
              escMode = false;
              continue;
            }
          }

          // Backspace and DEL drop the last buffered byte; the client screen is only updated when
          // echoing.
          if (charBuffer[l] == CHAR_BS || charBuffer[l] == CHAR_DEL)
          {
            // backspace char
            if (dataLength > 0)
            {
              dataLength--;
            }
            history.Reset();
            escWriter = 0;
            escMode = false;
            if (s_echo)
            {
              TelnetSendClient(stream, s_delChar);
              if (typedLen > 0)
              {
                typedLen--;
              }
            }
          }
          else if (charBuffer[l] == CHAR_ESC)
          {
            // Esc char - start of an escape sequence
            escWriter = 0;
            escMode = true;
            // Collection restarts at every ESC, so an ESC inside a sequence starts a new one.
            escBuf[escWriter++] = charBuffer[l];
          }
          else
          {
            // Space counts as printable here, while tab and other whitespace or control bytes are
            // ignored.
            var isPrintable = (!char.IsControl(c) && !char.IsWhiteSpace(c)) || charBuffer[l] == CHAR_SPACE;
            if(escMode)
            {
              escBuf[escWriter++] = charBuffer[l];
              // A sequence is judged after exactly three bytes (ESC, '[', a letter), although
              // escBuf has room for eight.
              if(escWriter == 3)
              {
                if (IsEscapeSequence(escBuf, s_upArrow))
                {
                  // handle up arrow
                  byte[]? msg = history.PrevMessage();
                  // Recalled text replaces the buffer: the typedLen characters on screen are
                  // erased, the recalled text is written, and typedLen becomes its length.
                  if(msg != null)
                  {
                    dataLength = msg.Length;
                    Array.Copy(msg, data, dataLength);
                    // clear old input 
                    TelnetSendClientDelLastChars(stream, typedLen);
                    // send new input
                    TelnetSendClient(stream, msg);
                    typedLen = dataLength;
                  }
                  escWriter = 0;
                  escMode = false;  
                }
                else if (IsEscapeSequence(escBuf, s_downArrow))
                {
                  // handle down arrow
                  byte[]? msg = history.NextMessage();
                  if (msg != null)
                  {
                    dataLength = msg.Length;
                    Array.Copy(msg, data, dataLength);
                    // clear old input 
                    TelnetSendClientDelLastChars(stream, typedLen);
                    // send new input
                    TelnetSendClient(stream, msg);
                    typedLen = dataLength;
                  }
                  escWriter = 0;
                  escMode = false;
                }
                else
                {
                  // unknown escape sequence is ignored
                  escWriter = 0;
                  escMode = false;
                }
              }
            }
            else if (isPrintable && dataLength < data.Length - 2)
            {
              // Taken only while dataLength is below 254, so the CR LF appended on submit lands at
              // indexes 254 and 255; extra characters are neither stored nor echoed.
              data[dataLength++] = charBuffer[l];
              typedLen++;
              if (s_echo)
              {
                TelnetSendClient(stream, charBuffer[l]);
              }
            }
          }
          // Remembered so a following LF or NUL can be recognized as ending a CR-terminated line.
          prevChar = charBuffer[l];
        }
      }
    }
    catch
    {
      // client is gone or we are killing it.
      // ignore broken pipes etc.
    }
    // Reached after a normal close or any exception, so the broadcast list drops this stream.
    RemoveStream(stream);
    client.Close();
    s_trace.TraceEvent(TraceEventType.Information, 0, "Telnet loop terminates");
  }
  private static void TelnetListen()
  {
    ThreadManager.Add((string)null);
    try
    {
      IPAddress localAddr = IPAddress.Any;

      // Starting at specified port number
      // if it can not start a server on that port, we try to use next port number (max 10 tries)
      for (int i = 0; i < 10; ++i)
      {
        try
        {
          // Tries s_port through s_port+9 and stops at the first that starts; with the default 23,
          // a busy 23 leads to 24.
          s_server = new TcpListener(localAddr, s_port + i);

          // Start listening for client requests.
          s_server.Start();
          s_infoTrace.TraceEvent(TraceEventType.Information, 0, "Telnet listener created on port " + (s_port + i));
          break;
        }
        catch (Exception ex)
        {
          s_trace.TraceEvent(TraceEventType.Error, 0, "Failed creating telnet listener on port " + (s_port + i) + " [" + ex.Message + "]");
          if (i < 9)
          {
            s_trace.TraceEvent(TraceEventType.Error, 0, "Try creating telnet listener on port " + (s_port + i + 1));
          }
        }
      }

      if(s_server != null)
      {
        while (!LifetimeManagement.ApplicationHasBegunShuttingDown) // Enter the listening loop.
        {
          s_trace.TraceEvent(TraceEventType.Information, 0, "Telnet server waiting for telnet connections... ");

          // Perform a blocking call to accept requests.
          // You could also use server.AcceptSocket() here.
          TcpClient client = s_server.AcceptTcpClient();
          s_trace.TraceEvent(TraceEventType.Information, 0, "Telnet connection accepted");
          Thread thr = new(() =>TelnetLoop(client))
          {
            IsBackground = true,
            Name = "Telnet Session"
          };
          thr.Start();
          ThreadManager.Add(thr);
        }
      }

    }
    catch (SocketException ex)
    {
      // An interrupted accept is expected when shutting down and is ignored
      if (ex.SocketErrorCode != SocketError.Interrupted)
      {
        s_trace.TraceEvent(TraceEventType.Error, 0, "SocketException accepting telnet connection: {0}", ex);
      }
    }
    catch (Exception ex)
    {
      s_trace.TraceEvent(TraceEventType.Error, 0, "Unhandled exception: {0}", ex);
    }
    finally
    {
      // Stop listening
      s_server?.Stop();
    }
  }
  public static void RemoveAllClients()
  {
    s_trace.TraceEvent(TraceEventType.Information, 0, "RemoveAllClients - closing all streams");
    lock (s_streams)
    {
      foreach (NetworkStream s in s_streams)
      {
        // Close waits up to 100 ms for queued data; each session's Read then fails and the session
        // removes its own stream.
        s.Close(100);
      }
    }
  }

  public static void StopServer()
  {
    if(s_server != null)
    {
      try
      {
        // Stopping the listener interrupts the blocking accept in TelnetListen; a SocketException
        // from Stop is only logged.
        s_server.Stop();
      }
      catch (SocketException ex)
      {
        s_trace.TraceEvent(TraceEventType.Information, 0, "telnet server stopped with {0}", ex.Message);
      }
    }
  }
}
