using System;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.Initialisation;
using PRIRORA.UtilsLib;

namespace PRIRORA.TalbeVik
{
    /// <summary>
    /// A light-weight class to configure several critical core services used by all PRIRORA systems.
    /// </summary>
    public abstract class PriroraApp
    {
        #region Protected Fields and Properties

        /// <summary>
        /// Shared by every instance and by the static init steps, so all startup tracing goes to
        /// one source named "PriroraApp.Initialisation".
        /// </summary>
        protected readonly static SeverityTraceSource s_trace = new SeverityTraceSource("PriroraApp.Initialisation", SourceLevels.Information);

        protected InitTimer InitTimer { get; }
        protected InitSection TopLevelInitSection { get; }
        protected InitParameters InitParameters { get; }
        protected DateTime InitStartTime { get; private set; }

        #endregion

        #region Construction

        /// <summary>
        /// Only creates the empty containers. Nothing is ordered or run until PerformInit calls the
        /// two Configure hooks.
        /// </summary>
        protected PriroraApp()
        {
            InitTimer = new InitTimer();
            TopLevelInitSection = new InitSection("TopLevelInitSection", false);
            InitParameters = new InitParameters();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Perform initialisation of the PRIRORA utilities. Configures the init parameters and order, then performs the init. If the
        /// "PerformInit.ShowOnly" parameter is set, only shows the init order and parameters instead.
        /// </summary>
        public void PerformInit()
        {
            // Taken before the hooks run, so the time passed later to StatupComplete includes
            // configuration as well as the init steps.
            InitStartTime = DateTime.Now;
            // Parameters are configured before the order, so ConfigureInitOrder overrides can read
            // them when choosing which elements to add.
            ConfigureInitParameters();
            ConfigureInitOrder();

            // A missing parameter and a false value both fall through to a real init run.
            if ( InitParameters.TryGetParameter<bool>("PerformInit.ShowOnly", out bool showOnly) && showOnly )
            {
                // Show-only mode prints the plan, waits a minute for it to be read, and returns
                // without running any element. None of the hooks or services below are started.
                ShowInitOrder();
                ShowInitParams();
                // The init sections have been printed to the console and can be seen on wither the debugger or to the user,
                // so now we give the user a chance to read them, but we can't interact because we're not running any of the async services.
                Thread.Sleep(60000);

                return;
            }

            // Runs every section and element added by ConfigureInitOrder, passing them the same
            // parameter set. Elements may add parameters that later elements read.
            TopLevelInitSection.PerformInit(InitParameters);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Allows derived classes to set up any initialisation parameters prior to configuring the init order.
        /// </summary>
        protected virtual void ConfigureInitParameters() { }

        /// <summary>
        /// Allows derived classes to set up any initialisation order required. Any parameters can be assumed to be configured, but none are currently performed.
        /// </summary>
        protected virtual void ConfigureInitOrder()
        {
            // Overrides that replace this method without calling the base get no PriroraApp.Begin
            // section, and GetPriroraAppBeginInitSection then has nothing to find.
            AddPriroraAppInitEntries();
        }

        /// <summary>
        /// Lets derived classes insert their own elements into the built-in section. It is only
        /// meaningful after AddPriroraAppInitEntries has run.
        /// </summary>
        protected InitSection GetPriroraAppBeginInitSection()
        {
            return TopLevelInitSection.GetInitSection("PriroraApp.Begin");
        }

        #endregion

        #region Private Methods

        private void AddPriroraAppInitEntries()
        {
            var priroraAppBeginSection = new InitSection("PriroraApp.Begin", false);

            // Exception handlers come first so that a failure in any later step reaches the
            // handlers and is traced.
            priroraAppBeginSection.AddLast(CreateInitElement("RegisterForUnhandledExceptions", RegisterForUnhandledExceptions));
            // The thread is named before the later services start, so their output can refer to
            // the named main thread.
            priroraAppBeginSection.AddLast(CreateInitElement("AddMainThreadToThreadManager", AddMainThreadToThreadManager));
            priroraAppBeginSection.AddLast(CreateInitElement("SetThreadCulture", SetThreadCulture));
            priroraAppBeginSection.AddLast(CreateInitElement("InformLifetimeManagement", InformLifetimeManagement));
            // Telnet and severity start last because they need a telnet port parameter and they
            // publish "InitTelnetAndSeverity.SeverityInitialised" for elements that follow.
            priroraAppBeginSection.AddLast(CreateInitElement("InitTelnetAndSeverity", InitTelnetAndSeverity));

            TopLevelInitSection.AddLast(priroraAppBeginSection);
        }

        /// <summary>
        /// Every element shares the class trace source and the one InitTimer, so ShowInitTimes
        /// reports all of them together.
        /// </summary>
        protected InitElement CreateInitElement(string name, InitElementImpl impl)
        {
            return new InitElement(s_trace, InitTimer, name, impl);
        }

        protected static void CreateInitEventSignalAndWaitPair(string eventName, out InitEventSignal initEventSignal, out InitEventWait initEventWait)
        {
            InitEventSignalWait.CreateSignalAndWaitPair(s_trace, eventName, out initEventSignal, out initEventWait);
        }

        protected virtual void RegisterForUnhandledExceptions(InitParameters parameters)
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            TaskScheduler.UnobservedTaskException += CurrentDomain_UnobservedTaskException;
        }

        protected static void AddMainThreadToThreadManager(InitParameters parameters)
        {
            // "Main" is used when no name is configured.
            if ( !parameters.TryGetParameter<string>("AddMainThreadToThreadManager.ThreadName", out string mainThreadName) )
            {
                mainThreadName = "Main";
            }

            ThreadManager.Add((string)null);
            // A .NET thread's Name can be set only once. If this step runs a second time, or the
            // name was already set, the assignment throws InvalidOperationException.
            Thread.CurrentThread.Name = mainThreadName;
        }

        private static void SetThreadCulture(InitParameters parameters)
        {
            // A specific culture such as "en-GB" also fixes number and date formats, not just the
            // language.
            var culture = CultureInfo.CreateSpecificCulture("en-GB");
            // The default applies only to threads created afterwards. The running thread is set
            // explicitly on the next line.
            CultureInfo.DefaultThreadCurrentCulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
        }

        /// <summary>
        /// The application has come to a stage where it's okay for us to signal LifetimeManagement events.
        /// </summary>
        protected virtual void InformLifetimeManagement(InitParameters parameters)
        {
            // Handlers are attached before InformBeginInit so that no lifetime event raised from
            // here on is missed.
            LifetimeManagement.OnEndInit += DoEndInitTasks;
            LifetimeManagement.OnAboutToBeginShuttingDown += DoAboutToBeginShutdownTasks;
            LifetimeManagement.OnBeginShutDown += DoBeginShutDownTasks;
            LifetimeManagement.OnShutDown += DoShutDownTasks;

            LifetimeManagement.InformBeginInit();
        }

        #endregion

        #region Protected Virtual Methods

        protected virtual void DoEndInitTasks(object sender, EventArgs eventArgs)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, $"{nameof(PriroraApp)}.{nameof(DoEndInitTasks)}");
        }

        protected virtual void DoAboutToBeginShutdownTasks(object sender, EventArgs eventArgs)
        {
            // The "as" cast yields null for other EventArgs types, and the trace then says
            // "Unknown" instead of throwing.
            var args = eventArgs as LifetimeManagement.InformShuttingDownEventArgs;
            s_trace.TraceEvent(TraceEventType.Information, 0, $"{nameof(PriroraApp)}.{nameof(DoAboutToBeginShutdownTasks)}: "
                + $"Shutdown source {args?.ShutDownSource.ToString() ?? "Unknown"}");
        }

        protected virtual void DoBeginShutDownTasks(object sender, EventArgs eventArgs)
        {
            var args = eventArgs as LifetimeManagement.InformShuttingDownEventArgs;
            s_trace.TraceEvent(TraceEventType.Information, 0, $"{nameof(PriroraApp)}.{nameof(DoBeginShutDownTasks)}: "
                + $"Shutdown source {args?.ShutDownSource.ToString() ?? "Unknown"}");
        }

        protected virtual void DoShutDownTasks(object sender, EventArgs eventArgs)
        {
            var args = eventArgs as LifetimeManagement.InformShuttingDownEventArgs;
            s_trace.TraceEvent(TraceEventType.Information, 0, $"{nameof(PriroraApp)}.{nameof(DoShutDownTasks)}: "
                + $"Shutdown source {args?.ShutDownSource.ToString() ?? "Unknown"}");
        }

        /// <summary>
        /// This is not in the built-in order. A derived class must add it, usually as a final
        /// element, to record how long startup took.
        /// </summary>
        protected void CompleteTrace(InitParameters parameters)
        {
            s_trace.StatupComplete(InitStartTime);
        }

        #endregion

        #region Init Elements

        protected static void InitTelnetAndSeverity(InitParameters parameters)
        {
            // Without a configured prompt, the default prompt is "PRIRORA".
            if ( !parameters.TryGetParameter<string>("InitTelnetAndSeverity.Prompt", out string prompt) )
            {
                prompt = "PRIRORA";
            }

            // The port is the only required parameter. Without it this element throws and the init
            // run fails at this point.
            if ( !parameters.TryGetParameter<int>("InitTelnetAndSeverity.TelnetPort", out int telnetPort) )
            {
                throw new InvalidOperationException("InitTelnetAndSeverity.TelnetPort must be specified.");
            }

            bool readFromConsole = false;
            parameters.TryGetParameter<bool>("InitTelnetAndSeverity.ReadFromConsole", out readFromConsole);

            string extraLogIdentifier = null;
            parameters.TryGetParameter<string>("InitTelnetAndSeverity.ExtraLogIdentifier", out extraLogIdentifier);

            TelnetAndSeverityInit.InitTelnetAndSeverity(prompt, UtilsLib.ProcessUtil.IsInDevelopmentMode, telnetPort, readFromConsole, extraLogIdentifier);
            // Later elements can test this flag to know that severity logging is available.
            parameters.AddParameter<bool>("InitTelnetAndSeverity.SeverityInitialised", true);
        }

        #endregion

        #region Extra Init Commands

        /// <summary>
        /// Registers the three diagnostics under an "Initialisation" level of the shared command
        /// interpreter. It must be called explicitly by a derived class.
        /// </summary>
        protected void AddInitialisationCommands()
        {
            var initLevel = new CmdLevel("Initialisation", "Init Diagnostics");
            initLevel.AddCmd(new Cmd("ShowInitOrder", "Prints out the initialisation order.", ShowInitOrder));
            initLevel.AddCmd(new Cmd("ShowInitParams", "Prints out the initialisation parameters.", ShowInitParams));
            initLevel.AddCmd(new Cmd("ShowInitTimes", "Show how long init took.", ShowInitTimes));
            Singleton<Interp>.Instance.AddCmd(initLevel);
        }

        private void ShowInitOrder()
        {
            var stringBuild = new StringBuilder();
            stringBuild.AppendLine("Init Order:");
            TopLevelInitSection.Print(stringBuild, "");
            Console.Write(stringBuild.ToString());
        }

        private void ShowInitParams()
        {
            var stringBuild = new StringBuilder();
            stringBuild.AppendLine("Init Params:");
            InitParameters.Print(stringBuild);
            Console.Write(stringBuild.ToString());
        }

        private void ShowInitTimes()
        {
            InitTimer.Show();
        }

        #endregion

        #region Unhandled Methods

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            s_trace.TraceEvent(TraceEventType.Critical, 0, "Unhandled exception: {0}", e.ExceptionObject);
            // The process exits with code 1 only when the runtime is already terminating and the
            // setting leaves termination to this handler. Otherwise the exception is only traced.
            if ( e.IsTerminating && !UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess )
            {
                // System architecture purposely don't support a controlled and possibly clean process shutdown
                // but continue to run with an unhandled exception. 1) Exceptions are Exceptional, and shouldn't occur in product,
                // 2) if your thread encounters an exception that it didn't expect and didn't have a try/catch around it,
                // it's probably safer to just terminate the process - who knows what state the app is in so who knows if it's safe
                // to call LifetimeManagement.InformEndStartup. Note this terminates any critical services in an uncontrolled manner,
                // but it is what it is with an Exceptional case.
                Environment.Exit(1);
            }
        }

        private static void CurrentDomain_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            s_trace.TraceEvent(TraceEventType.Critical, 0, "Unobserved Task exception: {0}", e.Exception);
            // Marking the exception observed stops the runtime from escalating it under the policy
            // that throws unobserved task exceptions. It is left unobserved when process
            // termination is wanted.
            if ( !UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess )
            {
                e.SetObserved();
            }
        }

        #endregion
    }
}
