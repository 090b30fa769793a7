/*
 * Provides the console layer of application start-up. It slots Begin, Main and End init sections
 * into the inherited top-level init order and runs the inherited init. It then turns the thread
 * that called Main into a worker loop that runs init sections queued from other threads. A caller
 * queues a section and gets back an AutoResetEvent that is set once that section has run, even if
 * it threw. Dynamic sections are registered per DynamicInitAction and can be invoked at most once.
 * Shutdown queues a final section that sets m_shuttingDown, which ends the loop.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.Loader;
using System.Threading;

using PRIRORA.CmdInterp;
using PRIRORA.Diagnostics.Reflection;
using PRIRORA.NetworkTypes;
using Options;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.Initialisation;
using PRIRORA.UtilsLib;

namespace PRIRORA.GarvaNia;

/// <summary>
/// Keys for init sections that are registered up front but run only when something triggers them at
/// runtime.
/// </summary>
public enum DynamicInitAction
{
    Prirora12DeviceDetected,
}

public abstract class LogitonixConsoleApp : EvratixApp
{
    protected LogitonixConsoleApp()
    {
    }

    /// <summary>
    /// Runs the ordered init synchronously, then blocks in the queue loop, so Main returns normally
    /// only after ShutDownAction has run on this thread. MultipleInstancesForbiddenException is
    /// logged and turned into a shutdown without being rethrown; any other exception is rethrown.
    /// </summary>
    public void Main()
    {
        try
        {
            PerformInit();
            PerformInitOnQueuedInitSections();
        }
        catch (MultipleInstancesForbiddenException ex)
        {
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Critical, 0, "LogitonixConsoleApp.Main failed with \"{0}\"", ex.Message);

            LifetimeManagement.InformBeginShuttingDown(ShutdownSource.Console);
            LifetimeManagement.InformShuttingDown(ShutdownSource.Console);

            s_trace.End();
        }
        catch (Exception ex)
        {
            // The trace is used only once telnet and severity init has flagged itself initialised;
            // before that, the console is the only place the failure can be reported.
            if (InitParameters.TryGetParameter("InitTelnetAndSeverity.SeverityInitialised", out bool bInitTelnetAndSeverityInitialised) && bInitTelnetAndSeverityInitialised)
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Critical, 0, "LogitonixConsoleApp.Main: failed with {0}", ex);
            }
            else
            {
                Console.WriteLine("LogitonixConsoleApp.Main failed with {0}", ex);
            }

            // Decided not to call ShutDownAction here. It is better to leave Logitonix running and then the user can terminate it;
            // the user may be able to obtain vital information that enables the cause of the crash to be determined.

            throw;
        }
    }

    protected static bool IsAConsoleApp()
    {
        try
        {
            // Any exception from reading the console size is reported as false, the same as a zero
            // height.
            return Console.WindowHeight > 0;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// The section runs later on the loop thread, not on the caller's thread. Callers in
    /// LogitonixDeviceControllerApp wait on the returned event and then dispose it.
    /// </summary>
    protected AutoResetEvent EnqueuePendingInitSection(InitSection section)
    {
        var autoResetEvent = new AutoResetEvent(false);

        m_pendingInitSections.Enqueue(new PendingInitSectionAndAutoResetEvent(section, autoResetEvent));

        // Signalling after the enqueue means the woken loop always finds the item. Several
        // enqueues before the loop wakes collapse into one signal, which is harmless because the
        // inner loop drains the whole queue.
        m_pendingInitSectionAdded.Set();

        return autoResetEvent;
    }

    private void PerformInitOnQueuedInitSections()
    {
        // The flag is checked only between batches, so a batch that sets it, such as the shutdown
        // section, still finishes draining the queue before the loop exits.
        while (m_shuttingDown == false)
        {
            m_pendingInitSectionAdded.WaitOne();

            while (m_pendingInitSections.TryDequeue(out PendingInitSectionAndAutoResetEvent pendingInitSectionAndAutoResetEvent))
            {
                try
                {
                    // An exception here leaves the loop and Main, but the finally still releases
                    // whoever is waiting on this section.
                    pendingInitSectionAndAutoResetEvent.PendingInitSection.PerformInit(InitParameters);
                }
                finally
                {
                    pendingInitSectionAndAutoResetEvent.InitSectionAutoResetEvent.Set();
                }
            }
        }
    }

    /// <summary>
    /// Registers a section to run on demand; only the first registration per action is kept, and
    /// later ones are logged as errors.
    /// </summary>
    protected void AddInitSectionForDynamicInit(DynamicInitAction dynamicInitAction, InitSection initSection)
    {
        lock (m_dynamicInitSectionsLock)
        {
            if (m_dynamicInitActionToInitSections.ContainsKey(dynamicInitAction) == false)
            {
                m_dynamicInitActionToInitSections.Add(dynamicInitAction, initSection);
            }
            else
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"AddInitSectionForDynamicInit: cannot add duplicate InitSection for {dynamicInitAction}");
            }
        }
    }

    /// <summary>
    /// Lookup and removal happen under one lock, so two concurrent invocations cannot both queue
    /// the same section. Returns null, after logging, when nothing is registered or the section has
    /// already been invoked.
    /// </summary>
    protected AutoResetEvent InvokeDynamicInitSection(DynamicInitAction dynamicInitAction)
    {
        lock (m_dynamicInitSectionsLock)
        {
            if (m_dynamicInitActionToInitSections.TryGetValue(dynamicInitAction, out InitSection initSection))
            {
                m_dynamicInitActionToInitSections.Remove(dynamicInitAction);

                return EnqueuePendingInitSection(initSection);
            }

            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"InvokeDynamicInitSection: there was nothing to run for {dynamicInitAction}");
        }

        return null;
    }

    protected override void ConfigureInitOrder()
    {
        base.ConfigureInitOrder();

        AddConsoleInitSections();
    }

    protected override void ConfigureInitParameters()
    {
        base.ConfigureInitParameters();

        InitParameters.AddParameter("AddMainThreadToThreadManager.ThreadName", "Main");
    }

    protected InitSection GetConsoleAppBeginInitSection()
    {
        // These lookups depend on the names given to the sections in AddConsoleInitSections.
        return TopLevelInitSection.GetInitSection("LogitonixConsoleApp.Begin");
    }

    protected InitSection GetConsoleAppMainInitSection()
    {
        return TopLevelInitSection.GetInitSection("LogitonixConsoleApp.Main");
    }

    protected InitSection GetConsoleAppEndInitSection()
    {
        return TopLevelInitSection.GetInitSection("LogitonixConsoleApp.End");
    }

    /// <summary>
    /// Order: Begin goes right after EvratixApp's Begin section, then an empty Main section, and
    /// End is appended last. Subclasses can fill Main through GetConsoleAppMainInitSection.
    /// </summary>
    private void AddConsoleInitSections()
    {
        var consoleAppBeginInitSection = new InitSection("LogitonixConsoleApp.Begin", false);

        // Closing handlers are registered first in this section, so a close during the later steps
        // still reaches LifetimeManagement.
        consoleAppBeginInitSection.AddLast(CreateInitElement("Listen For App Closing", ListenForAppClosing));
        consoleAppBeginInitSection.AddLast(CreateInitElement("SetTitle", SetTitle));
        consoleAppBeginInitSection.AddLast(CreateInitElement("StartCmdInterp", StartCmdInterp));
        consoleAppBeginInitSection.AddLast(CreateInitElement("AddCommonCommands", AddCommonCommands));

        TopLevelInitSection.AddAfter(GetEvratixAppBeginInitSection(), consoleAppBeginInitSection);

        var consoleAppMainInitSection = new InitSection("LogitonixConsoleApp.Main", false);

        TopLevelInitSection.AddAfter(consoleAppBeginInitSection, consoleAppMainInitSection);

        var consoleAppEndInitSection = new InitSection("LogitonixConsoleApp.End", false);

        consoleAppEndInitSection.AddLast(CreateInitElement("InitGroupDebugging", InitGroupDebugging));
        consoleAppEndInitSection.AddLast(CreateInitElement("EndInitialisation", EndInitialisation));
        consoleAppEndInitSection.AddLast(CreateInitElement("SaveIniFiles", SaveIniFiles));
        consoleAppEndInitSection.AddLast(CreateInitElement("StartThreadTest", StartThreadTest));
        consoleAppEndInitSection.AddLast(CreateInitElement("StartGarbageTest", StartGarbageTest));
        consoleAppEndInitSection.AddLast(CreateInitElement("StartupCompleteTrace", CompleteTrace));

        TopLevelInitSection.AddLast(consoleAppEndInitSection);
    }

    private void ListenForAppClosing(InitParameters parameters)
    {
        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Register for process exit events.");

        // Each registration has its own guard, so a failure to hook one event does not stop the
        // other two from being hooked.
        try
        {
            Console.CancelKeyPress += HandleCancelKeypress;
        }
        catch (Exception e)
        {
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Failed to register for the Console cancel keypress because: {0}", e.Message);
        }

        try
        {
            AssemblyLoadContext.Default.Unloading += HandleUnloading;
        }
        catch (Exception e)
        {
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Failed to register for the AssemblyLoadContext Unloading event because: {0}", e.Message);
        }

        try
        {
            AppDomain.CurrentDomain.ProcessExit += HandleProcessExit;
        }
        catch (Exception e)
        {
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Failed to register for ProcessExit event because: {0}", e.Message);
        }
    }

    private static void SetTitle(InitParameters initParams)
    {
        // The title changes only when this parameter exists under exactly this key; otherwise the
        // console title is left alone.
        if (initParams.TryGetParameter("AddConsoleInitSections.ConsoleTile", out string consoleTitle))
        {
            try
            {
                Console.Title = consoleTitle;
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"Failed to set Console's title to \"{consoleTitle}\" because: {e}");
            }
        }
    }

    /// <summary>
    /// After the base tasks, waits on outputs with a limit of 5000. It then queues a final section
    /// so ShutDownAction runs on the loop thread after any sections already queued.
    /// </summary>
    protected override void DoShutDownTasks(object sender, EventArgs eventArgs)
    {
        base.DoShutDownTasks(sender, eventArgs);
        TelnetAndSeverityInit.WaitForOutputToComplete(5000);

        var shutDownInitSection = new InitSection("Shutdown", false);
        shutDownInitSection.AddFinal(CreateInitElement("Final Shutdown", parameters => ShutDownAction()));
        EnqueuePendingInitSection(shutDownInitSection);
    }

    private void ShutDownAction()
    {
        // Because this runs inside the loop thread, setting the flag here lets the loop exit once
        // the current batch is drained.
        m_shuttingDown = true;            
        PriroraApp.s_trace.End();
    }

    /// <summary>
    /// eventArgs.Cancel is not set, so the usual console termination still follows once
    /// LifetimeManagement has been told.
    /// </summary>
    private void HandleCancelKeypress(object sender, ConsoleCancelEventArgs eventArgs)
    {
        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
            $"LogitonixConsoleApp:HandleCancelKeypress: Called with Special Key {eventArgs.SpecialKey} Cancel {eventArgs.Cancel}.");

        LifetimeManagement.InformBeginShuttingDown(ShutdownSource.AssemblyLoadContext);
        LifetimeManagement.InformShuttingDown(ShutdownSource.AssemblyLoadContext);
    }

    private void HandleUnloading(AssemblyLoadContext obj)
    {
        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "LogitonixConsoleApp:HandleUnloading: Called.");

        LifetimeManagement.InformBeginShuttingDown(ShutdownSource.AssemblyLoadContext);
        LifetimeManagement.InformShuttingDown(ShutdownSource.AssemblyLoadContext);
    }

    private void HandleProcessExit(object sender, EventArgs eventArgs)
    {
        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
            $"LogitonixConsoleApp:HandleProcessExit: Called with sender {sender?.GetType()} and EventArgs {eventArgs}.");

        LifetimeManagement.InformBeginShuttingDown(ShutdownSource.AssemblyLoadContext);
        LifetimeManagement.InformShuttingDown(ShutdownSource.AssemblyLoadContext);
    }

    /// <summary>
    /// Pairs a queued section with the event that is set once it has run.
    /// </summary>
    private class PendingInitSectionAndAutoResetEvent
    {
        public PendingInitSectionAndAutoResetEvent(InitSection initSection, AutoResetEvent autoResetEvent)
        {
            PendingInitSection = initSection;
            InitSectionAutoResetEvent = autoResetEvent;
        }

        public InitSection PendingInitSection { get; }

        public AutoResetEvent InitSectionAutoResetEvent { get; }
    }

    private bool m_shuttingDown;

    /// <summary>
    /// Filled from any thread and drained only by the loop in PerformInitOnQueuedInitSections.
    /// </summary>
    private readonly ConcurrentQueue<PendingInitSectionAndAutoResetEvent> m_pendingInitSections = new();
    private readonly AutoResetEvent m_pendingInitSectionAdded = new(false);

    /// <summary>
    /// Entries are removed when invoked, which is what makes each dynamic section one-shot; all
    /// access goes through m_dynamicInitSectionsLock.
    /// </summary>
    private readonly Dictionary<DynamicInitAction, InitSection> m_dynamicInitActionToInitSections = new();
    private readonly object m_dynamicInitSectionsLock = new();
}
