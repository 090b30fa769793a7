using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.StatusBarLib;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.Cryptography;
using PRIRORA.UtilsLib;
using HardwareInformation;
using HardwareInformation.Information;

using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;
using MsgAssignerArgs = PRIRORA.NetworkTypes.MsgAssignerArgs;

namespace PRIRORA.GarvaNia
{
	/// <summary>
	/// This class provides the framework for a general application.
	/// This framework includes archiving of log files, logging of
	/// system information, a publically available assigner, 
	/// c-commands interpreter and singleton locking using files to 
	/// ensure exclusivity of execution.
	/// </summary>
	public class EvratixApp : PriroraApp
	{
		static EvratixApp()
		{
			// ----------------
			// Platform Classes
			// ----------------

			TalbeVik.ProcessUtil.SetHardwarePlatform(TalbeVik.HardwarePlatform.PC);

			// If the platform is not Windows, macOS or Linux, no software platform is set.
			if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
			{
				TalbeVik.ProcessUtil.SetSoftwarePlatform(TalbeVik.SoftwarePlatform.Windows);
			}
			else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
			{
				TalbeVik.ProcessUtil.SetSoftwarePlatform(TalbeVik.SoftwarePlatform.MacOS);
			}
			else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
			{
				TalbeVik.ProcessUtil.SetSoftwarePlatform(TalbeVik.SoftwarePlatform.Linux);
			}
		}

		/// <summary>
		/// Provides the capability of publishing interfaces. 
		/// </summary>
		protected Assigner Assigner { get; set; }

		/// <summary>
		/// Configure the initialisation order to be used by this 
		/// application.
		/// </summary>
		protected override void ConfigureInitOrder()
		{
			base.ConfigureInitOrder();

			AddGarvaNiaEntries();
		}

		/// <summary>
		/// Suspend tasks.
		/// </summary>
		/// <param name="sender">
		/// </param>
		/// <param name="eventArgs">
		/// </param>
		protected virtual void DoSuspendTasks(object sender, EventArgs eventArgs)
		{
			s_trace.TraceEvent(TraceEventType.Information, 0, "EvratixApp.DoSuspendTasks");
		}

		/// <summary>
		/// Resume tasks.
		/// </summary>
		/// <param name="sender">
		/// </param>
		/// <param name="eventArgs">
		/// </param>
		protected virtual void DoResumeTasks(object sender, EventArgs eventArgs)
		{
			s_trace.TraceEvent(TraceEventType.Information, 0, "EvratixApp.DoResumeTasks");
		}

		/// <summary>
		/// Lock tasks.
		/// </summary>
		/// <param name="sender">
		/// </param>
		/// <param name="eventArgs">
		/// </param>
		protected virtual void DoLockTasks(object sender, EventArgs eventArgs)
		{
			s_trace.TraceEvent(TraceEventType.Information, 0, "EvratixApp.DoLockTasks");
		}

		/// <summary>
		/// Unlock tasks.
		/// </summary>
		/// <param name="sender">
		/// </param>
		/// <param name="eventArgs">
		/// </param>
		protected virtual void DoUnlockTasks(object sender, EventArgs eventArgs)
		{
			s_trace.TraceEvent(TraceEventType.Information, 0, "EvratixApp.DoUnlockTasks");
		}

		/// <summary>
		/// Shut down tasks.
		/// </summary>
		/// <param name="sender">
		/// </param>
		/// <param name="eventArgs">
		/// </param>
		protected override void DoShutDownTasks(object sender, EventArgs eventArgs)
		{
			base.DoShutDownTasks(sender, eventArgs);

			// The field is null when no lock file was configured or when opening it failed.
			// Closing the stream releases the lock so that a later instance can start.
			if (s_instanceLimitFileSteam != null)
			{
				try
				{
					s_instanceLimitFileSteam.Close();
				}
				catch (Exception e)
				{
					s_trace.TraceEvent(TraceEventType.Error, 0, $"EvratixApp.DoShutDownTasks: Failed to close instance limit file because [{e.Message}]");
				}
			}
		}

		/// <summary>
		/// Gets the Evratix.Begin section, allowing clients of classes 
		/// derived from EvratixApp to reorder their own initialisation list.
		/// </summary>
		/// <returns>
		/// The InitSection to which all EvratixApp based initialisation 
		/// elements are added.
		/// </returns>
		protected InitSection GetEvratixAppBeginInitSection()
		{
			return TopLevelInitSection.GetInitSection("Evratix.Begin");
		}

		private void AddGarvaNiaEntries()
		{
			InitSection beginInitSection = new InitSection("Evratix.Begin", false);

			// Order matters: the instance check runs first, so a second instance stops before it
			// archives or writes to the log files in use by the running one.
			beginInitSection.AddLast(CreateInitElement("Restrict To One Instance Per User", RestrictInstancesIfRequired));
			beginInitSection.AddLast(CreateInitElement("InitLogFileArchiver", InitLogFileArchiver));
			// Tracing starts after archiving, so the start message goes into a fresh log rather
			// than the archived one.
			beginInitSection.AddLast(CreateInitElement("BeginTrace", BeginTrace));
			beginInitSection.AddLast(CreateInitElement("DisplaySystemInformation", DisplaySystemInformation));
			beginInitSection.AddLast(CreateInitElement("RegisterForSystemTimeChanges", RegisterForSystemTimeChanges));

			// These steps run directly after the PriroraApp begin section. Derived classes can find
			// the section again by name through GetEvratixAppBeginInitSection.
			TopLevelInitSection.AddAfter(GetPriroraAppBeginInitSection(), beginInitSection);
		}

		private void RestrictInstancesIfRequired(InitParameters parameters)
		{
			// With no lock file name in the parameters, any number of instances may run at the
			// same time.
			if (parameters.TryGetParameter<string>("Instances.InstanceLockFileName", out var instanceLockFileName))
			{
				try
				{
					// The lock relies on FileShare.None: while this stream stays open, any other
					// process opening the same path fails, and that failure is taken as a running
					// instance. The stream is held in a static field so it is not collected and
					// closed early.
					s_instanceLimitFileSteam = new FileStream(instanceLockFileName, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None);
				}
				catch (Exception x)
				{
					s_trace.TraceEvent(TraceEventType.Information, 0, $"Another instance of the software is running [{x.Message}], we must terminate here...");
					// Any exception from opening the file counts as another instance, including a
					// bad path or missing access rights. Throwing here stops the remaining
					// initialisation steps.
					throw new MultipleInstancesForbiddenException("Another instance of the software is running", x);
				}
			}
		}

		/// <summary>
		/// Override this method if you need to
		/// inform any object or service about
		/// life time events. By default, PriroraApplication
		/// will inform LifetimeManagement of its events.
		/// You should always call this base method first.
		/// </summary>
		/// <param name="parameters">
		/// Parameters in case there are any.
		/// </param>
		protected override void InformLifetimeManagement(InitParameters parameters)
		{
			// The handlers are attached before the base call, in line with the rule that overrides
			// call the base method first. Each handler here only traces.
			UtilsLib.Platform.LifetimeManagement.OnSuspend += DoSuspendTasks;
			UtilsLib.Platform.LifetimeManagement.OnResume += DoResumeTasks;
			UtilsLib.Platform.LifetimeManagement.OnLock += DoLockTasks;
			UtilsLib.Platform.LifetimeManagement.OnUnlock += DoUnlockTasks;

			base.InformLifetimeManagement(parameters);
		}

		private void InitLogFileArchiver(InitParameters parameters)
		{
			LogFileArchiver.Init();

			var programArgs = Environment.GetCommandLineArgs();
			// The value after -noArchive names a log file. It is handed to ArchiveLogs in the
			// extra-files list, and the trace message describes that file as not archived.
			var noArchiveLogFile = CmdInterp.Interp.GetSwitchArgValue(programArgs, "-noArchive", true);
			List<string>? extraArchiveFilesThatAlwaysWillBeArchived = null;

			if (!string.IsNullOrWhiteSpace(noArchiveLogFile))
			{
				s_trace.TraceEvent(TraceEventType.Information, 0, $"{MethodBase.GetCurrentMethod()?.Name}: Will not archive logfile \"{noArchiveLogFile}\"");
				extraArchiveFilesThatAlwaysWillBeArchived = new List<string> { noArchiveLogFile };
			}

			// 128 * 1024 * 1024 = 134,217,728 bytes (128 MiB).
			LogFileArchiver.ArchiveLogs(128 * 1024 * 1024, extraArchiveFilesThatAlwaysWillBeArchived);
		}

		private void BeginTrace(InitParameters parameters)
		{
			// Record the fact that the application is running.
			s_trace.Begin($"Starting {ProcessUtil.ExecutableName} application....");

			// Register the PRIRORA util library assert so that it can make
			// our life easier later.
			PriroraAssert.RegisterTraceSource(new SeverityTraceSource("PriroraAssert"));
		}

		private void DisplaySystemInformation(InitParameters parameters)
		{
			// Any failure while gathering or logging information is traced as an error and never
			// stops start-up.
			try
			{
				bool sendSystemInformation;

				// The whole report is optional and is skipped when the parameter is missing or
				// false.
				if (parameters.TryGetParameter<bool>("DisplaySystemInformation.Required", out sendSystemInformation) &&
					sendSystemInformation)
				{
					s_trace.TraceInformation($"GUID: [{ProductUserGuidSystem.ProductUserGuid}]");
					s_trace.TraceInformation($"Assembly Version: [{ProcessUtil.AssemblyVersion}]");
					s_trace.TraceInformation($"Compiled: [{ProcessUtil.BuildTime}]");
					s_trace.TraceInformation($"Outer Executable Path: [{ProcessUtil.OuterExecutablePath}]");

					// The full executable path and the machine name are logged only in development
					// mode. Retail logs get only the MD5 hash of the machine name.
					if (ProcessUtil.IsInDevelopmentMode)
					{
						s_trace.TraceInformation($"Executable Path: [{ProcessUtil.ExecutablePath}]");
					}

					s_trace.TraceInformation($"Executable Name: [{ProcessUtil.ExecutableName}]");
					s_trace.TraceInformation($"Process ID: [{ProcessUtil.GetProcessId()}]");

					var executableVersionInfo = ProcessUtil.ExecutableVersionInfo;

					if (executableVersionInfo != null)
					{
						s_trace.TraceInformation($"Executable Version: [[{executableVersionInfo.ProductVersion}], [{executableVersionInfo.FileVersion}]]");
					}
					else
					{
						s_trace.TraceInformation("Executable Version: Could not get ExecutableVersionInfo.");
					}

					s_trace.TraceInformation("Execution Mode: [{0}]", ProcessUtil.IsInDevelopmentMode ? "Development" : "Retail");
					// Any architecture other than x64 is reported as 32-bit.
					s_trace.TraceInformation("Platform: [{0}]", ProcessUtil.Architecture == UtilsLib.Architecture.X64 ? "64-bit" : "32-bit");

					if (ProcessUtil.IsInDevelopmentMode)
					{
						s_trace.TraceInformation($"Machine Name: [{ProcessUtil.MachineName}]");
					}

					s_trace.TraceInformation($"Machine Name Hash: [{MD5Helpers.ComputeHash(ProcessUtil.MachineName)}]");
					s_trace.TraceInformation($"OS: [{ProcessUtil.OSVersion}]");
					s_trace.TraceInformation($"Runtime Version: [{Environment.Version}]");
					s_trace.TraceInformation($"Cores: [{Environment.ProcessorCount}]");

					s_trace.TraceInformation($"Framework description: [{RuntimeInformation.FrameworkDescription}]");
					s_trace.TraceInformation($"OS Architecture: [{RuntimeInformation.OSArchitecture}]");
					s_trace.TraceInformation($"OS Description: [{RuntimeInformation.OSDescription}]");
					s_trace.TraceInformation($"Processor Architecture: [{RuntimeInformation.ProcessArchitecture}]");

					// Hardware details are gathered only on Windows.
					if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
					{
						var hw = MachineInformationGatherer.GatherInformation();

						s_trace.TraceInformation($"CPU Name: [{hw.Cpu.Name}]");

						foreach (GPU gpu in hw.Gpus)
						{
							s_trace.TraceInformation($"GPU Name : [{gpu.Name}]");

							s_trace.TraceInformation($"  GPU Driver Date : [{gpu.DriverDate}]");
							s_trace.TraceInformation($"  GPU Driver Version : [{gpu.DriverVersion}]");
						}

						foreach (RAM ram in hw.RAMSticks)
						{
							s_trace.TraceInformation($"RAM Name : [{ram.Name}]");

							s_trace.TraceInformation($"  RAM Manufacturer: [{ram.Manufacturer}]");
							// The capacity is cast to long for the prefixed-bytes formatter.
							s_trace.TraceInformation($"  RAM Capacity: [{MetricUnitsHelper.ToPrefixedBytes((long)ram.Capacity, "0.###")}]");
						}
					}
				}
			}
			catch (Exception x)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "DisplaySystemInformation: Encountered exception: {0}", x);
			}
		}

		/// <summary>
		/// Intended to register us for system time change events so that
		/// cached timezone data and cached culture data are cleared. The
		/// registration is currently disabled.
		/// </summary>
		/// <param name="parameters">
		/// Not used.
		/// </param>
		static void RegisterForSystemTimeChanges(InitParameters parameters)
		{
			// Note: Registration removed because this race condition turned out
			// to cause memory crashes. The reliability of the application is the
			// top priority.
		}

		/// <summary>
		/// Clears the cached time zone and culture data, so that later conversions use the new
		/// system settings. RegisterForSystemTimeChanges leaves this handler unattached.
		/// </summary>
		static void SystemEvents_TimeChanged(object sender, EventArgs e)
		{
			TimeZoneInfo.ClearCachedData();
			System.Globalization.CultureInfo.CurrentCulture.ClearCachedData();
		}

		/// <summary>
		/// The main execution loop for the interpreter.
		/// Called to start the interpreter thread,
		/// which reads command lines from the input,
		/// handles editing and history recall, and
		/// executes the (pending) command.
		/// </summary>
		static void CmdLoop()
		{
			// Registers the interpreter's own thread with the thread manager.
			ThreadManager.Add((string?)null);
			// This blocks until the interpreter loop returns. "-B" is passed along with the
			// program arguments.
			Singleton<CmdInterp.Interp>.Instance.CmdInterpLoop(Environment.GetCommandLineArgs(), "-B");
			s_trace.TraceEvent(TraceEventType.Error, 0, "EvratixApp:CmdLoop: Loop has exited...");
			// When the loop ends, shutdown starts with the command line as its source: first the
			// begin-shutting-down notice, then the shutting-down notice.
			LifetimeManagement.InformBeginShuttingDown(ShutdownSource.CmdLine);
			LifetimeManagement.InformShuttingDown(ShutdownSource.CmdLine);
		}

		/// <summary>
		/// Create and start a Command Interpreter thread, so that the
		/// user can interact with this application from a command line
		/// directly. The command loop will terminate itself when the
		/// process is terminating.
		/// </summary>
		/// <param name="parameters">
		/// Used to read whether an exit command is to be added.
		/// </param>
		protected void StartCmdInterp(InitParameters parameters)
		{
			// An exit command is added only when the parameter is present and true.
			if (parameters.TryGetParameter<bool>("Interpreter.AddExit", out bool addExitCommand))
			{
				if (addExitCommand)
				{
					Singleton<Interp>.Instance.AddExitCommand();
				}
			}

			// As a background thread, it does not keep the process alive once the foreground
			// threads have finished.
			Thread cmdInterpThread = new(CmdLoop)
			{
				Name = "Command Interpreter",
				IsBackground = true
			};

			// The thread is registered before it is started.
			ThreadManager.Add(cmdInterpThread);
			cmdInterpThread.Start();
		}

		/// <summary>
		/// Adds this command to the Interpreter, so that the commands can
		/// be executed.
		/// </summary>
		/// <param name="parameters">
		/// Not used.
		/// </param>
		protected void AddCommonCommands(InitParameters parameters)
		{
			ListQueues.AddCommands();
			ProfilingInit.AddCommands();
			AddInitialisationCommands();

			Singleton<Interp>.Instance.AddCmd(new ShowProcessUtilPropertiesCommand().Cmd);

			Singleton<Interp>.Instance.AddCmd(new Cmd("VERsion", "Show version information", VersionCmd));
		}

		void VersionCmd()
		{
			var executableVersionInfo = ProcessUtil.ExecutableVersionInfo;

			// Unlike DisplaySystemInformation, this does not check ExecutableVersionInfo for null
			// before using it.
			Console.WriteLine($"{ProcessUtil.ExecutableName} Version: [Product:[[{executableVersionInfo.ProductVersion}] File: [{executableVersionInfo.FileVersion}]] Assembly: [{ProcessUtil.AssemblyVersion}]]");
			Console.WriteLine($"Compiled: [{ProcessUtil.BuildTime}] as [{(ProcessUtil.IsInDevelopmentMode ? "Development" : "Retail")}]");
			Console.WriteLine($"Runtime Version: [{Environment.Version}]");
			Console.WriteLine("Running On: [" + RuntimeInformation.OSDescription + "]");
		}


		/// <summary>
		/// Start the assigner service using AssignerParameters derived
		/// from the startup program arguments.
		/// </summary>
		/// <param name="parameters">
		/// Passed on to CreateAssigner.
		/// </param>
		protected void InitialiseAssigner(InitParameters parameters)
		{
			// CreateAssigner must be implemented in a derived class, because 
			// only the derived class knows which parameters the assigner 
			// is to use.
			this.Assigner = CreateAssigner(parameters);
		}

		/// <summary>
		/// Creates the appcliation's Assigner object.
		/// </summary>
		/// <param name="parameters">
		/// Not used.
		/// </param>
		/// <returns>
		/// The created Assigner object.
		/// </returns>
		/// <exception cref="NotImplementedException">This virtual method must be provided by a derived class.</exception>
		protected virtual Assigner CreateAssigner(InitParameters parameters)
		{
			// Derived classes whose init order includes InitialiseAssigner must override this
			// method.
			throw new NotImplementedException("This method must be provided by a derived class.");
		}

		/// <summary>
		/// This method exists mainly to signal that initialisation is now over.
		/// It is included in the init list so that clients can use the order
		/// of initialisation to place their initialisation code in order.
		/// </summary>
		/// <param name="parameters">
		/// Not used.
		/// </param>
		protected void EndInitialisation(InitParameters parameters)
		{
			LifetimeManagement.InformEndInit();
		}

		/// <summary>
		/// This method saves all ini files if there are any that need to be
		/// written back to disk.
		/// </summary>
		/// <param name="parameters">
		/// Not used.
		/// </param>
		protected void SaveIniFiles(InitParameters parameters)
		{
			// Flush to ini files.
			IniFileManager.SaveIniFiles();
		}

		protected void ForceGc2(InitParameters parameters)
		{
			GarbageTest.ForceGc2("EvratixApp.Initialisation", true);
		}

		protected void StartThreadTest(InitParameters parameters)
		{
			// The thread test is started with 0 and with a flag that is true only when the build
			// type is "Debug". Its messages are sent to the status bar as long-duration debug
			// errors.
			ThreadTest threadTest = new ThreadTest(0, ProcessUtil.BuildType == "Debug");
			threadTest.ThreadTestMessageEvent += (object? sender, ThreadTestEventArgs message) =>
			{
				StatusBar.SendMessage(new DebugErrorMsgEventArgs(message.Message, MsgAssignerArgs.StatusMessageDuration.Long));
			};
		}

		protected void StartGarbageTest(InitParameters parameters)
		{
			// Each missing limit falls back to a default: maximum and high use default to
			// long.MaxValue, and normal use defaults to 0.
			if (!parameters.TryGetParameter<long>("GarbageTest.MaximumMemoryUse", out long maximumMemoryUse))
			{
				maximumMemoryUse = long.MaxValue;
			}

			if (!parameters.TryGetParameter<long>("GarbageTest.HighMemoryUse", out long highMemoryUse))
			{
				highMemoryUse = long.MaxValue;
			}

			if (!parameters.TryGetParameter<long>("GarbageTest.NormalMemoryUse", out long normalMemoryUse))
			{
				normalMemoryUse = 0;
			}

			if (!parameters.TryGetParameter<long>("GarbageTest.GcMemoryTraceDelta", out long gcMemoryTraceDelta))
			{
				// 100 * 1024 * 1024 = 104,857,600 bytes (100 MiB). The physical-memory default
				// below is 25 MiB, which is 26,214,400 bytes.
				gcMemoryTraceDelta = 100L * 1024 * 1024;
			}

			if (!parameters.TryGetParameter<long>("GarbageTest.PhysicalMemoryTraceDelta", out long physicalMemoryTraceDelta))
			{
				physicalMemoryTraceDelta = 25L * 1024 * 1024;
			}

			// This handler is added every time the method is called, so calling it more than once
			// sends duplicate status messages.
			GarbageTest.GarbageTestMessageCallback += (object? sender, GarbageTestEventArgs message) =>
			{
				StatusBar.SendMessage(new DebugErrorMsgEventArgs(message.Message, MsgAssignerArgs.StatusMessageDuration.Long));
			};

			// The object is not stored. Its messages arrive through the static callback attached
			// above.
			_ = new GarbageTest(maximumMemoryUse, highMemoryUse, normalMemoryUse, physicalMemoryTraceDelta, gcMemoryTraceDelta);
		}

		// Note: Diagnostic:
		//-----------------
		protected void InitGroupDebugging(InitParameters parameters)
		{
		}


		private static void CurrentDomain_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
		{
			s_trace.TraceEvent(TraceEventType.Critical, 0, "Unobserved Task exception: {0}", e.Exception);

			// SetObserved stops an unobserved task exception from escalating, so the process keeps
			// running.
			if (!ProcessUtil.UnhandledExceptionsTerminateProcess)
			{
				// If we are not configured to terminate on unhandled exceptions prevent
				// the termination of the process even though we have observed a fatal 
				// exception.
				e.SetObserved();
			}
		}

		private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			s_trace.TraceEvent(TraceEventType.Critical, 0, "Unhandled exception: {0}", e.ExceptionObject);

			// Environment.Exit(1) ends the process with exit code 1 when the runtime reports the
			// exception as terminating and the setting says unhandled exceptions should not
			// terminate the process.
			if (e.IsTerminating && !ProcessUtil.UnhandledExceptionsTerminateProcess)
			{
				Environment.Exit(1);
			}
		}

		/// <summary>
		/// Used to hold a reference to the instance limit file stream
		/// if this program has been limited to one instance per user of a client's
		/// machine.
		/// </summary>
		private static FileStream? s_instanceLimitFileSteam;
	}
}
