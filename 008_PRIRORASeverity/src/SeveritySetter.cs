/*
 * Keeps a registry of TraceSource objects, sets their levels and console output from TRACE
 * terminal commands and a shared XML settings file, and rotates the log file. Traces added before
 * LateInit write into an in-memory buffer. LateInit moves every registered trace to a console
 * listener, opens the first log file and loads stored levels, and DumpEarlyTraceInfo later replays
 * the buffer. Levels asked for before a trace exists wait in two pending maps until Add registers
 * a matching trace. m_addLock guards the trace map and listener lists; m_fileListenerLock guards
 * the current log file listener.
 */
namespace PRIRORA.Severity
{
    using System;
    using System.Globalization;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Xml;
    using System.Xml.Linq;
    using PRIRORA.CmdInterp;
    using PRIRORA.TermMan;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// One instance serves the process; MaxLogFileSizeExceededEventHandler is static and reaches it
    /// through Singleton&lt;SeveritySetter&gt;.Instance because the monitor callback carries no
    /// reference to it.
    /// </summary>
    public class SeveritySetter : Singleton<SeveritySetter>
    {
        /// <summary>
        /// Trace for this class's own messages; LateInit registers it like any other trace, so it
        /// only gets the console listener at that point.
        /// </summary>
        private readonly SeverityTraceSource m_ownTrace = SeverityTraceSource.CreateSeveritySetterTrace();

        /// <summary>
        /// Guards m_traces, m_tracesDefaultSourceLevels, the listener collections of registered
        /// traces, m_early and the early buffer; where a pending map is also locked, as in Add and
        /// SetCmd, this lock is taken first.
        /// </summary>
        private readonly object m_addLock = new object();
        /// <summary>
        /// Held while m_fileListener is created or replaced, in LateInit and BeginNewLogFile.
        /// </summary>
        private readonly object m_fileListenerLock = new object();

        /// <summary>
        /// Registered traces keyed by TraceSource.Name with its case kept; lookups from user input
        /// lowercase both the key and the typed name before comparing.
        /// </summary>
        private readonly Dictionary<string, TraceSource> m_traces;
        /// <summary>
        /// Level each trace had when Add registered it; SaveTracesToFile writes only traces whose
        /// current level differs from this value.
        /// </summary>
        private readonly Dictionary<string, SourceLevels> m_tracesDefaultSourceLevels = new Dictionary<string, SourceLevels>();

        /// <summary>
        /// Pending SETName levels keyed by a lowercased name fragment; entries stay after use, so
        /// every later trace whose name contains the fragment gets the level too.
        /// </summary>
        private readonly Dictionary<string, SourceLevels> m_setNameInfo = new Dictionary<string, SourceLevels>();
        /// <summary>
        /// Pending exact-name levels keyed by the lowercased full trace name, filled by SET for
        /// traces not yet registered and by the settings file.
        /// </summary>
        private readonly Dictionary<string, SourceLevels> m_setInfo = new Dictionary<string, SourceLevels>();

        private SeverityFileTraceListener m_fileListener;

        private string m_severityConfigDirPath;
        /// <summary>
        /// A named mutex is shared by every process that opens the same name; it is held while the
        /// settings file is read or written, with waits bounded by FileMutexTimeOutMs.
        /// </summary>
        private readonly Mutex m_fileMutex = new Mutex(false, @"SeverityConfig.FileAccessMutex");
        private MultiWriter m_multiWriter;
        private static string SeverityConfigFileName => "SeveritySettings.xml";
        /// <summary>
        /// Bytes written by the early listener until DumpEarlyTraceInfo reads and drops them.
        /// </summary>
        private MemoryStream m_earlyMemoryStream;
        private SeverityEarlyTraceListener m_earlyListener;
        /// <summary>
        /// While true, Add also attaches the early listener to each new trace; LateInit clears it.
        /// </summary>
        private bool m_early = true;
        private string m_baseLogFileDir;
        private string m_currentLogFileDir;

        private const string SetFiltersArgument = "SetFilters";
        private const string TraceNameArgument = "TraceName";
        private const string MatchWholeWordArgument = "MatchWholeWord";
        private const string FileNameArgument = "FileName";
        private const int FileMutexTimeOutMs = 5000;
        private const string ConfigurationTag = "Configuration";
        private const string ApplicationTag = "Applications";
        private const string SetLevelTag = "SetLevel";
        private const string NameTag = "Name";
        private const string LevelTag = "Level";
        private const string GlobalTag = "GlobalTraces";

        private TextWriterTraceListener ConsoleListener { get; set; }
        /// <summary>
        /// Prefix of every log file name; EarlyInit replaces it with the executable name plus the
        /// optional identifier.
        /// </summary>
        public static string LogName { get; set; } = ProcessUtil.ExecutableName;

        /// <summary>
        /// Raised with the path of a log file only after rotation has flushed and closed it, so
        /// handlers get a file nothing writes to any more.
        /// </summary>
        public event EventHandler<FileCanBeArchivedEventArgs> FileAvailableForArchiving;

        /// <summary>
        /// The early buffer and listener exist from construction, so traces added before LateInit
        /// are captured; then the TRACE command level is registered with the interpreter, each
        /// subcommand bound to a handler method of this class.
        /// </summary>
        public SeveritySetter()
        {
            m_earlyListener = new SeverityEarlyTraceListener(m_earlyMemoryStream = new MemoryStream());
            m_traces = new Dictionary<string, TraceSource>();

            // Subcommands that take no declared arguments read their tokens straight from the
            // interpreter inside the handler.
            var level = new CmdLevel("TRACE", "Control tracing from various subsystems.");
            level.AddCmd(new Cmd("SHow", "[name] [t/f] Show level of traces [containing name] [and list listeners - defaults to false].", ShowCmd,
                    new OptionalArgument("ShowFilter", "Only traces containing the provided name will be displayed."),
                    new OptionalArgument("ListListeners", "Whether to list the listeners also.")
                    ));
            level.AddCmd(new Cmd("SHowLevels", "Show the available trace levels.", ShowLevelsCmd));
            level.AddCmd(new Cmd("SET", "<trace> <level> [t/f] Set <trace> to <level> [and add console trace listener - defaults to true].", SetCmd));
            level.AddCmd(new Cmd("SETName", "<name> <level> [t/f] Set all traces which contain <name> to <level> [and add console trace listener - defaults to true].", SetNameCmd));
            level.AddCmd(new Cmd("SETAll", "<level> [t/f] Set all traces to <level> [and add console trace listener - defaults to true].", SetAllCmd));
            level.AddCmd(new Cmd("SETCon", "<level> Set the console trace listener itself to <level>.", SetConCmd));
            level.AddCmd(new Cmd("SHowCon", "Show level of the console trace listener itself.", ShowConCmd));
            level.AddCmd(new Cmd("Listen", "<trace> Add console trace listener to <trace>.", ListenCmd));
            level.AddCmd(new Cmd("UNListen", "[trace] Remove console trace listener [from specified trace only].", UnlistenCmd));
            level.AddCmd(new Cmd("BEGinnew", "Close the current log file and begin a new one.", BeginNewLogFile));
            level.AddCmd(new Cmd("SAVETraces", "[filename] Saves all current traces to an xml file with the specified filename argument. If no arguments are provided, it will save traces to " + SeverityConfigFileName + ".", SaveTracesToFile,
                        new OptionalArgument(FileNameArgument, "If supplied, Trace file is saved with the specified name.")
            ));

            level.AddCmd(
                    new Cmd("SETFilters", "Set space-separated strings to use as filters. Trace messages that do not contain any of the filter strings will not be traced. " +
                                          "If no arguments are provided, filtering will be removed.",
                        SetFilters,
                        new MandatoryArgument(TraceNameArgument, "The name of the trace source."),
                        new MandatoryArgument(SetFiltersArgument, "Space-separated filter strings."),
                        new SwitchArgument('w', MatchWholeWordArgument, "If supplied, filter strings will only work if there is a whole-word match.")
                    )
            );

            // Registration happens once, when the singleton is constructed.
            Singleton<Interp>.Instance.AddCmd(level);
        }

        /// <summary>
        /// Must run before LateInit, which builds the log file path from LogName and
        /// m_currentLogFileDir set here. Each directory is created only if missing; a failure is
        /// printed to the console and rethrown only when
        /// ProcessUtil.UnhandledExceptionsTerminateProcess is set, otherwise start-up carries on.
        /// </summary>
        public void EarlyInit(string baseLogFileDir, string currentLogFileDir, string extraLogfileIdentifier = null)
        {
            LogName = $"{ProcessUtil.ExecutableName}{extraLogfileIdentifier}";
            m_baseLogFileDir = baseLogFileDir;
            m_currentLogFileDir = currentLogFileDir;

            if (!Directory.Exists(m_baseLogFileDir))
            {
                try
                {
                    Directory.CreateDirectory(m_baseLogFileDir);
                }
                catch (Exception e)
                {
                    Console.WriteLine(@"SeveritySetter could not create log directory with: {0}", e);
#pragma warning disable CS0162 // Unreachable code detected
                    if (ProcessUtil.UnhandledExceptionsTerminateProcess) { throw; }
#pragma warning restore CS0162 // Unreachable code detected
                }
            }

            if (!Directory.Exists(m_currentLogFileDir))
            {
                try
                {
                    Directory.CreateDirectory(m_currentLogFileDir);
                }
                catch (Exception e)
                {
                    Console.WriteLine(@"SeveritySetter could not create log directory with: {0}", e);
#pragma warning disable CS0162 // Unreachable code detected
                    if (ProcessUtil.UnhandledExceptionsTerminateProcess) { throw; }
#pragma warning restore CS0162 // Unreachable code detected
                }
            }
        }

        /// <summary>
        /// The steps run in a fixed order: open the first log file and give its writer to
        /// multiWriter, then switch registered traces from the early buffer to the console
        /// listener, then register m_ownTrace, and only then read the settings file, so its levels
        /// also reach traces already registered. An empty configFileDirPath skips the file and logs
        /// an error; SaveTracesToFile later writes into the same stored directory.
        /// </summary>
        public void LateInit(MultiWriter multiWriter, string configFileDirPath)
        {
            m_multiWriter = multiWriter;
            m_severityConfigDirPath = configFileDirPath;
            lock (m_fileListenerLock)
            {
                m_fileListener = CreateFileListenerAndMonitor(isContinuation: false);
                m_multiWriter.AddWriter(m_fileListener.Writer);
            }
            lock (m_addLock)
            {
                // The nested m_addLock is re-entered by the same thread here and in Add, which
                // Monitor-based lock allows.
                CreateConsoleTraceListenerAndRemoveEarlyListener();
                AddOwnTrace();
            }

            if (!string.IsNullOrEmpty(configFileDirPath) && configFileDirPath != null)
            {
                // Get the Source Levels from the Severity Config File
                ReadSeverityConfigFile(configFileDirPath, out bool success);

                if (success)
                {
                    m_ownTrace.TraceEvent(TraceEventType.Information, 0, $"Severity Config File Initialised");
                }
            }
            else
            {
                m_ownTrace.TraceEvent(TraceEventType.Error, 0, $"Parameter configFilePathDir of SeveritySetter.LateInit expects a value and cannot null or an empty string.");
            }
        }

        /// <summary>
        /// Builds &lt;LogName&gt;_yyyy_MM_dd_HH_mm_ss_&lt;BuildType&gt;.log in m_currentLogFileDir,
        /// with _Cont before the extension for rotations; the invariant culture keeps the timestamp
        /// digits independent of the locale. The path is registered with FileSizeMonitor together
        /// with the value 4194304 and MaxLogFileSizeExceededEventHandler, which starts a new file.
        /// </summary>
        SeverityFileTraceListener CreateFileListenerAndMonitor(bool isContinuation)
        {
            var filePath = Path.Combine(this.m_currentLogFileDir, LogName + "_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss", CultureInfo.InvariantCulture) + "_" + ProcessUtil.BuildType + (isContinuation ? "_Cont" : "") + ".log");
            var result = new SeverityFileTraceListener(filePath);
            Singleton<FileSizeMonitor>.Instance.StartMonitoringFile(filePath, 4194304L, MaxLogFileSizeExceededEventHandler);
            return result;
        }

        /// <summary>
        /// Stops monitoring the path first, then flushes and closes the listener; a null listener
        /// is ignored.
        /// </summary>
        static void UnmonitorAndCloseFileListener(SeverityFileTraceListener fileListener)
        {
            if (fileListener == null) return;
            var filePath = fileListener.FilePath;
            Singleton<FileSizeMonitor>.Instance.StopMonitoringFile(filePath);
            fileListener.Flush();
            fileListener.Close();
        }

        private static void MaxLogFileSizeExceededEventHandler(object sender, EventArgs eventArgs)
        {
            // Cannot pass the cmd arg to the event handler so we need to use the singleton
            Singleton<SeveritySetter>.Instance.BeginNewLogFile();
        }

        /// <summary>
        /// Runs from the BEGinnew command and from the size monitor callback. Under
        /// m_fileListenerLock the new file opens first and records where it came from, MultiWriter
        /// is redirected from the old writer to the new, the old file records where logging went,
        /// and only then does m_fileListener change. Closing the old file and raising
        /// FileAvailableForArchiving happen after the lock is released. Any exception is logged to
        /// m_ownTrace rather than thrown.
        /// </summary>
        private void BeginNewLogFile()
        {
            try
            {
                SeverityFileTraceListener fileListenerToAvailableForArchiving;
                lock (m_fileListenerLock)
                {
                    fileListenerToAvailableForArchiving = m_fileListener;
                    var newListener = CreateFileListenerAndMonitor(isContinuation: true);
                    newListener.WriteLine($"Transferred logging from file '{fileListenerToAvailableForArchiving.FilePath}'");
                    // Replacing the writer before the old file is closed means output going
                    // through MultiWriter always has an open file to go to.
                    m_multiWriter.ReplaceWriter(fileListenerToAvailableForArchiving.Writer, newListener.Writer);
                    fileListenerToAvailableForArchiving.WriteLine($"Transferring logging to file '{newListener.FilePath}'");
                    m_fileListener = newListener;
                }

                if (fileListenerToAvailableForArchiving != null)
                {
                    string oldFilePath = string.Copy(fileListenerToAvailableForArchiving.FilePath);
                    UnmonitorAndCloseFileListener(fileListenerToAvailableForArchiving);
                    OnFileAvailableForArchiving(oldFilePath);
                }
            }
            catch (Exception e)
            {
                m_ownTrace.TraceEvent(TraceEventType.Error, 0, $"BeginNewLogFile failed with: {e}");
            }
        }

        private void OnFileAvailableForArchiving(string oldFilePath)
        {
            FileAvailableForArchiving?.Invoke(this, new FileCanBeArchivedEventArgs(oldFilePath));
        }

        /// <summary>
        /// Registers a trace by Name: attaches the console listener once LateInit has created it
        /// and the early buffer listener while m_early is set, then applies pending SETName, SET or
        /// settings-file levels. A duplicate name makes m_traces.Add throw before anything changes,
        /// so the trace stays unregistered, the error goes to m_ownTrace and false is returned,
        /// unless ProcessUtil.UnhandledExceptionsTerminateProcess makes it rethrow.
        /// </summary>
        public bool Add(TraceSource trace)
        {
            PriroraAssert.Assert(trace != null);

            bool success = false;
            try
            {
                lock (m_addLock)
                {
                    m_traces.Add(trace.Name, trace);
                    m_tracesDefaultSourceLevels.Add(trace.Name, trace.Switch.Level);
                    if (ConsoleListener != null) trace.Listeners.Add(ConsoleListener);
                    if (m_early && m_earlyListener != null) trace.Listeners.Add(m_earlyListener);
                    success = true;

                    // Runs after the defaults are recorded, so a pending level counts as a change
                    // that SAVETraces will write.
                    SetSourceLevelBasedOnTerminalCommads(trace);
                }
            }
            catch (Exception e)
            {
                m_ownTrace.TraceEvent(TraceEventType.Error, 0, "Could not add trace {0} with exception {1}", trace.Name, e);
#pragma warning disable CS0162 // Unreachable code detected
                if (ProcessUtil.UnhandledExceptionsTerminateProcess) { throw; }
#pragma warning restore CS0162 // Unreachable code detected
            }
            return success;
        }

        /// <summary>
        /// Drops the trace by Name from both maps and clears every listener on it, including ones
        /// not added here. Returns whether the name was registered; entries in m_setInfo and
        /// m_setNameInfo are kept, so adding the trace again reapplies them.
        /// </summary>
        public bool Remove(TraceSource trace)
        {
            PriroraAssert.Assert(trace != null);
            bool success = false;
            try
            {
                lock (m_addLock)
                {
                    success = m_traces.Remove(trace.Name);
                    m_tracesDefaultSourceLevels.Remove(trace.Name);
                    trace.Listeners.Clear();
                }
            }
            catch (ArgumentNullException e)
            {
                m_ownTrace.TraceEvent(TraceEventType.Error, 0, "Could not remove trace {0} with exception {1}", trace.Name, e);
            }
            return success;
        }

        private void AddOwnTrace()
        {
            Add(m_ownTrace);
        }

        /// <summary>
        /// Runs under m_addLock, so no Add can come between clearing m_early and swapping
        /// listeners: every trace registered so far gets the console listener and loses the early
        /// one, and later traces only get the console listener.
        /// </summary>
        private void CreateConsoleTraceListenerAndRemoveEarlyListener()
        {
            lock (m_addLock)
            {
                m_early = false;
                ConsoleListener = new SeverityConsoleTraceListener { Name = "Severity" };
                foreach (var trace in m_traces)
                {
                    trace.Value.Listeners.Add(ConsoleListener);
                    if (m_earlyListener != null) trace.Value.Listeners.Remove(m_earlyListener);
                }
            }
        }

        /// <summary>
        /// Decodes the whole buffer as UTF-8 and drops the early listener and stream under
        /// m_addLock, then writes the text to the console listener outside the lock. The buffer is
        /// gone even if the write fails, and ConsoleListener only exists after LateInit, so calling
        /// this earlier ends in the catch with the early output lost. A second call finds no stream
        /// and writes nothing.
        /// </summary>
        public void DumpEarlyTraceInfo()
        {
            try
            {
                string allTraceDataString = null;

                lock (m_addLock)
                {
                    if (m_earlyMemoryStream != null)
                        allTraceDataString = System.Text.Encoding.UTF8.GetString(m_earlyMemoryStream.ToArray());

                    m_earlyListener = null;
                    m_earlyMemoryStream = null;
                }
                if (allTraceDataString != null) ConsoleListener.Write(allTraceDataString);
            }
            catch (Exception e)
            {
                m_ownTrace.TraceEvent(TraceEventType.Error, 0, "Error dumping early trace info was {0}", e);
#pragma warning disable CS0162 // Unreachable code detected
                if (ProcessUtil.UnhandledExceptionsTerminateProcess) { throw; }
#pragma warning restore CS0162 // Unreachable code detected
            }
        }

        /// <summary>
        /// Compares only the first three characters, case-sensitively, with upper-case prefixes, so
        /// callers upper-case the token first: 'verbose' becomes 'VERBOSE', is cut to 'VER' and
        /// gives Verbose, and 'WARx' still gives Warning. Anything shorter than three characters or
        /// unknown prints the valid levels and returns false, with sourceLevel left at Off.
        /// </summary>
        static bool StringToSourceLevel(string levelName, out SourceLevels sourceLevel)
        {
            if (levelName.Length > 3)
                levelName = levelName.Substring(0, 3);

            bool recognized = true;
            sourceLevel = SourceLevels.Off;
            switch (levelName)
            {
                case "ACT":
                    sourceLevel = SourceLevels.ActivityTracing;
                    break;

                case "ALL":
                    sourceLevel = SourceLevels.All;
                    break;

                case "CRI":
                    sourceLevel = SourceLevels.Critical;
                    break;

                case "ERR":
                    sourceLevel = SourceLevels.Error;
                    break;

                case "INF":
                    sourceLevel = SourceLevels.Information;
                    break;

                case "OFF":
                    sourceLevel = SourceLevels.Off;
                    break;

                case "VER":
                    sourceLevel = SourceLevels.Verbose;
                    break;

                case "WAR":
                    sourceLevel = SourceLevels.Warning;
                    break;

                default:
                    Console.WriteLine("Unrecognised trace level.");
                    ShowLevelsCmd();
                    recognized = false;
                    break;
            }
            return recognized;
        }


        /// <summary>
        /// Needs the whole level word, compared after upper-casing with the invariant culture, so
        /// 'Verbose' and 'VERBOSE' match but 'Ver' does not, and ActivityTracing is only accepted
        /// as 'Activity'. Null or empty input skips the upper-casing, falls to the default case and
        /// returns false without printing anything.
        /// </summary>
        static bool StringToSourceLevelFromConfigFile(string levelName, out SourceLevels sourceLevel)
        {
            bool recognized = true;
            sourceLevel = SourceLevels.Off;

            if (!string.IsNullOrEmpty(levelName))
            {
                levelName = levelName.ToUpper(CultureInfo.InvariantCulture);
            }

            switch (levelName)
            {
                case "ACTIVITY":
                    sourceLevel = SourceLevels.ActivityTracing;
                    break;

                case "ALL":
                    sourceLevel = SourceLevels.All;
                    break;

                case "CRITICAL":
                    sourceLevel = SourceLevels.Critical;
                    break;

                case "ERROR":
                    sourceLevel = SourceLevels.Error;
                    break;

                case "INFORMATION":
                    sourceLevel = SourceLevels.Information;
                    break;

                case "OFF":
                    sourceLevel = SourceLevels.Off;
                    break;

                case "VERBOSE":
                    sourceLevel = SourceLevels.Verbose;
                    break;

                case "WARNING":
                    sourceLevel = SourceLevels.Warning;
                    break;

                default:
                    recognized = false;
                    break;
            }
            return recognized;
        }

        /// <summary>
        /// Lists registered traces, only those whose name contains ShowFilter ignoring case when it
        /// is given, sorted by name and padded to the longest shown name so the levels line up. A
        /// trace carrying the console listener is marked '-&gt; To console', a
        /// FilterableSeverityTraceSource with filters set shows them, and with ListListeners true
        /// each trace is followed by every listener object and its Name.
        /// </summary>
        void ShowCmd(UserArgumentValues args)
        {
            lock (m_addLock)
            {
                var filteredTraceNames = m_traces.Keys.ToList();
                if (args.GetValueForArgument("ShowFilter", out string filterString) && !String.IsNullOrEmpty(filterString))
                {
                    filteredTraceNames = filteredTraceNames.Where(name => name.ToLower(CultureInfo.CurrentCulture).Contains(filterString.ToLower(CultureInfo.CurrentCulture))).ToList();
                }

                if (!filteredTraceNames.Any())
                {
                    Console.WriteLine(@"No traces found.");
                    return;
                }

                args.GetBoolValueForArgument("ListListeners", out bool listListeners);

                // The empty case has already returned, so Max always has at least one name.
                int maxTraceNameLength = filteredTraceNames.Select(name => name.Length).Max();

                foreach (string traceName in filteredTraceNames.OrderBy(traceName => traceName))
                {
                    var trace = m_traces[traceName];
                    if (trace is FilterableSeverityTraceSource filterableTrace && !string.IsNullOrEmpty(filterableTrace.FiltersDisplay))
                    {
                        Console.WriteLine($@"{traceName.PadRight(maxTraceNameLength)} Level {trace.Switch.Level} {(trace.Listeners.Contains(ConsoleListener) ? "-> To console" : "")}, Filters: {filterableTrace.FiltersDisplay}");
                    }
                    else
                    {
                        Console.WriteLine(@"{0} Level {1} {2}", traceName.PadRight(maxTraceNameLength), trace.Switch.Level, trace.Listeners.Contains(ConsoleListener) ? "-> To console" : "");
                    }

                    if (listListeners)
                    {
                        foreach (TraceListener listener in trace.Listeners)
                        {
                            Console.WriteLine(@" {0} {1}", listener, listener.Name);
                        }
                        Console.WriteLine();
                    }
                }
            }
        }

        /// <summary>
        /// Static so the static StringToSourceLevel can print this list when a level is not
        /// recognised; it is also the SHowLevels handler.
        /// </summary>
        static void ShowLevelsCmd()
        {
            Console.WriteLine(@"Valid levels are (in order of least to greatest verbosity):");
            Console.WriteLine(@"    OFF             - Does not allow any events through.");
            Console.WriteLine(@"    CRItical        - Allows only Critical events through.");
            Console.WriteLine(@"    ERRor           - Allows Critical and Error events through.");
            Console.WriteLine(@"    WARning         - Allows Critical, Error, and Warning events through.");
            Console.WriteLine(@"    INFormation     - Allows Critical, Error, Warning, and Information events through.");
            Console.WriteLine(@"    VERbose         - Allows Critical, Error, Warning, Information, and Verbose events through.");
            Console.WriteLine(@"    ALL             - Allows all events through.");
            Console.WriteLine(@"The following is a special level, for tracing the state of an operation:");
            Console.WriteLine(@"    ACTivityTracing - Allows the Stop, Start, Suspend, Transfer, and Resume events through.");
        }

        /// <summary>
        /// Reads the command tokens in a fixed order: trace name lowercased, level upper-cased for
        /// StringToSourceLevel, then an optional boolean for adding the console listener, true when
        /// the line ends early. Returns false only when the level is not recognised.
        /// </summary>
        private bool GetTraceNameLevelAndConsoleListenerAdd(out string traceName, out SourceLevels newSourceLevel, out bool addConsoleListener)
        {
            traceName = Singleton<Interp>.Instance.GetToken().ToLower(CultureInfo.CurrentCulture);
            string levelName = Singleton<Interp>.Instance.GetToken().ToUpper(CultureInfo.CurrentCulture);
            addConsoleListener = true;
            if (!Singleton<Interp>.Instance.EndOfLine())
            {
                addConsoleListener = Singleton<Interp>.Instance.GetBoolean();
            }

            if (StringToSourceLevel(levelName, out newSourceLevel)) return true;
            return false;
        }

        /// <summary>
        /// Looks for the trace whose lowercased name equals the given name. If found, sets its
        /// level and attaches the console listener when asked, without removing one already there;
        /// if not, stores the level in m_setInfo so Add applies it when a trace of that name
        /// registers. An unrecognised level changes nothing.
        /// </summary>
        void SetCmd()
        {
            if (GetTraceNameLevelAndConsoleListenerAdd(out var traceName, out var sourceLevel, out var addConsoleListener))
            {
                lock (m_addLock)
                {
                    var trace = m_traces.FirstOrDefault((kvp => kvp.Key.ToLower(CultureInfo.CurrentCulture).Equals(traceName, StringComparison.Ordinal)));
                    if (trace.Key != null)
                    {
                        var myTrace = trace.Value;
                        if (addConsoleListener && !myTrace.Listeners.Contains(ConsoleListener))
                        {
                            myTrace.Listeners.Add(ConsoleListener);
                        }
                        myTrace.Switch.Level = sourceLevel;
                        Console.WriteLine(string.Format("Set {0} to {1}{2}", myTrace.Name, sourceLevel, addConsoleListener?" and added console listener":""));
                    }
                    else
                    {
                        Console.WriteLine(string.Format("Trace not found in the list of {0} traces. Level will be applied if trace is added later.", m_traces.Count));
                        lock (m_setInfo)
                        {
                            m_setInfo[traceName] = sourceLevel;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The fragment goes into m_setNameInfo before matching, even when traces match now, so
        /// later traces are covered too. Example: 'SETName net ver' sets NetIO and Network to
        /// Verbose, and a NetCache trace added afterwards also gets Verbose through Add.
        /// </summary>
        void SetNameCmd()
        {
            if (GetTraceNameLevelAndConsoleListenerAdd(out var traceName, out var sourceLevel, out var addConsoleListener))
            {
                lock (m_setNameInfo)
                {
                    m_setNameInfo[traceName] = sourceLevel;
                }

                lock (m_addLock)
                {
                    var foundTraceName = false;
                    var matchesToChange = m_traces.Where(kvp => kvp.Key.ToLower(CultureInfo.CurrentCulture).Contains(traceName));

                    foreach (var item in matchesToChange)
                    {
                        var myTrace = item.Value;
                        if (addConsoleListener && !myTrace.Listeners.Contains(ConsoleListener))
                        {
                            myTrace.Listeners.Add(ConsoleListener);
                        }
                        myTrace.Switch.Level = sourceLevel;
                        foundTraceName = true;
                        Console.WriteLine(string.Format("Set {0} to {1}{2}", myTrace.Name, sourceLevel, addConsoleListener?" and added console listener":""));
                    }

                    if (!foundTraceName)
                    {
                        Console.WriteLine(string.Format("No matching traces found in the list of {0} traces. Level will be applied if traces are added later.", m_traces.Count));
                    }
                }
            }
        }

        /// <summary>
        /// Called from Add under m_addLock. Applies every SETName fragment contained in the
        /// lowercased name, then an m_setInfo entry equal to the whole lowercased name; since
        /// m_setInfo comes last, an exact entry wins: after 'SETName net warning' and 'SET netio
        /// verbose', a trace named NetIO ends at Verbose. Each change is logged, with a separate
        /// message when the level already matched.
        /// </summary>
        private void SetSourceLevelBasedOnTerminalCommads(TraceSource trace)
        {
            lock (m_setNameInfo)
            {
                foreach (var traceName in m_setNameInfo)
                {
                    if (trace.Name.ToLower(CultureInfo.CurrentCulture).Contains(traceName.Key))
                    {
                        if (traceName.Value != trace.Switch.Level)
                        {
                            m_ownTrace.TraceEvent(TraceEventType.Information, 0, "Source Level Changed for trace - {0} to {1}", trace.Name, traceName.Value);
                        }
                        else
                        {
                            m_ownTrace.TraceEvent(TraceEventType.Information, 0, "New Source Level for trace - {0} is same as current level - {1}.", trace.Name, traceName.Value);
                        }
                        trace.Switch.Level = traceName.Value;
                    }

                }
            }
            lock (m_setInfo)
            {
                foreach (var traceName in m_setInfo)
                {
                    if (trace.Name.ToLower(CultureInfo.CurrentCulture).Equals(traceName.Key, StringComparison.Ordinal))
                    {
                        if (traceName.Value != trace.Switch.Level)
                        {
                            m_ownTrace.TraceEvent(TraceEventType.Information, 0, "Source Level Changed for trace - {0} to {1}.", trace.Name, traceName.Value);
                        }
                        else
                        {
                            m_ownTrace.TraceEvent(TraceEventType.Information, 0, "New Source Level for trace - {0} is same as current level - {1}.", trace.Name, traceName.Value);
                        }
                        trace.Switch.Level = traceName.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Applies the level to every registered trace but stores nothing pending, so traces added
        /// afterwards keep their own level. The optional boolean defaults to true, and false only
        /// skips adding the console listener.
        /// </summary>
        void SetAllCmd()
        {
            string levelName = Singleton<Interp>.Instance.GetToken().ToUpper(CultureInfo.CurrentCulture);
            bool addConsoleListener = true;
            if (!Singleton<Interp>.Instance.EndOfLine())
            {
                addConsoleListener = Singleton<Interp>.Instance.GetBoolean();
            }

            if (!StringToSourceLevel(levelName, out var sourceLevel))
                return;

            lock (m_addLock)
            {
                foreach (var trace in m_traces.Values)
                {
                    if (addConsoleListener)
                    {
                        if (!trace.Listeners.Contains(ConsoleListener))
                            trace.Listeners.Add(ConsoleListener);
                    }
                    trace.Switch.Level = sourceLevel;
                }
            }

            Console.WriteLine("Set all traces to {0}{1}", sourceLevel, addConsoleListener ? " and added console listener" : "");
        }

        /// <summary>
        /// Changes the console listener's filter, not any trace's switch: an event reaches the
        /// console only if both its source level and this filter allow it. Example: with a trace at
        /// Verbose and 'SETCon WARning', that trace's Information events still go to its other
        /// listeners but the console drops them.
        /// </summary>
        void SetConCmd()
        {
            string sourceLevelString = Singleton<Interp>.Instance.GetToken().ToUpper(CultureInfo.CurrentCulture);
            SourceLevels sourceLevel;
            if (!StringToSourceLevel(sourceLevelString, out sourceLevel))
                return;

            ConsoleListener.Filter = new EventTypeFilter(sourceLevel);
            Console.WriteLine("Set console trace listener to {0}", sourceLevel);
        }

        /// <summary>
        /// The type pattern covers both a missing listener and a filter that is not an
        /// EventTypeFilter; both print 'not found'.
        /// </summary>
        void ShowConCmd()
        {
            if (ConsoleListener?.Filter is EventTypeFilter filter)
                Console.WriteLine("Console trace listener Level {0}", filter.EventType);
            else
                Console.WriteLine(@"Console trace listener not found");
        }

        /// <summary>
        /// Same case-insensitive exact match as SetCmd; the listener is added at most once and the
        /// trace's level is left unchanged.
        /// </summary>
        void ListenCmd()
        {
            string traceName = Singleton<Interp>.Instance.GetToken().ToLower(CultureInfo.CurrentCulture);
            lock (m_addLock)
            {
                var trace = m_traces.FirstOrDefault((kvp => kvp.Key.ToLower(CultureInfo.CurrentCulture).Equals(traceName, StringComparison.Ordinal)));
                if (trace.Key != null)
                {
                    var myTrace = trace.Value;
                    if (!myTrace.Listeners.Contains(ConsoleListener))
                        myTrace.Listeners.Add(ConsoleListener);

                    Console.WriteLine("Added console trace listener to {0}", myTrace.Name);
                }
                else
                {
                    Console.WriteLine("Trace not found");
                }
            }
        }

        /// <summary>
        /// With no argument removes the console listener from every trace that has it; with a name,
        /// only from that trace. Levels and pending entries are untouched, and a later SET, SETName
        /// or SETAll adds the listener again unless given false.
        /// </summary>
        void UnlistenCmd()
        {
            lock (m_addLock)
            {
                if (Singleton<Interp>.Instance.EndOfLine())
                {
                    foreach (var traceKey in m_traces.Keys.Where(name => m_traces[name].Listeners.Contains(ConsoleListener)))
                        m_traces[traceKey].Listeners.Remove(ConsoleListener);
                    Console.WriteLine("Removed console trace listener from all traces");
                }
                else
                {
                    string traceName = Singleton<Interp>.Instance.GetToken().ToLower(CultureInfo.CurrentCulture);
                    var trace = m_traces.FirstOrDefault((kvp => kvp.Key.ToLower(CultureInfo.CurrentCulture).Equals(traceName, StringComparison.Ordinal)));
                    if (trace.Key != null)
                    {
                        var myTrace = trace.Value;
                        if (myTrace.Listeners.Contains(ConsoleListener))
                            myTrace.Listeners.Remove(ConsoleListener);
                        Console.WriteLine("Removed console trace listener from " + myTrace.Name);
                    }
                    else
                    {
                        Console.WriteLine(@"Trace not found");
                    }
                }
            }
        }

        /// <summary>
        /// Finds the trace by case-insensitive full name and splits the filter argument on single
        /// spaces into a set, so repeated words collapse and two spaces in a row give an empty
        /// entry: 'a  b' becomes {'a', '', 'b'}. Only a FilterableSeverityTraceSource receives the
        /// set and the whole-word switch; other sources are reported as not filterable and left
        /// unchanged.
        /// </summary>
        void SetFilters(UserArgumentValues args)
        {
            args.GetValueForArgument(TraceNameArgument, out string traceName);
            bool filterStringsMatchWholeWords = args.ArgumentIsPresent(MatchWholeWordArgument);

            var matchingPair = m_traces.FirstOrDefault(kvp => kvp.Key.ToLower(CultureInfo.CurrentCulture).Equals(traceName.ToLower(CultureInfo.CurrentCulture), StringComparison.Ordinal));
            if (matchingPair.Value == null)
            {
                Console.WriteLine("Failed to find trace source: " + traceName);
                return;
            }

            args.GetValueForArgument(SetFiltersArgument, out string filterString);
            var filterStrings = new HashSet<string>(filterString.Split(' '));

            if (matchingPair.Value is FilterableSeverityTraceSource filterable)
            {
                Console.WriteLine("Setting filters for " + matchingPair.Key + " to the following: " + filterString);
                filterable.SetFilters(filterStrings, filterStringsMatchWholeWords);
            }
            else
            {
                Console.WriteLine("Trace source " + matchingPair.Key + " is not filterable. Use FilterableSeverityTraceSource instead.");
            }
        }

        /// <summary>
        /// Holds the named mutex for the read, waiting up to FileMutexTimeOutMs; an abandoned mutex
        /// still counts as acquired because WaitOne grants ownership in that case, and a timeout is
        /// thrown and caught as an error. A missing file is not logged but leaves success false.
        /// The finally releases the mutex only if owned, then applies m_setInfo to registered
        /// traces whatever happened, so levels stored earlier by SET still apply.
        /// </summary>
        private void ReadSeverityConfigFile(string configFileDirPath, out bool success)
        {
            success = false;
            string oldSeverityConfigValue = String.Empty;
            bool isMutexAcquired = false;

            try
            {
                string file = Path.Combine(configFileDirPath, SeverityConfigFileName);

                try
                {
                    isMutexAcquired = m_fileMutex.WaitOne(FileMutexTimeOutMs);
                }
                catch (AbandonedMutexException)
                {
                    m_ownTrace.TraceEvent(TraceEventType.Warning, 0, $"Severity Config File: Mutex was abandoned.");
                    isMutexAcquired = true;
                }

                if (isMutexAcquired)
                {
                    if (File.Exists(file))
                    {
                        var xDoc = XDocument.Load(file);
                        // The root's first attribute is only used in the log message below.
                        oldSeverityConfigValue = xDoc.Root?.FirstAttribute.Value;

                        m_ownTrace.TraceEvent(TraceEventType.Information, 0, $"Reading Severity Config File {oldSeverityConfigValue}");

                        // First process the global trace settings, then those for this application.
                        IEnumerable<XElement> setLevelElements =
                          from x in xDoc.Descendants(GlobalTag).Descendants(SetLevelTag)
                          where x.NodeType == XmlNodeType.Element
                          select x;

                        // Only SetLevel elements under the child of Applications named after this
                        // executable are read, so processes sharing one file each take their own
                        // section.
                        IEnumerable<XElement> applicationSetLevelElements =
                          from x in xDoc.Descendants(ApplicationTag).Select(x => x.Element(ProcessUtil.ExecutableName)).Descendants(SetLevelTag)
                          where x.NodeType == XmlNodeType.Element
                          select x;

                        // Application entries come after the global ones and both write m_setInfo
                        // by name, so an application entry overrides a global one: GlobalTraces
                        // 'netio' Error followed by the application's 'netio' Verbose leaves
                        // Verbose.
                        setLevelElements = setLevelElements.Concat(applicationSetLevelElements).ToList();

                        foreach (XElement node in setLevelElements)
                        {
                            // Names are lowercased with the invariant culture to match m_setInfo
                            // keys; an element with no Name, or with an unknown or missing Level,
                            // is skipped without a message.
                            string traceName = node?.Element(NameTag)?.Value.ToLower(CultureInfo.InvariantCulture);
                            if (StringToSourceLevelFromConfigFile(node?.Element(LevelTag)?.Value, out SourceLevels sourceLevel) && !string.IsNullOrEmpty(traceName))
                            {
                                lock (m_setInfo)
                                {
                                    m_setInfo[traceName] = sourceLevel;
                                }
                                m_ownTrace.TraceEvent(TraceEventType.Verbose, 0, $"Storing New Source Level for trace - {node?.Element(NameTag)?.Value} to {sourceLevel.ToString()}");
                            }
                        }
                        success = true;
                    }
                }
                else
                {
                    throw new TimeoutException("Timed out waiting for file mutex");
                }
            }
            catch (Exception e)
            {
                m_ownTrace.TraceEvent(TraceEventType.Error, 0, $"Error reading Severity Config File with {e}");
            }
            finally
            {
                if (isMutexAcquired)
                {
                    m_fileMutex.ReleaseMutex();
                }

                // Apply the stored levels to the traces that already exist
                SetExistingTraceSourceLevelBasedOnConfigFile();
            }
        }

        /// <summary>
        /// Applies each m_setInfo entry to registered traces whose invariant-lowercased name equals
        /// its key; traces without an entry keep their level. The matching pairs are first copied
        /// into a new dictionary keyed by the lowercased name, and each change is logged, with a
        /// separate message when the level already matched.
        /// </summary>
        private void SetExistingTraceSourceLevelBasedOnConfigFile()
        {
            lock (m_setInfo)
            {
                foreach (var item in m_traces.Where(x => m_setInfo.Keys.Contains(x.Key.ToLower(CultureInfo.InvariantCulture))).ToDictionary(k => k.Key.ToLower(CultureInfo.InvariantCulture), v => v.Value))
                {
                    if (m_setInfo[item.Key] != item.Value.Switch.Level)
                    {
                        m_ownTrace.TraceEvent(TraceEventType.Information, 0, $"Source Level Changed for trace - {item.Key} to {m_setInfo[item.Key]}.");
                    }
                    else
                    {
                        m_ownTrace.TraceEvent(TraceEventType.Information, 0, $"New Source Level for trace - {item.Key} is same as current level - {m_setInfo[item.Key]}.");
                    }
                    item.Value.Switch.Level = m_setInfo[item.Key];
                }
            }
        }

        /// <summary>
        /// Writes only traces whose level differs from the one recorded by Add, into this
        /// executable's element under Applications; other sections of an existing file, such as
        /// GlobalTraces, stay. A file name argument is trimmed and gets '.xml' appended unless it
        /// already contains it anywhere, so 'mine' becomes 'mine.xml' while 'mine.xml.bak' stays;
        /// an argument that is blank after trimming saves nothing.
        /// </summary>
        private void SaveTracesToFile(UserArgumentValues args)
        {
            string fileName = SeverityConfigFileName;
            if (args.ArgumentIsPresent(FileNameArgument))
            {
                args.GetValueForArgument(FileNameArgument, out string nameFromArg);
                nameFromArg = nameFromArg.Trim();
                if (nameFromArg.Length > 0 && !nameFromArg.Contains(@".xml"))
                {
                    nameFromArg += @".xml";
                }
                fileName = nameFromArg;
            }

            if (fileName.Length > 0)
            {
                string file = Path.Combine(m_severityConfigDirPath, fileName);
                bool isMutexAcquired = false;

                try
                {
                    // Computed before the mutex is taken; each key is present in
                    // m_tracesDefaultSourceLevels because Add and Remove change both maps
                    // together.
                    var tracesChanged = m_traces.Where(x => !(x.Value.Switch.Level == m_tracesDefaultSourceLevels[x.Key])).ToList();
                    
                    try
                    {
                        isMutexAcquired = m_fileMutex.WaitOne(FileMutexTimeOutMs);
                    }
                    catch (AbandonedMutexException)
                    {
                        m_ownTrace.TraceEvent(TraceEventType.Warning, 0, $"Severity Config File: Mutex was abandoned.");
                        isMutexAcquired = true;
                    }

                    if (isMutexAcquired)
                    {
                        XDocument xDoc;
                        if (File.Exists(file))
                        {
                            xDoc = XDocument.Load(file);
                            // An existing section for this executable is emptied rather than
                            // removed and then refilled, so after a save it lists exactly the
                            // traces now changed, and stays an empty element when none are.
                            if (xDoc.Descendants(ProcessUtil.ExecutableName).Any())
                            {
                                xDoc.Descendants(ProcessUtil.ExecutableName).Descendants().Remove();
                            }
                            else
                            {
                                // If the root has no Applications element, the null-conditional
                                // chain adds nothing and the saved file keeps no levels for this
                                // executable.
                                xDoc.Root?.Element(ApplicationTag)?.Add(new XElement(ProcessUtil.ExecutableName));
                            }

                            if (tracesChanged.Any())
                            {
                                // Names are written with their registered case and levels as the
                                // SourceLevels text.
                                xDoc.Root?.Element(ApplicationTag)?.Element(ProcessUtil.ExecutableName)?.Add(tracesChanged.Select(x => new XElement(SetLevelTag,
                                                                                                   new XElement(NameTag, new XText(x.Key)),
                                                                                                   new XElement(LevelTag, x.Value.Switch.Level))));
                            }
                        }
                        else
                        {
                            // A new file gets the Configuration root with its id attribute, an
                            // Applications element with a comment listing level names, and this
                            // executable's section, empty when nothing changed.
                            xDoc = new XDocument(
                                                new XDeclaration("1.0", "UTF-8", null),
                                                new XElement(ConfigurationTag,
                                                    new XAttribute("id", "SeveritySettings"),
                                                    new XElement(ApplicationTag,
                                                        new XComment("Source Levels to be used : \r\n\t\t\tActivityTracing\r\n\t\t\tall\r\n\t\t\tCritical\r\n\t\t\tError\r\n\t\t\tInformation\r\n\t\t\tOff\r\n\t\t\tVerbose\r\n\t\t\tWarning\r\n\t\t\t"),
                                                        new XElement(ProcessUtil.ExecutableName, tracesChanged.Select(x => new XElement(SetLevelTag,
                                                                                                   new XElement(NameTag, new XText(x.Key)),
                                                                                                   new XElement(LevelTag, x.Value.Switch.Level))))
                                                        )
                                                )
                            );
                        }
                        xDoc.Save(file);
                        m_ownTrace.TraceEvent(TraceEventType.Information, 0, $"Trace File {fileName} saved successfully.");
                    }
                    else
                    {
                        throw new TimeoutException("Timed out waiting for file mutex");
                    }
                }
                catch (Exception e)
                {
                    // Any failure, the mutex timeout included, is logged and also printed to the
                    // console for whoever issued SAVETraces; the finally below releases the mutex
                    // only if it was acquired.
                    m_ownTrace.TraceEvent(TraceEventType.Information, 0, $"Trace File {fileName} save failed with error {e}.");
                    Console.WriteLine($"{e}");
                }
                finally
                {
                    if (isMutexAcquired)
                    {
                        m_fileMutex.ReleaseMutex();
                    }
                }
            }
            else
            {
                m_ownTrace.TraceEvent(TraceEventType.Information, 0, $"No Trace file saved: Blank File Name provided.");
            }
        }
    }
}
