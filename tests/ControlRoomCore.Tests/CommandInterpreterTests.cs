/*
 * Runs the command interpreter against a real loopback telnet server. One fixture, shared by the
 * class's tests, routes Console input and output through the telnet reader and writer, registers
 * an ADD command and starts the interpreter loop. The telnet tests each open a new session, type a
 * line and read until the expected text and a later prompt appear. They then check the answer and
 * the values the ADD handler records. The other tests drive MultiWriter, WriteableReader,
 * MultiReader and History directly, without the server.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using PRIRORA.CmdInterp;
using PRIRORA.Telnet;
using PRIRORA.TermMan;
using Xunit;

namespace ControlRoomCore.Tests
{
    /// <summary>
    /// The telnet console as TelnetAndSeverityInit joins it: telnet input feeds Console.In, the
    /// interpreter loop reads it, and the console output goes back to the telnet clients.
    /// </summary>
    public sealed class TelnetConsoleFixture : IDisposable
    {
        /// <summary>
        /// Counts ADD runs. The interpreter thread increments it, and tests compare it before and
        /// after typing a line, because the shared fixture keeps counts from earlier tests.
        /// </summary>
        public int Runs;
        public string LastArgs;

        public TelnetConsoleFixture()
        {
            // One WriteableReader is both Console.In and the telnet listener's reader, so
            // characters typed at any session reach the interpreter's input.
            var reader = new WriteableReader();
            var output = new MultiWriter("Test console output", new TelnetWriter());
            Console.SetOut(output);
            Console.SetIn(reader);
            // The interpreter gets the same writer object as Console.Out, so its own output also
            // goes to the telnet clients.
            Interp.Instance.SetWriter(output);
            Interp.Instance.RootPrompt = "ControlRoomCore";
            // The switch has short name 'n' and long name "negate". The handler asks for the long
            // name, so typing -n shows as True in LastArgs.
            Interp.Instance.FindOrAddLevel("TestCmds", "Test commands").AddCmd(new Cmd("ADD", "<a> <b> [-n] Add two numbers.", args =>
            {
                Runs++;
                args.GetInt32ValueForArgument("a", out int a);
                args.GetInt32ValueForArgument("b", out int b);
                LastArgs = $"{a} {b} {args.ArgumentIsPresent("negate")}";
                // With the switch, 2 and 40 give "SUM IS -42"; without it they give "SUM IS 42".
                Console.WriteLine("SUM IS {0}", args.ArgumentIsPresent("negate") ? -(a + b) : a + b);
            }, new MandatoryArgument("a", "First number"), new MandatoryArgument("b", "Second number"), new SwitchArgument('n', "negate", "Negate the sum")));

            Port = FreeLoopbackPort();
            TelnetListener.SetReader(reader);
            // The listener object is not kept; Dispose stops the server through the static
            // TelnetListener.StopServer.
            new TelnetListener(Port);
            // A background thread keeps the loop from holding up the constructor and does not keep
            // the test process alive.
            new Thread(() => Interp.Instance.CmdInterpLoop(Array.Empty<string>(), "-B")) { IsBackground = true }.Start();
        }

        public int Port { get; }

        private static int FreeLoopbackPort()
        {
            // Binding to port 0 lets the OS choose a free port, which is read from LocalEndpoint
            // before the socket is released.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// xUnit disposes a class fixture once, after every test of the class has run.
        /// </summary>
        public void Dispose() => TelnetListener.StopServer();
    }

    public class CommandInterpreterTests : IClassFixture<TelnetConsoleFixture>
    {
        private readonly TelnetConsoleFixture m_console;

        public CommandInterpreterTests(TelnetConsoleFixture console)
        {
            m_console = console;
        }

        /// <summary>
        /// Types a line at a new telnet session and returns what the session receives until the
        /// expected text and the prompt after it arrive, or the time runs out.
        /// </summary>
        private string Type(string line, string expected)
        {
            using var client = ConnectWithRetry();
            var stream = client.GetStream();
            // The short timeout makes Read throw IOException when nothing arrives. The loop
            // swallows it so it can recheck the deadline and the answer.
            stream.ReadTimeout = 200;
            Thread.Sleep(200);
            var bytes = Encoding.ASCII.GetBytes(line + "\r\n");
            stream.Write(bytes, 0, bytes.Length);

            var received = new StringBuilder();
            var buffer = new byte[1024];
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (DateTime.UtcNow < deadline && !AnsweredWith(received.ToString(), expected))
            {
                try
                {
                    int n = stream.Read(buffer, 0, buffer.Length);
                    // Bytes from 0xF0 up are skipped, so telnet command bytes such as IAC (0xFF)
                    // are not appended to the text.
                    for (int i = 0; i < n; i++)
                        if (buffer[i] < 0xf0)
                            received.Append((char)buffer[i]);
                }
                catch (System.IO.IOException)
                {
                }
            }
            return received.ToString();
        }

        private static bool AnsweredWith(string received, string expected)
        {
            // Example: for "SUM IS 42\r\nControlRoomCore> " with expected "SUM IS", at is 0 and ">
            // " is found after it, so the answer is complete. A prompt that comes before the
            // expected text does not count.
            int at = received.IndexOf(expected, StringComparison.Ordinal);
            return at >= 0 && received.IndexOf("> ", at, StringComparison.Ordinal) > 0;
        }

        private TcpClient ConnectWithRetry()
        {
            // Failed attempts 0 to 49 are retried after 100 ms. The filter is false on attempt 50,
            // so a 51st failure throws the SocketException.
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    return new TcpClient("127.0.0.1", m_console.Port);
                }
                catch (SocketException) when (attempt < 50)
                {
                    Thread.Sleep(100);
                }
            }
        }

        [Fact]
        public void CommandTypedAtTelnetRunsWithItsArgumentsAndAnswers()
        {
            // The level and command are typed in lower case, although they are registered as
            // "TestCmds" and "ADD".
            string answer = Type("testcmds add 2 40 -n", "SUM IS");

            Assert.Contains("SUM IS -42", answer);
            Assert.Equal("2 40 True", m_console.LastArgs);
        }

        /// <summary>
        /// A target that writes only once the test opens it, and tells when it has written.
        /// </summary>
        private sealed class GatedWriter : StringWriter
        {
            public readonly ManualResetEventSlim Open = new ManualResetEventSlim();
            public readonly ManualResetEventSlim Written = new ManualResetEventSlim();

            public override void Write(char[] buffer, int index, int count)
            {
                // Write blocks for up to 5 s until the test sets Open. Written then signals that
                // the text has reached the StringWriter.
                Open.Wait(5000);
                base.Write(buffer, index, count);
                Written.Set();
            }
        }

        [Fact]
        public void TextWrittenFromABufferTheCallerThenReusesReachesTheTargetAsWritten()
        {
            var target = new GatedWriter();
            using var writer = new MultiWriter("Test reused buffer", target);
            char[] buffer = "abc".ToCharArray();

            // The caller's buffer is overwritten with "xyz" while the target is still shut. So
            // "abc" at the target shows the characters were taken at the time of the call.
            writer.Write(buffer, 0, 3);
            "xyz".CopyTo(0, buffer, 0, 3);
            target.Open.Set();

            Assert.True(target.Written.Wait(5000));
            Assert.Equal("abc", target.ToString());
        }

        [Fact]
        public void MoreThan256CharactersPushedBeforeTheReaderCatchesUpAreReadBackInOrder()
        {
            var reader = new WriteableReader();
            // Ten digits repeated 30 times give 300 characters.
            string text = new StringBuilder().Insert(0, "0123456789", 30).ToString();
            var pusher = new Thread(() => { foreach (char c in text) reader.Push(c); }) { IsBackground = true };
            pusher.Start();
            // Join waits at most 200 ms and its result is not checked; it only lets the pusher run
            // ahead of the reads.
            pusher.Join(200);

            var read = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
                read.Append((char)reader.Read());

            Assert.Equal(text, read.ToString());
        }

        [Fact]
        public void ASourceThatEndsAddsNothingMoreToTheMergedInput()
        {
            var reader = new MultiReader(new StringReader("ab\n"));

            Assert.Equal("ab", reader.ReadLine());
            // The pause gives the merging reader time to pass on anything more from the ended
            // source before Peek must return -1.
            Thread.Sleep(200);
            Assert.Equal(-1, reader.Peek());
        }

        [Fact]
        public void LineLongerThanTheInputBufferKeepsTheSessionAndRunsTheCommand()
        {
            // The command is followed by 300 trailing spaces, which add no arguments, so the sum
            // is still 42.
            string answer = Type("testcmds add 2 40" + new string(' ', 300), "SUM IS");

            Assert.Contains("SUM IS 42", answer);
        }

        [Fact]
        public void HistoryStepsForwardToTheNewerLineAfterSteppingBackTwice()
        {
            var history = new History();
            foreach (var line in new[] { "first", "second", "third" })
                history.AddMessage(Encoding.ASCII.GetBytes(line), line.Length);

            // The first step back is discarded. The second lands on "second", and stepping forward
            // returns "third".
            history.PrevMessage();
            Assert.Equal("second", Encoding.ASCII.GetString(history.PrevMessage()));
            Assert.Equal("third", Encoding.ASCII.GetString(history.NextMessage()));
        }

        [Fact]
        public void CommandMissingAMandatoryArgumentIsRefusedAndDoesNotRun()
        {
            int runsBefore = m_console.Runs;

            string answer = Type("testcmds add 7", "Usage:");

            // Only b is missing, so a parses as 7, yet the handler must not run.
            Assert.Contains("Missing argument <b>", answer);
            Assert.Equal(runsBefore, m_console.Runs);
        }

        [Fact]
        public void HelpListsTheCommandsOfALevel()
        {
            string answer = Type("help testcmds", "HELP [command]");

            Assert.Contains("ADD", answer);
        }

        [Fact]
        public void UnknownCommandIsReported()
        {
            Assert.Contains("Unknown command 'nosuchcmd'", Type("nosuchcmd", "Type HELP"));
        }
    }
}
