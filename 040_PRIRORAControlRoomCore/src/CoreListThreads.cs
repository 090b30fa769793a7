/*
 * Adds console diagnostics for the threads that ThreadManager tracks. AddCommands registers List,
 * Stack and ClrVer under a "Threadtest" level of the singleton Interp. List takes ThreadManager's
 * thread list, sorts it by managed thread id and prints one table row per thread. Stack attaches
 * the diagnostics runtime to the current process, walks every CLR thread, matches each one to a
 * tracked thread by managed id for its name, and prints a capped number of stack frames. Both
 * outputs label threads through GetThreadDisplayName.
 */
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using TalbeVik;
using CmdInterp;
using Microsoft.Diagnostics.Runtime;
using ThreadManager = UtilsLib.ThreadManager;

/// <summary>
/// Provides diagnostic commands for thread management, such as listing all threads and dumping thread stacks.
/// </summary>
public static partial class CoreListThreads
{
    static CoreListThreads()
    {
    }

    /// <summary>
    /// Sets up event handlers for thread registration and unregistration.
    /// </summary>
    public static void Init()
    {
        ThreadManager.ThreadRegistered += ThreadManager_ThreadRegistered;
        ThreadManager.ThreadUnregistered += ThreadManager_ThreadUnregistered;
    }

    /// <summary>
    /// Adds commands to the control system's command interpreter for listing threads and dumping stack information.
    /// </summary>
    public static void AddCommands()
    {
        CmdLevel threadTestLevel = Singleton<Interp>.Instance.FindOrAddLevel("Threadtest", "The Thread Tester.");
        threadTestLevel.AddCmd(new Cmd("List", "List all known threads.", ListCmd));
        threadTestLevel.AddCmd(new Cmd("Stack", "Dump the stack for all threads to the terminal", StackCmd));
        threadTestLevel.AddCmd(new Cmd("ClrVer", "List CLR version info", Diagnostics.Platform.ListThreads.ClrVersionsCmd));
    }

    /// <summary>
    /// Triggered when a new thread is registered.
    /// </summary>
    private static void ThreadManager_ThreadRegistered(object? sender, ThreadManager.ThreadInfo e)
    {
    }

    /// <summary>
    /// Triggered when a thread is unregistered.
    /// </summary>
    private static void ThreadManager_ThreadUnregistered(object? sender, ThreadManager.ThreadInfo e)
    {
    }

    /// <summary>
    /// Prints a formatted list of thread information to the console, including ID, name, alive status, priority,
    /// thread pool membership, and thread state.
    /// </summary>
    private static void PrintThreadList(List<ThreadManager.ThreadInfo> threads)
    {
        // The header's column positions follow the row format below, where the name column is 68
        // characters wide because the name is padded to 68 with dots, not to the 50 in its format
        // item.
        Console.WriteLine(
            "Id: Name:                                                                Alive:  Priority:   TPool:  Appt:   State:");

        foreach (ThreadManager.ThreadInfo thread in threads)
        {
            try
            {
                // Priority and apartment state are read only for live threads and left blank for
                // dead ones, because the Thread.Priority getter throws on a thread that has
                // finished.
                Console.WriteLine("{0,3} {1, -50} {2, -7} {3, -11} {4, -7} {5, -5} {6}",
                    thread.ManagedThread.ManagedThreadId.ToString(CultureInfo.InvariantCulture),
                    GetThreadDisplayName(thread, true).PadRight(68, '.'),
                    thread.ManagedThread.IsAlive
                        ? "Alive"
                        : "DEAD",
                    thread.ManagedThread.IsAlive
                        ? thread.ManagedThread.Priority.ToString()
                        : "",
                    thread.ManagedThread.IsThreadPoolThread
                        ? "TPool"
                        : "",
                    thread.ManagedThread.IsAlive
                        ? thread.ManagedThread.GetApartmentState().ToString().PadRight(7)
                        : "",
                    thread.ManagedThread.ThreadState);
            }
            catch (Exception e)
            {
                Console.WriteLine("Can't list thread because {0}", e.Message);
                // Rethrowing means a failure on one thread ends the whole listing after its reason
                // is printed, and the exception goes back to the command's caller.
                throw;
            }
        }
    }
    
    /// <summary>
    /// Uses the diagnostics runtime to print a stack dump of all eligible threads.
    /// </summary>
    private static void PrintStackDump()
    {
        // The tracked threads are read before attaching so that each CLR thread found below can be
        // matched to one by its managed id.
        List<ThreadManager.ThreadInfo> managedThreads = ThreadManager.GetThreads();

        DataTarget? dataTarget = null;
        ClrRuntime? runtime = null;
        try
        {
            // On Windows the tool attaches to a snapshot of this process. Elsewhere it attaches to
            // the live process, with the second argument set so that the process is not suspended.
            if (ProcessUtil.SoftwarePlatform == SoftwarePlatform.Windows)
            {
                dataTarget = DataTarget.CreateSnapshotAndAttach(Process.GetCurrentProcess().Id);
            }
            else
            {
                dataTarget = DataTarget.AttachToProcess(Process.GetCurrentProcess().Id, false);
            }

            // Only the first CLR in the process is examined. If there is none, First throws, and
            // the outer catch prints the failure.
            runtime = dataTarget.ClrVersions.First().CreateRuntime();

            foreach (ClrThread thread in runtime.Threads)
            {
                try
                {
                    // Identify if we know this thread
                    ThreadManager.ThreadInfo? managedThread =
                        managedThreads.Find(t => t.ManagedThread.ManagedThreadId == thread.ManagedThreadId);

                    // Threads that ThreadManager does not track are still listed, using the CLR
                    // thread's own id, background and alive flags, and marked as uncaptured.
                    if (managedThread != null)
                    {
                        Console.WriteLine($"ID:{managedThread.ManagedThread.ManagedThreadId} " +
                                          $"Name:\"{GetThreadDisplayName(managedThread, true)}\" " +
                                          $"Threadpool:{managedThread.ManagedThread.IsThreadPoolThread} " +
                                          $"Background:{managedThread.ManagedThread.IsBackground} " +
                                          $"Alive:{managedThread.ManagedThread.IsAlive}");
                    }
                    else
                    {
                        Console.WriteLine($"ID:{thread.ManagedThreadId} " +
                                          "Name:\"<Uncaptured Thread>\" " +
                                          $"Background:{thread.IsBackground} " +
                                          $"Alive:{thread.IsAlive}");
                    }

                    IEnumerable<ClrStackFrame> frameEnum = thread.EnumerateStackTrace();

                    int stackLength = 0;
                    // Frames with no method are skipped when printing but still count toward the
                    // cap. When the 201st frame is reached, ++stackLength gives 201 > 200, so
                    // "---" is printed and the walk stops.
                    foreach (ClrStackFrame frame in frameEnum)
                    {
                        if (frame.Method != null)
                        {
                            Console.WriteLine("  " + frame.Method?.Signature);
                        }

                        if (++stackLength > 200)
                        {
                            Console.WriteLine("  ---");
                            break;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Failing on one thread only prints the reason; the loop moves on to the next
                    // thread, and the blank separator line is still written.
                    Console.WriteLine("Can't list thread because " + e.Message);
                }

                Console.WriteLine();
            }
        }
        catch (Exception e)
        {
            Console.WriteLine($"Failed printing stack dump: {e}");
        }
        finally
        {
            // The runtime is disposed before the data target it was created from. Either may be
            // null if attaching failed.
            runtime?.Dispose();
            dataTarget?.Dispose();
        }
    }

    public static void DumpStackToTerminal()
    {
        Console.WriteLine("Stack dumping is currently disabled.");
    }

    /// <summary>
    /// List the known threads.
    /// </summary>
    private static void ListCmd(UserArgumentValues? args)
    {
        // Sorting by managed thread id makes the table read in id order.
        List<ThreadManager.ThreadInfo> threads = ThreadManager.GetThreads()
                                                              .OrderBy(thread => thread.ManagedThread.ManagedThreadId)
                                                              .ToList();
        PrintThreadList(threads);
    }

    /// <summary>
    /// Dump the Stack of all threads
    /// </summary>
    private static void StackCmd()
    {
        PrintStackDump();
    }

    /// <summary>
    /// Labels come out as in these examples. Name "Worker" with debug name "Net" gives
    /// "Worker[Net]". No name with debug name "Net" gives "[Net]". No name and no debug name, with
    /// the flag set and last debug name "Net", gives "{Net}". Anything else gives "&lt;No
    /// Name&gt;". The last debug name is used only when the thread has no name.
    /// </summary>
    private static string GetThreadDisplayName(ThreadManager.ThreadInfo thread, bool showPreviousNameIfNoDebugName)
    {
        string threadName = "<No Name>";
        if (thread.ManagedThread.Name != null)
        {
            threadName = thread.ManagedThread.Name;

            if (thread.DebugName != null)
            {
                threadName = threadName + "[" + thread.DebugName + "]";
            }
        }
        else if (thread.DebugName != null)
        {
            threadName = "[" + thread.DebugName + "]";
        }
        else if (showPreviousNameIfNoDebugName && thread.LastDebugName != null)
        {
            threadName = "{" + thread.LastDebugName + "}";
        }

        return threadName;
    }
}
