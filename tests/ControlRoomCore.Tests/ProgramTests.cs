using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using PRIRORA.DrameTia;
using PRIRORA.LgxProperties;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Constants;
using PRIRORA.PropertyNotification;
using ProtoBuf;
using Xunit;

namespace ControlRoomCore.Tests
{
    /// <summary>
    /// The built program started as its Main starts: `dotnet ControlRoomCore.dll` in a child process
    /// with its own HOME (so its own settings folder and instance lock file), telnet enabled by the
    /// EnableTelnet.cfg file the program looks for there, and stdin held open.
    /// </summary>
    internal sealed class ProgramProcess : IDisposable
    {
        private readonly Process m_process;
        private readonly ConcurrentQueue<string> m_output = new ConcurrentQueue<string>();

        public ProgramProcess(string home)
        {
            Directory.CreateDirectory(ConfigDir(home));
            File.WriteAllText(Path.Combine(ConfigDir(home), "EnableTelnet.cfg"), string.Empty);

            string host = Path.GetFileNameWithoutExtension(Environment.ProcessPath) == "dotnet" ? Environment.ProcessPath : "dotnet";
            var startInfo = new ProcessStartInfo(host)
            {
                WorkingDirectory = home,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            startInfo.ArgumentList.Add(typeof(PRIRORA.ControlRoomCore.PriroraControlRoomApp).Assembly.Location);
            startInfo.Environment["HOME"] = home;
            startInfo.Environment["XDG_DATA_HOME"] = Path.Combine(home, ".local", "share");

            m_process = new Process { StartInfo = startInfo };
            m_process.OutputDataReceived += (sender, e) => { if (e.Data != null) m_output.Enqueue(e.Data); };
            m_process.ErrorDataReceived += (sender, e) => { if (e.Data != null) m_output.Enqueue(e.Data); };
            m_process.Start();
            m_process.BeginOutputReadLine();
            m_process.BeginErrorReadLine();
        }

        public static string ConfigDir(string home) => Path.Combine(home, ".local", "share", "PRIRORA", "PRIRORA360", "ConfigFiles");

        public IReadOnlyList<string> Output => m_output.ToArray();

        public bool HasExited => m_process.HasExited;

        public bool WaitForOutput(string text, TimeSpan timeout)
        {
            var until = DateTime.UtcNow + timeout;
            while (DateTime.UtcNow < until)
            {
                if (m_output.Any(line => line.Contains(text)))
                {
                    return true;
                }
                if (m_process.HasExited)
                {
                    return m_output.Any(line => line.Contains(text));
                }
                Thread.Sleep(100);
            }
            return false;
        }

        public bool WaitForExit(TimeSpan timeout) => m_process.WaitForExit((int)timeout.TotalMilliseconds);

        public void Dispose()
        {
            if (!m_process.HasExited)
            {
                m_process.Kill(true);
            }
            m_process.WaitForExit();
            m_process.Dispose();
        }
    }

    /// <summary>
    /// One started program for the tests of the class, stopped when they are done.
    /// </summary>
    public sealed class RunningProgram : IDisposable
    {
        public RunningProgram()
        {
            Home = Path.Combine(Path.GetTempPath(), "ProgramTests." + Guid.NewGuid().ToString("N"));
            Program = new ProgramProcess(Home);
            Started = Program.WaitForOutput("System Startup Complete", TimeSpan.FromSeconds(120));
        }

        public string Home { get; }

        internal ProgramProcess Program { get; }

        public bool Started { get; }

        public void Dispose()
        {
            Program.Dispose();
            try
            {
                Directory.Delete(Home, true);
            }
            catch (IOException)
            {
            }
        }
    }

    /// <summary>
    /// Tests of the program their class's fixture started; each fails at once, with the end of
    /// the program's output, where the start did not complete.
    /// </summary>
    public abstract class StartedProgramTests : IClassFixture<RunningProgram>
    {
        protected readonly RunningProgram m_program;

        protected StartedProgramTests(RunningProgram program)
        {
            m_program = program;
            Assert.True(program.Started, "The program did not complete its start:" + Environment.NewLine + string.Join(Environment.NewLine, program.Program.Output.TakeLast(60)));
        }

        /// <summary>
        /// The error lines the program has logged so far that hold the text.
        /// </summary>
        protected string[] ErrorLines(string text = "") =>
            m_program.Program.Output.Where(line => line.Contains(" | Error | ") && line.Contains(text)).ToArray();
    }

    /// <summary>
    /// A telnet session at a started program's prompt, as the faked-tile tests type at it.
    /// </summary>
    internal sealed class ProgramPrompt : IDisposable
    {
        private readonly ProgramProcess m_program;
        private readonly TcpClient m_client = new TcpClient();
        private readonly NetworkStream m_stream;

        public ProgramPrompt(ProgramProcess program)
        {
            m_program = program;
            m_client.Connect(IPAddress.Loopback, 2323);
            m_stream = m_client.GetStream();
        }

        public void Type(string command) => m_stream.Write(Encoding.ASCII.GetBytes("/\r\n" + command + "\r\n"));

        /// <summary>
        /// Fakes a tile (`TILES FakeAUf8 serial` and the like) and tells whether the tile manager
        /// made it.
        /// </summary>
        public bool FakeTile(string fakeCommand, string serial)
        {
            Type($"TILES {fakeCommand} {serial}");
            return m_program.WaitForOutput("CreateTile: reporting new update list", TimeSpan.FromSeconds(30));
        }

        /// <summary>
        /// Lists the controls of a name with `ASSigner LCons -n`, a second apart, until as many as
        /// wanted are listed with a function line holding the given text, for twenty seconds at
        /// most; gives how many were at the last listing.
        /// </summary>
        public int CountAssigned(string controlName, string function, int wanted = 1)
        {
            string control = $"ID: \"{controlName}\" ";
            int assigned = 0;
            for (int attempt = 0; attempt < 20 && assigned < wanted; attempt++)
            {
                int before = m_program.Output.Count;
                Type("ASSigner LCons -n " + controlName);
                Thread.Sleep(1000);
                string[] output = m_program.Output.Skip(before).ToArray();
                assigned = Enumerable.Range(0, Math.Max(0, output.Length - 1)).Count(i => output[i].Contains(control) && output[i + 1].Contains(function));
            }
            return assigned;
        }

        public void Dispose() => m_client.Dispose();
    }

    [CollectionDefinition("Program", DisableParallelization = true)]
    public class ProgramCollection
    {
    }

    [Collection("Program")]
    public class ProgramTests : StartedProgramTests
    {
        /// <summary>
        /// The steps of PriroraControlRoomApp's main init section, in its order.
        /// </summary>
        private static readonly string[] s_mainSectionSteps =
        {
            "Thread Lister", "Export Report Output Wait", "Init NetworkInfo", "Initialise Assigner", "Status Bar", "Settings",
            "DAW Control Manager", "Nucleus X Config Functions", "Plugin Mixer Gui Functions", "PRIRORA 12 Static Gui Functions",
            "DAW Layer Functions", "HUI Extensions", "Per-Product DAW Functions", "Plugin Controller Functions",
            "Audio Product Infrastructure", "Init GUI Manager", "Function and Control Groups", "CSGS Init", "Create Data Root",
            "Create Plugin Mixer Gui Manager", "Create ProtoBuf Manager", "Start Accepting Connections", "Start Device Detection",
            "Start EvratixAudioDeviceManager", "Initialise Tile Screen Saver Manager", "Initialise Hibernation Manager",
            "Virtual MIDI", "DAW Configuration", "Settings Restore", "Register Stack Dump With Export Report",
        };

        public ProgramTests(RunningProgram program) : base(program)
        {
        }

        [Fact]
        public void EveryStepOfTheMainInitSectionRunsAndIsLoggedInOrder()
        {
            var output = m_program.Program.Output;
            Assert.DoesNotContain(output, line => line.Contains("Initialisation failed"));

            int previous = -1;
            foreach (string step in s_mainSectionSteps)
            {
                int at = output.ToList().FindIndex(line => line.EndsWith("| PriroraApp.Initialisation | " + step));
                Assert.True(at > previous, $"Init step \"{step}\" was not logged after the one before it");
                previous = at;
            }
        }

        [Fact]
        public void OnLinuxTheVirtualMidiStepMakesTheProgramsOwnPortForEveryDawPort()
        {
            Assert.Equal(12, m_program.Program.Output.Count(line => line.Contains("Created virtual MIDI port")));
        }

        [Fact]
        public void TheTelnetPromptAnswersHelpWithTheCommandLevels()
        {
            using (var client = new TcpClient())
            {
                client.Connect(IPAddress.Loopback, 2323);
                var stream = client.GetStream();
                stream.ReadTimeout = 1000;
                ReadFor(stream, TimeSpan.FromSeconds(2));

                stream.Write(Encoding.ASCII.GetBytes("help\r\n"));
                string answer = ReadFor(stream, TimeSpan.FromSeconds(5), "ControlRoomCore>");

                Assert.Contains("HELP [command]", answer);
                Assert.Contains("Threadtest/", answer);
                Assert.Contains("Connections/", answer);
                Assert.Contains("NotificationManager/", answer);
            }
        }

        [Fact]
        public void AGuiConnectingToTheAnnouncedEndpointIsServedTheViewModelTree()
        {
            using (var discovery = new UdpClient(new IPEndPoint(IPAddress.Loopback, NetworkPortNumbers.UdpControlRoomInternalDiscoveryBroadcastPort)))
            {
                discovery.Client.ReceiveTimeout = 5000;
                IPEndPoint from = null;
                var (type, _, payload) = TestLinkClient.ParsePacket(discovery.Receive(ref from));
                Assert.Equal(EMessageEventType.EMET_Discovery, type);
                int port = Serializer.Deserialize<LgxPropertyConnectionAnnouncementData>(new MemoryStream(payload)).Port;

                using (var gui = new TestLinkClient(port))
                {
                    gui.LogOn();
                    Assert.False(gui.Watch<LgxProperty<bool>>("DataRoot.HomePage.CoreOutOfDate").GetValue());
                }
            }
        }

        [Fact]
        public void ASecondStartWhileTheFirstRunsIsRefusedByTheInstanceLock()
        {
            using (var second = new ProgramProcess(m_program.Home))
            {
                Assert.True(second.WaitForExit(TimeSpan.FromSeconds(60)), "The second instance kept running");
                Assert.Contains(second.Output, line => line.Contains("Another instance of the software is running"));
                Assert.DoesNotContain(second.Output, line => line.Contains("System Startup Complete"));
            }
            Assert.False(m_program.Program.HasExited);
        }

        /// <summary>
        /// Reads what the prompt sends for the time given, or until the text arrives after the
        /// first byte read.
        /// </summary>
        private static string ReadFor(NetworkStream stream, TimeSpan time, string until = null)
        {
            var text = new StringBuilder();
            var buffer = new byte[4096];
            var end = DateTime.UtcNow + time;
            while (DateTime.UtcNow < end)
            {
                try
                {
                    int n = stream.Read(buffer, 0, buffer.Length);
                    if (n == 0)
                    {
                        break;
                    }
                    text.Append(Encoding.Latin1.GetString(buffer, 0, n));
                    if (until != null && text.ToString().Contains("HELP [command]") && text.ToString().TrimEnd().EndsWith(until))
                    {
                        break;
                    }
                }
                catch (IOException)
                {
                }
            }
            return text.ToString();
        }
    }

    /// <summary>
    /// The control setup page's settings, made by 036's UfSharedConfigFunctionsBuilder at the start,
    /// seen from a GUI joined as the program joins one, across a restart with the same data folder.
    /// </summary>
    [Collection("Program")]
    public class ControlSetupSettingsTests
    {
        [Fact]
        public void TheGlobalBrightnessAGuiSetsReachesItsFunction_AndIsThereAfterARestart()
        {
            string home = Path.Combine(Path.GetTempPath(), "ProgramTests." + Guid.NewGuid().ToString("N"));
            const string brightness = "DataRoot.ControlSetupPage.GlobalBrightnessType.";
            for (int start = 1; start <= 2; start++)
            {
                using (var program = new ProgramProcess(home))
                using (var discovery = new UdpClient(new IPEndPoint(IPAddress.Loopback, NetworkPortNumbers.UdpControlRoomInternalDiscoveryBroadcastPort)))
                {
                    Assert.True(program.WaitForOutput("System Startup Complete", TimeSpan.FromSeconds(120)), string.Join("\n", program.Output.TakeLast(40)));
                    IPEndPoint from = null;
                    var (_, _, payload) = TestLinkClient.ParsePacket(discovery.Receive(ref from));
                    using (var gui = new TestLinkClient(Serializer.Deserialize<LgxPropertyConnectionAnnouncementData>(new MemoryStream(payload)).Port))
                    {
                        gui.LogOn();
                        // The valid entries come from the GlobalBrightness function the page's control is joined to.
                        Assert.Equal(new[] { "Normal" }, gui.Watch<LgxPropertyStringArray>(brightness + "ValidEnumEntryNames").GetValue());
                        // GlobalBrightnessType has the one value Normal, so what is set is what it starts at.
                        gui.Send(EMessageEventType.EMET_ValueUpdate, new VmPath(brightness + "EnumValue").GetHash(), new LgxProperty<GlobalBrightnessType>(GlobalBrightnessType.Normal).SerializeThis());
                        Assert.Equal(GlobalBrightnessType.Normal, gui.Watch<LgxProperty<GlobalBrightnessType>>(brightness + "EnumValue").GetValue());
                        Assert.True(program.WaitForOutput("ConsoleStorage_1.cfg'", TimeSpan.FromSeconds(20)));
                        Thread.Sleep(1000); // the write logged is done before the program is stopped
                    }
                }
                Assert.Contains("GlobalBrightness0", File.ReadAllText(Path.Combine(ProgramProcess.ConfigDir(home), "ControlRoomCoreConsoleStorage_1.cfg")));
            }
            Directory.Delete(home, true);
        }
    }
}
