/*
 * Redirects console output so it reaches both the console and the severity logger, then turns a
 * telnet console server on and off while the process runs. InitTelnetAndSeverity has to run first.
 * It routes Console.Out through a shared MultiWriter, installs the telnet reader when a port is
 * given, starts watching the config directory, and works out the telnet state once. After that,
 * telnet is on when any of three sources allows it: the always-enabled flag, the config file, or
 * the value set through SetTelnetEnabled. Every change goes through UpdateCombinedTelnetState
 * under one lock. It starts or stops the server only when the combined state differs from the
 * current one.
 */
using System;
using System.Diagnostics;
using System.IO;
using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.Telnet;
using PRIRORA.TermMan;
using PRIRORA.UtilsLib;
using WriteableReader = PRIRORA.TermMan.WriteableReader;

namespace PRIRORA.TalbeVik.Initialisation
{
    public static class TelnetAndSeverityInit
    {
        /// <summary>
        /// Serialises state updates that can arrive at the same time from file watcher events and
        /// from SetTelnetEnabled calls.
        /// </summary>
        private static readonly object s_telnetChangeLock = new object();

        /// <summary>
        /// This writer and reader last for the whole process. When telnet is toggled they are
        /// attached to or detached from the MultiWriter and the listener; they are not recreated.
        /// </summary>
        private static readonly TelnetWriter s_telnetWriter = new TelnetWriter();
        private static readonly WriteableReader s_telnetReader = new WriteableReader();

        private static SeverityTraceSource s_trace;
        private static MultiWriter s_multiWriter;

        // g/w ports
        public const int FrontPanelTelnetPort = 23;

        public const int ControlRoomCoreTelnetPort = 2323;
        public const int OverviewTelnetPort = 2323;
        public const int AudioServerTelnetPort = 2324;
        public const int MetersDisplayPort = 2326;
        public const int MeterDataManagerPort = 2327;
        public const int ControlSurfacePort = 2328;
        public const int SmallScreenPort = 2329;
        public const int SssPort = 2330;
        public const int TestHarnessPort = 2331;
        public const int MeterBridgePort = 2332;
        public const int HelpBrowserPort = 2333;
        public const int LiveTabletBridgePort = 2334;
        public const int SyslogServerPort = 2335;
        public const int MeterBridgePort2 = 2336;
        public const int MeterBridgePort3 = 2337;
        public const int MeterBridgePort4 = 2338;
        public const int MeterBridgePort5 = 2339;

        public const int MeterBridgeControllerPort = 2440;
        public const int GroupSnoopPort = 2441;
        public const int TinyScreenPort = 2442;
        public const int AutomationMenuPort = 2443;
        public const int EffectsMenuPort = 2444;
        public const int ChannelViewPort1 = 2445;
        public const int ChannelViewPort2 = 2446;
        public const int SetupMenuPort = 2447;
        public const int DscopeManagerPort = 2448;
        public const int AppManagerPort = 2449;
        public const int NetworkIoUpdaterPort = 2450;
        public const int NetworkIoControllerPort = 2451;

        /// <summary>
        /// Null when no port was passed. In that case telnet cannot start and Console.In is left
        /// unchanged.
        /// </summary>
        private static int? s_port;

        private static bool s_telnetAlwaysEnabled;

        /// <summary>
        /// Tracks whether the server is running. It is compared with the combined state so that
        /// start and stop run only on a transition.
        /// </summary>
        private static bool s_overallTelnetEnabledState;

        /// <summary>
        /// Stays null until SetTelnetEnabled is first called. The combined state treats null as
        /// disabled.
        /// </summary>
        private static bool? s_telnetEnabledFromProperty;

        private static bool IsEmbedded => ProcessUtil.HardwarePlatform.IsEmbedded();

        private static string TelnetCfgFileName => IsEmbedded ? "DisableTelnet.cfg" : "EnableTelnet.cfg";

        private static string TelnetCfgFilePath => Path.Combine(SystemFilePaths.ConfigFileDir, TelnetCfgFileName);

        private static bool TelnetFileExists => File.Exists(TelnetCfgFilePath);
        private static readonly FileSystemWatcher s_fileSystemWatcher = new FileSystemWatcher();

        /// <summary>
        /// On embedded hardware the file turns telnet off, so telnet is enabled when
        /// DisableTelnet.cfg is missing. On other platforms the file turns it on, so telnet is
        /// enabled when EnableTelnet.cfg exists.
        /// </summary>
        public static bool TelnetEnabledFromFile => IsEmbedded ? !TelnetFileExists : TelnetFileExists;

        public static void SetTelnetEnabled(bool enabled)
        {
            // A repeated value is ignored. The first call always differs from null, so it always
            // triggers an update.
            if (s_telnetEnabledFromProperty != enabled)
            {
                s_telnetEnabledFromProperty = enabled;
                UpdateCombinedTelnetState("TelnetEnabled changed");
            }
        }

        public static void WaitForOutputToComplete(int timeoutMs)
        {
            // Does nothing before initialisation, because the writer is still null.
            s_multiWriter?.WaitForOutputToBeWritten(timeoutMs);
        }

        public static void InitTelnetAndSeverity(string prompt, bool telnetAlwaysEnabled = false, int? port = null, bool readFromConsole = false, string extraLogIdentifier = null)
        {
            // CommonInit must run first, because it creates s_trace, which StartTelnet and
            // UpdateCombinedTelnetState use.
            s_multiWriter = CommonInit("Console Output to Console & Severity", extraLogIdentifier);

            // The port and the flag are stored before the reader setup and the state update,
            // because both of those read them.
            s_port = port;
            s_telnetAlwaysEnabled = telnetAlwaysEnabled;

            ConfigureConsoleReader(readFromConsole);
            CreateFileWatcher();
            UpdateCombinedTelnetState("InitTelnetAndSeverity called");

            CommonLateInit(prompt);
        }

        private static MultiWriter CommonInit(string multiWriterName, string extraLogIdentifier)
        {
            Singleton<SeveritySetter>.Instance.EarlyInit(SystemFilePaths.BaseLogFileDir, SystemFilePaths.CurrentLogFileDir, extraLogIdentifier);

            // The original Console.Out is wrapped, so output still reaches the real console. The
            // logger's LateInit receives this writer only after EarlyInit has run.
            var multiWriter = new MultiWriter(multiWriterName, Console.Out);
            Console.SetOut(multiWriter);

            Singleton<SeveritySetter>.Instance.LateInit(multiWriter, SystemFilePaths.ConfigFileDir);

            s_trace = new SeverityTraceSource("TelnetAndSeverityInit", SourceLevels.Information);
            MultiWriter.SetTraceSource(new SeverityTraceSource("MultiWriter"));
            MultiReader.SetTraceSource(new SeverityTraceSource("MultiReader"));

            return multiWriter;
        }

        private static void ConfigureConsoleReader(bool readFromConsole)
        {
            if (s_port.HasValue)
            {
                if (readFromConsole)
                {
                    // With readFromConsole, input comes from both the local console and telnet.
                    // Otherwise it comes from telnet alone.
                    Console.SetIn(new MultiReader(Console.In, s_telnetReader));
                }
                else
                {
                    Console.SetIn(s_telnetReader);
                }
            }
        }

        private static void CreateFileWatcher()
        {
            // The directory is created first because the watcher's Path has to name a directory
            // that exists.
            if (!Directory.Exists(SystemFilePaths.ConfigFileDir))
            {
                Directory.CreateDirectory(SystemFilePaths.ConfigFileDir);
            }

            s_fileSystemWatcher.Path = SystemFilePaths.ConfigFileDir;
            // Only the platform's own file name is watched. NotifyFilters.FileName means that
            // creating, deleting or renaming the file raises events, while editing its contents
            // does not.
            s_fileSystemWatcher.Filter = TelnetCfgFileName;
            s_fileSystemWatcher.NotifyFilter = NotifyFilters.FileName;
            // These handlers run on watcher threads, which is why the update takes the lock.
            s_fileSystemWatcher.Created += (sender, args) => UpdateCombinedTelnetState("telnet config file created");
            s_fileSystemWatcher.Deleted += (sender, args) => UpdateCombinedTelnetState("telnet config file deleted");
            s_fileSystemWatcher.Renamed += (sender, args) => UpdateCombinedTelnetState("telnet config file renamed");
            s_fileSystemWatcher.EnableRaisingEvents = true;
        }

        private static void StartTelnet()
        {
            if (s_port.HasValue)
            {
                s_trace.TraceInformation("Enabling telnet server");
                new TelnetListener(s_port.Value);
                s_multiWriter.AddWriter(s_telnetWriter);
                TelnetListener.SetReader(s_telnetReader);
                // The state becomes true only when a port exists. Without a port, each update that
                // asks for telnet logs the warning again.
                s_overallTelnetEnabledState = true;
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "Cannot start telnet: no port specified");
            }
        }

        private static void StopTelnet()
        {
            if (s_port.HasValue)
            {
                s_trace.TraceInformation("disabling telnet server and disconnecting clients");
                // The reader is detached before the server stops and the clients are dropped.
                TelnetListener.SetReader(null);
                TelnetListener.StopServer();
                TelnetListener.RemoveAllClients();
                s_multiWriter.RemoveWriter(s_telnetWriter);
            }

            // The state is cleared even when there is no port, so the next enable attempts a start
            // again.
            s_overallTelnetEnabledState = false;
        }

        private static void CommonLateInit(string prompt)
        {
            Singleton<Interp>.Instance.SetWriter(s_multiWriter);
            Singleton<Interp>.Instance.RootPrompt = prompt;
            Singleton<SeveritySetter>.Instance.Add(Singleton<Interp>.Instance.Trace);
        }

        private static string ToEnabledString(bool value)
        {
            return value ? "enabled" : "disabled";
        }

        private static void UpdateCombinedTelnetState(string reason)
        {
            lock (s_telnetChangeLock)
            {
                bool telnetEnabledFromFile = TelnetEnabledFromFile;
                // For example, on embedded hardware with no DisableTelnet.cfg, the file source
                // says enabled, so the combined state is true even if SetTelnetEnabled(false) was
                // called. The property can only add an enable; it cannot override another source's
                // enable.
                bool combinedTelnetEnabledState = s_telnetAlwaysEnabled || telnetEnabledFromFile || (s_telnetEnabledFromProperty != null && s_telnetEnabledFromProperty.Value);
                s_trace.TraceEvent(TraceEventType.Information, 0, "update telnet state ({0}): {1} (always enabled: {2}) (from file: {3}) (from property: {4})",
                        reason, ToEnabledString(combinedTelnetEnabledState), ToEnabledString(s_telnetAlwaysEnabled), ToEnabledString(telnetEnabledFromFile), s_telnetEnabledFromProperty != null ? ToEnabledString(s_telnetEnabledFromProperty.Value) : "unknown");

                if (s_overallTelnetEnabledState != combinedTelnetEnabledState)
                {
                    if (combinedTelnetEnabledState)
                    {
                        StartTelnet();
                    }
                    else
                    {
                        StopTelnet();
                    }
                }
            }
        }
    }
}
