/*
 * Registers the thread-tester commands, prints a table of registered managed threads and runs a
 * per-second CPU profiler that can be switched on and off. The profiler reads processor time for
 * every OS thread of the current process. It links each OS thread to a registered managed thread
 * through a ClrMD snapshot keyed by OS thread id. It then prints the threads sorted by the CPU
 * time they used in the last interval. The static flag s_runProfile is the only state shared
 * between the command that toggles profiling and the profiler thread.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

using PRIRORA.CmdInterp;

using Microsoft.Diagnostics.Runtime;

using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.Diagnostics.Platform;

[SuppressMessage( "Microsoft.Style", "IDE0060:Remove unused parameter", Justification = "Ignored" )]
public static partial class ListThreads
{
   public static void Init()
   {
      ThreadManager.ThreadRegistered += ThreadManager_ThreadRegistered;
      ThreadManager.ThreadUnregistered += ThreadManager_ThreadUnregistered;
   }

   public static void AddCommands()
   {
      CmdLevel level = Singleton<Interp>.Instance.FindOrAddLevel( "Threadtest", "The Thread Tester." );
      level.AddCmd( new Cmd( "List", "List all known threads.", ListCmd ) );
      level.AddCmd( new Cmd( "Stack", "Dump the stack for all threads to the terminal", StackCmd ) );
      level.AddCmd( new Cmd( "ClrVer", "List CLR version info", ClrVersionsCmd ) );
      level.AddCmd( new Cmd( "PROfile", "Start or stop the basic profiler", ProfileCmd ) );
   }

   private static void ThreadManager_ThreadRegistered( object? sender, ThreadManager.ThreadInfo e ) { }

   private static void ThreadManager_ThreadUnregistered( object? sender, ThreadManager.ThreadInfo e ) { }

   /// <summary>
   /// Each row reads the live Thread object. Priority and apartment state are left blank for dead
   /// threads, because reading Priority of a dead thread throws. The catch prints the error and
   /// rethrows, so one failing thread ends the whole listing.
   /// </summary>
   private static void PrintThreadList( List<ThreadManager.ThreadInfo> threads )
   {
      Console.WriteLine( "Id: Name:                                                                Alive:  Priority:   TPool:  Appt:   State:" );
      foreach( ThreadManager.ThreadInfo t in threads )
      {
         try
         {
            Console.WriteLine( "{0,3} {1, -50} {2, -7} {3, -11} {4, -7} {5, -5} {6}", t.ManagedThread.ManagedThreadId.ToString( CultureInfo.InvariantCulture ), GetThreadDisplayName( t, true ).PadRight( 68, '.' ), t.ManagedThread.IsAlive ? "Alive" : "DEAD", t.ManagedThread.IsAlive ? t.ManagedThread.Priority.ToString() : "", t.ManagedThread.IsThreadPoolThread ? "TPool" : "", t.ManagedThread.IsAlive ? t.ManagedThread.GetApartmentState().ToString().PadRight( 7 ) : "", t.ManagedThread.ThreadState );
         }
         catch( Exception ex )
         {
            Console.WriteLine( "Can't list thread because {0}", ex.Message );
            throw;
         }
      }
   }

   /// <summary>
   /// Only FileNotFoundException is handled here; other exceptions propagate. StackCmd calls
   /// PrintStackDump directly, so the terminal command does not get this message.
   /// </summary>
   public static void DumpStackToTerminal()
   {
      Console.WriteLine();
      try
      {
         PrintStackDump();
      }
      catch( FileNotFoundException )
      {
         Console.WriteLine( "Stack dump .Net component not available on this system." );
         Console.WriteLine();
      }
   }

   public static void ShowStackdump() => DumpStackToTerminal();


   /// <summary>
   /// The arguments are ignored, and threads are listed in ascending managed thread id order.
   /// </summary>
   private static void ListCmd( UserArgumentValues args ) => PrintThreadList( ThreadManager.GetThreads().OrderBy( thread => thread.ManagedThread.ManagedThreadId ).ToList() );

   private static void StackCmd() => PrintStackDump();

   /// <summary>
   /// Square brackets mark the current debug name. Braces mark the last debug name, used only when
   /// the flag is set and there is no current one. The generic pool name is replaced rather than
   /// appended to. For example, "Worker" with debug name "Sync" gives "Worker[Sync]", and ".NET
   /// ThreadPool Worker" with last name "Sync" gives "{Sync}".
   /// </summary>
   private static string GetThreadDisplayName( ThreadManager.ThreadInfo threadInfo, bool showPreviousNameIfNoDebugName )
   {
      string displayName = "<No Name>";
      if( threadInfo.ManagedThread.Name != null )
      {
         displayName = threadInfo.ManagedThread.Name;
         if( threadInfo.DebugName != null )
         {
            if( displayName.Equals( ".NET ThreadPool Worker", StringComparison.Ordinal ) )
               displayName = '[' + threadInfo.DebugName + ']';
            else
               displayName += '[' + threadInfo.DebugName + ']';
         }
         else if( showPreviousNameIfNoDebugName && threadInfo.LastDebugName != null )
         {
            if( displayName.Equals( ".NET ThreadPool Worker", StringComparison.Ordinal ) )
               displayName = '{' + threadInfo.LastDebugName + '}';
            else
               displayName += '{' + threadInfo.LastDebugName + '}';
         }
      }
      else if( threadInfo.DebugName != null )
         displayName = '[' + threadInfo.DebugName + ']';
      else if( showPreviousNameIfNoDebugName && threadInfo.LastDebugName != null )
         displayName = '{' + threadInfo.LastDebugName + '}';
      return displayName;
   }

   /// <summary>
   /// On Windows this takes a snapshot of the own process and attaches to it; elsewhere it attaches
   /// to the live process with the suspend argument false. Any failure is printed, and whatever was
   /// collected so far is returned, possibly an empty dictionary. The result is keyed by OS thread
   /// id.
   /// </summary>
   private static Dictionary<uint, ClrThread> GetClrThreads()
   {
      DataTarget? dataTarget = null;
      ClrRuntime? runtime = null;
      Dictionary<uint, ClrThread> result = new();
      try
      {
         dataTarget = RuntimeInformation.IsOSPlatform( OSPlatform.Windows ) ? DataTarget.CreateSnapshotAndAttach( Process.GetCurrentProcess().Id ) : DataTarget.AttachToProcess( Process.GetCurrentProcess().Id, false );

         // Choose the first. If you have multiple CLR versions loaded, it would have to make a snapshot that contained more than one instance of the runtime...hopefully they'd all be shared
         runtime = dataTarget.ClrVersions.First().CreateRuntime();

         foreach( ClrThread thread in runtime.Threads )
         {
            try
            {
               // A repeated OS thread id overwrites the earlier entry rather than throwing.
               result[thread.OSThreadId] = thread;
            }
            catch( Exception e )
            {
               Console.WriteLine( "Can't add CLR thread because " + e.Message );
            }
         }
      }
      catch( Exception e )
      {
         Console.WriteLine( $"Failed to update CLR threads because: {e}" );
      }
      finally
      {
         runtime?.Dispose();
         dataTarget?.Dispose();
      }

      return result;
   }

   /// <summary>
   /// PriorityLevel is read only on Windows and Linux; every other platform shows dashes.
   /// </summary>
   private static string PriorityString( ProcessThread thread )
   {
      if( RuntimeInformation.IsOSPlatform( OSPlatform.Windows ) || RuntimeInformation.IsOSPlatform( OSPlatform.Linux ) )
         return thread.PriorityLevel.ToString();

      return "------";
   }


   /// <summary>
   /// Holds per-OS-thread sample state between profiler passes. LastTotalProcTime and
   /// LastMeasuredTicks are the cumulative CPU time and tick count at the previous sample.
   /// ProcTimeUsed and LastTimePeriod are the differences over the last interval.
   /// </summary>
   class TimingInfo
   {
      public TimeSpan    ProcTimeUsed { get; set; }
      public TimeSpan    LastTotalProcTime { get; set; }
      public ThreadManager.ThreadInfo? ThreadInfo { get; set; }
      public ProcessThread? ProcessThread { get; set; }
      public long        LastTimePeriod { get; set; }
      public long        LastMeasuredTicks { get; set; }
   }
   /// <summary>
   /// ProfileCmd toggles this flag, and the profiler loop tests it once per pass. A stop request
   /// therefore takes effect only after the current sample and its sleep, up to about a second.
   /// </summary>
   static bool s_runProfile = false;

   static void ProfileCmd()
   {
      // Toggle profiling
      if( s_runProfile )
         s_runProfile = false;
      else
      {
         s_runProfile = true;
         // As a background thread, the profiler does not keep the process alive at exit.
         Thread thread = new Thread( Profile ) {
            Name = "Profiler",
            IsBackground = true,
            Priority = ThreadPriority.Highest
         };
         ThreadManager.Add( thread );
         thread.Start();
      }
   }

   static void Profile()
   {
      ThreadManager.Add();
      try
      {

         Dictionary<int, TimingInfo> sampleStats = new();
         // The CLR lookup is taken once here and refreshed only when a pass fails to link every
         // live registered thread.
         Dictionary<uint, ClrThread>? clrOsThreadLookup = GetClrThreads();
         bool newThreadSinceLastClrUpdate = false;

         while( s_runProfile )
         {
            // This single tick value timestamps every thread in the pass and is also the base for
            // the sleep computation.
            long tickCountAtSampleTimeStart = Environment.TickCount64;
            var threadInfos = ThreadManager.GetThreads().Where( t => t.ManagedThread.IsAlive ).ToList();
            int threadsCaptured = 0, threadsUnknown = 0, threadsUncaptured = 0;

            bool clrUpdated = false;
            if( newThreadSinceLastClrUpdate )
            {
               clrOsThreadLookup = GetClrThreads();
               clrUpdated = true;
            }

            ProcessThreadCollection processThreads = Process.GetCurrentProcess().Threads;
            foreach( ProcessThread thread in processThreads )
            {
               TimeSpan procTimeNow = thread.TotalProcessorTime;
               TimingInfo? stats;

               // Example: if the previous total was 2.00 s and now is 2.25 s, with ticks going
               // from 10000 to 11005, then ProcTimeUsed is 250 ms and LastTimePeriod is 1005 ms.
               if( sampleStats.TryGetValue( thread.Id, out stats ) )
               {
                  stats.ProcTimeUsed = procTimeNow - stats.LastTotalProcTime;
                  stats.LastTotalProcTime = procTimeNow;
                  stats.LastTimePeriod = tickCountAtSampleTimeStart - stats.LastMeasuredTicks;
                  stats.LastMeasuredTicks = tickCountAtSampleTimeStart;
                  stats.ProcessThread = thread;
               }
               else
               {
                  // A newly seen thread shows 0% on its first pass. The placeholder period of 1000
                  // keeps the percentage division from dividing by zero.
                  stats = new() {
                     LastTotalProcTime = procTimeNow,
                     ProcTimeUsed = TimeSpan.Zero,
                     LastTimePeriod = 1000,
                     LastMeasuredTicks = tickCountAtSampleTimeStart,
                     ProcessThread = thread
                  };
                  sampleStats.Add( thread.Id, stats );
               }


               // Try to connect the stats to the thread info
               if( stats.ThreadInfo == null )
               {
                  // Linking is attempted only until it succeeds; afterwards the cached ThreadInfo
                  // counts the thread as captured without another lookup.
                  if( clrOsThreadLookup.TryGetValue( (uint)thread.Id, out ClrThread? thread1 ) )
                  {
                     stats.ThreadInfo = threadInfos.Find( t => t.ManagedThread.ManagedThreadId == thread1.ManagedThreadId );

                     if( stats.ThreadInfo == null )
                     {
                        //This must be the end of the thread spinning up or shutting down, or another garbage collector thread
                        threadsUncaptured++;
                     }
                     else
                        threadsCaptured++;
                  }
                  else
                     threadsUnknown++;
               }
               else
                  threadsCaptured++;
            }

            // Stats for OS threads that have left the process are dropped. ToList copies the keys
            // first, because removing entries while enumerating the dictionary would throw.
            foreach( int staleId in sampleStats.Keys.Where( id => !processThreads.Cast<ProcessThread>().Any( p => p.Id == id ) ).ToList() )
               sampleStats.Remove( staleId );

            List<TimingInfo> sampleStatsOrdered = sampleStats.Values.ToList().OrderByDescending( t => t.ProcTimeUsed ).ToList();

            Console.WriteLine();
            Console.WriteLine( "Id:  CPU%: Name:                                                                  Alive:  Priority:   TPool:  Appt:   MsUsed: InLastMs: OSId" );

            int thread_count = 0;
            foreach( TimingInfo info in sampleStatsOrdered )
            {
               try
               {
                  // The division is in floating point and is then truncated. For example, 250 ms
                  // over 1005 ms gives 24.87, which prints as 24%.
                  int procPercentage = (int)(info.ProcTimeUsed.TotalMilliseconds / info.LastTimePeriod * 100);
                  ++thread_count;
                  // The count includes the current entry. A zero-percent entry prints an empty
                  // line while at most 15 entries have been counted, and it ends the listing once
                  // the count passes 15.
                  if( procPercentage == 0 )
                  {
                     if( thread_count > 15 )
                        break;
                     Console.WriteLine();
                     continue;
                  }

                  // An unlinked thread that the CLR snapshot knows is shown as uncaptured, with
                  // its managed id and apartment taken from ClrMD data. Otherwise it is shown as
                  // unknown with dashes.
                  if( info.ThreadInfo == null )
                  {
                     if( clrOsThreadLookup.TryGetValue( (uint)info.ProcessThread.Id, out ClrThread? dumpableThread ) )
                        Console.WriteLine( "{0} {1, 4}% {2, -70} {3, -7} {4, -11} {5, -7} {6, -7} {7, -7} {8, -9} {9}", dumpableThread.ManagedThreadId.ToString( CultureInfo.InvariantCulture ).PadRight( 4 ), procPercentage, "<uncaptured thread>".PadRight( 70, '.' ), dumpableThread.IsAlive ? "Alive" : "DEAD", PriorityString( info.ProcessThread ), "-----",
                            dumpableThread.IsSTA ? "STA" : dumpableThread.IsMTA ? "MTA" : "???", (int)info.ProcTimeUsed.TotalMilliseconds, info.LastTimePeriod, info.ProcessThread.Id );
                     else
                        Console.WriteLine( "{0} {1, 4}% {2, -70} {3, -7} {4, -11} {5, -7} {6, -7} {7, -7} {8, -9} {9}", "--- ", procPercentage, "<unknown thread>".PadRight( 70, '.' ), "-----", PriorityString( info.ProcessThread ), "-----", "---", (int)info.ProcTimeUsed.TotalMilliseconds,
                           info.LastTimePeriod, info.ProcessThread.Id );
                  }
                  else
                     Console.WriteLine( "{0} {1, 4}% {2, -70} {3, -7} {4, -11} {5, -7} {6, -7} {7, -7} {8, -9} {9}", info.ThreadInfo.ManagedThread.ManagedThreadId.ToString( CultureInfo.InvariantCulture ).PadRight( 4 ),
                        procPercentage, GetThreadDisplayName( info.ThreadInfo, true ).PadRight( 70, '.' ), info.ThreadInfo.ManagedThread.IsAlive ? "Alive" : "DEAD", info.ThreadInfo.ManagedThread.IsAlive ? info.ThreadInfo.ManagedThread.Priority.ToString() : "",
                        info.ThreadInfo.ManagedThread.IsThreadPoolThread ? "TPool" : "", info.ThreadInfo.ManagedThread.IsAlive ? info.ThreadInfo.ManagedThread.GetApartmentState().ToString() : "",
                        (int)info.ProcTimeUsed.TotalMilliseconds, info.LastTimePeriod, info.ProcessThread.Id );
               }
               catch( Exception e )
               {
                  Console.WriteLine( "Can't list thread because " + e.Message );
               }
            }
            long tickCountAfterSample = Environment.TickCount64;
            Console.WriteLine( $"Profiling took {tickCountAfterSample - tickCountAtSampleTimeStart}ms to profile {threadsCaptured} of {threadInfos.Count} captured, {threadsUncaptured} uncaptured, {threadsUnknown} unknown of {processThreads.Count} threads{( clrUpdated ? " (CLR updated)" : "" )}." );

            // If the sampling doesn't take 1000 ms wait the remaining duration...
            long sampleDuration = RangeLimitHelper.RangeLimit( tickCountAfterSample - tickCountAtSampleTimeStart, 0, 1000 );
            // Pads each pass to about one second. For example, a sample that took 180 ms leads to
            // an 820 ms sleep.
            int delayToFillToOneSecond = (int)(1000 - sampleDuration);
            // threadsCaptured counts linked OS threads and is compared with the number of live
            // registered threads. Any gap triggers a fresh CLR snapshot on the next pass.
            newThreadSinceLastClrUpdate = !( threadsCaptured == threadInfos.Count );
            Thread.Sleep( delayToFillToOneSecond );
         }
      }
      catch( Exception e )
      {
         // Any exception that escapes the loop ends profiling. The finally block clears the flag,
         // so the next PROfile command starts a new profiler instead of only clearing the flag.
         Console.WriteLine( $"Failed printing stack dump: {e}" );
      }
      finally
      {
         s_runProfile = false;
      }
   }

}
