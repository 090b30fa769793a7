/*
 * Registers a Queues command level whose List command prints one row per queue from
 * QueueManager.GetQueues, then the total. AddCommands must run before the command can be typed.
 */
using System;

using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace PRIRORA.Diagnostics;

/// <summary>
/// Console commands that list the queues registered with QueueManager and their depths.
/// </summary>
public static class ListQueues
{
   public static void AddCommands()
   {
      CmdLevel level = Singleton<Interp>.Instance.FindOrAddLevel( "Queues", "The producer/consumer queues." );
      level.AddCmd( new Cmd( "List", "List all known queues with their depths.", ListCmd ) );
   }

   private static void ListCmd()
   {
      var queues = QueueManager.GetQueues();
      Console.WriteLine( "Index: Thread:                                            Running: Depth:  Deepest: Max:" );
      foreach( QueueManager.QueueInfo queueInfo in queues )
      {
         PcQueue queue = queueInfo.Queue;
         // The widths line up with the header columns. A null MaxDepth prints as "-".
         Console.WriteLine( "{0,6} {1,-50} {2,-8} {3,-7} {4,-8} {5}", queueInfo.QueueIndex, queue.ThreadName, queue.Running, queue.CurrentDepth, queue.DeepestDepth, queue.MaxDepth?.ToString() ?? "-" );
      }

      // Uses the same collection the loop printed.
      Console.WriteLine( "{0} queues.", queues.Count );
   }
}
