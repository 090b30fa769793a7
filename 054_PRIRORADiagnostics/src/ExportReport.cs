using System;
using System.Collections.Generic;
using System.Diagnostics;

using PRIRORA.Severity;

namespace PRIRORA.Diagnostics;

/// <summary>
/// Collects the diagnostic dumps that the parts register and writes them all to the console, and
/// so into the log, when a report is exported.
/// </summary>
public class ExportReport
{
   private static readonly SeverityTraceSource s_trace = new SeverityTraceSource( "ExportReport", SourceLevels.Information );

   private readonly object m_lock = new object();
   private readonly List<KeyValuePair<string, Action>> m_infoActions = new List<KeyValuePair<string, Action>>();
   private Action m_waitForOutputAction;

   /// <summary>
   /// Actions run in the order they were registered.
   /// </summary>
   public void RegisterInfoAction( string name, Action infoAction )
   {
      lock( m_lock )
      {
         m_infoActions.Add( new KeyValuePair<string, Action>( name, infoAction ) );
      }
   }

   /// <summary>
   /// The action blocks until the output written so far has reached its writers. A later
   /// registration replaces an earlier one.
   /// </summary>
   public void RegisterWaitForOutputAction( Action waitForOutputAction )
   {
      lock( m_lock )
      {
         m_waitForOutputAction = waitForOutputAction;
      }
   }

   /// <summary>
   /// Writes every registered dump under its name. A dump that throws is traced and the next one
   /// still runs.
   /// </summary>
   public void CallInfoActions()
   {
      KeyValuePair<string, Action>[] infoActions;
      Action waitForOutputAction;
      lock( m_lock )
      {
         infoActions = m_infoActions.ToArray();
         waitForOutputAction = m_waitForOutputAction;
      }

      s_trace.TraceEvent( TraceEventType.Information, 0, $"Export Report: {infoActions.Length} sections." );
      foreach( var infoAction in infoActions )
      {
         Console.WriteLine( "==== Export Report: {0} ====", infoAction.Key );
         try
         {
            infoAction.Value();
         }
         catch( Exception ex )
         {
            s_trace.TraceEvent( TraceEventType.Error, 0, $"Export Report: section [{infoAction.Key}] failed with {ex}" );
         }

         // Each section is drained before the next starts, so a long dump cannot overrun the
         // output queue.
         waitForOutputAction?.Invoke();
      }
   }
}
