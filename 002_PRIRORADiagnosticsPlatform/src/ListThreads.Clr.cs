/*
 * Reads this process's own runtime state through ClrMD. It can list the loaded CLR versions, or
 * print every managed thread with its managed stack frames. Thread names come from matching
 * ThreadManager's records by managed thread id. Both commands attach through AttachToSelf and
 * dispose the DataTarget when they finish.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;

using Microsoft.Diagnostics.Runtime;

using PRIRORA.UtilsLib;

namespace PRIRORA.Diagnostics.Platform;

public static partial class ListThreads
{
   /// <summary>
   /// The cap counts managed frames only, because frames without a method are filtered out before
   /// Take.
   /// </summary>
   private const int MaxFramesPerThread = 200;

   /// <summary>
   /// On Windows this reads a snapshot copy of the process. Elsewhere it attaches to the live
   /// process with suspend set to false, because suspending would also stop the thread doing the
   /// reading.
   /// </summary>
   private static DataTarget AttachToSelf() => RuntimeInformation.IsOSPlatform( OSPlatform.Windows ) ? DataTarget.CreateSnapshotAndAttach( Process.GetCurrentProcess().Id ) : DataTarget.AttachToProcess( Process.GetCurrentProcess().Id, false );

   /// <summary>
   /// Prints each CLR thread of this process, named as ThreadManager knows it, with its managed
   /// stack. A FileNotFoundException (no diagnostics component) reaches the caller.
   /// </summary>
   private static void PrintStackDump()
   {
      var known = ThreadManager.GetThreads();
      using DataTarget dataTarget = AttachToSelf();
      using ClrRuntime runtime = dataTarget.ClrVersions.First().CreateRuntime();
      foreach( ClrThread thread in runtime.Threads )
      {
         // Find returns null when ThreadManager has no record with this managed id, which leads to
         // the placeholder name.
         var info = known.Find( t => t.ManagedThread.ManagedThreadId == thread.ManagedThreadId );
         string name = info != null ? GetThreadDisplayName( info, true ) : "<Uncaptured Thread>";
         Console.WriteLine( $"ID:{thread.ManagedThreadId} OSId:{thread.OSThreadId} Name:\"{name}\" Background:{thread.IsBackground} Alive:{thread.IsAlive}" );
         foreach( ClrStackFrame frame in thread.EnumerateStackTrace( false ).Where( f => f.Method != null ).Take( MaxFramesPerThread ) )
            Console.WriteLine( "  " + frame.Method!.Signature );
         Console.WriteLine();
      }
   }

   /// <summary>
   /// Lists the CLR versions loaded in this process.
   /// </summary>
   internal static void ClrVersionsCmd()
   {
      // Unlike PrintStackDump, this catches any failure and prints it as one line, so the caller
      // never sees the exception.
      try
      {
         using DataTarget dataTarget = AttachToSelf();
         foreach( ClrInfo version in dataTarget.ClrVersions )
            Console.WriteLine( $"{version.Flavor} {version.Version} {version.ModuleInfo.FileName}" );
      }
      catch( Exception e )
      {
         Console.WriteLine( $"Failed listing CLR versions: {e.Message}" );
      }
   }
}
