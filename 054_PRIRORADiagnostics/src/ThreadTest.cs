/*
 * Watches ThreadManager's static registration events and reports through Report. Report writes
 * each message to the ThreadTest trace source and then raises ThreadTestMessageEvent with the same
 * text. The constructor subscribes, so reporting begins as soon as an instance is built. Only
 * registration compares the count with the maximum; unregistration reports just the change.
 */
using System;
using System.Diagnostics;

using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.Diagnostics;

public class ThreadTestEventArgs : EventArgs
{
   public ThreadTestEventArgs( string message )
   {
      Message = message;
   }

   public string Message { get; }
}

/// <summary>
/// Watches the threads that register with ThreadManager. A thread count above the maximum (0 for
/// none) is always reported; each registration and unregistration only when reporting changes.
/// </summary>
public class ThreadTest
{
   private static readonly SeverityTraceSource s_trace = new SeverityTraceSource( "ThreadTest", SourceLevels.Information );

   /// <summary>
   /// Any value of zero or less turns off the limit check in OnThreadRegistered, not only zero.
   /// </summary>
   private readonly int m_maximumThreads;
   private readonly bool m_reportThreadChanges;

   public event EventHandler<ThreadTestEventArgs> ThreadTestMessageEvent;

   public ThreadTest( int maximumThreads, bool reportThreadChanges )
   {
      m_maximumThreads = maximumThreads;
      m_reportThreadChanges = reportThreadChanges;

      // The static events keep this object alive, so callers need not hold it.
      ThreadManager.ThreadRegistered += OnThreadRegistered;
      ThreadManager.ThreadUnregistered += OnThreadUnregistered;
   }

   private void OnThreadRegistered( object sender, ThreadManager.ThreadInfo threadInfo )
   {
      int count = ThreadManager.GetThreads().Count;
      // With a maximum of 3, registering a fourth thread gives a count of 4 and an error. The
      // change report is skipped for that event because the branches exclude each other.
      if( m_maximumThreads > 0 && count > m_maximumThreads )
      {
         Report( TraceEventType.Error, $"{count} threads registered, above the maximum of {m_maximumThreads}; latest [{Describe( threadInfo )}]" );
      }
      else if( m_reportThreadChanges )
      {
         Report( TraceEventType.Information, $"Thread registered [{Describe( threadInfo )}], {count} threads" );
      }
   }

   private void OnThreadUnregistered( object sender, ThreadManager.ThreadInfo threadInfo )
   {
      if( m_reportThreadChanges )
      {
         Report( TraceEventType.Information, $"Thread unregistered [{Describe( threadInfo )}], {ThreadManager.GetThreads().Count} threads" );
      }
   }

   /// <summary>
   /// Prefers the ThreadManager debug name and falls back to the managed thread's own name.
   /// </summary>
   private static string Describe( ThreadManager.ThreadInfo threadInfo ) =>
      $"{threadInfo.ManagedThread.ManagedThreadId} {threadInfo.DebugName ?? threadInfo.ManagedThread.Name}";

   private void Report( TraceEventType eventType, string message )
   {
      s_trace.TraceEvent( eventType, 0, message );
      ThreadTestMessageEvent?.Invoke( this, new ThreadTestEventArgs( message ) );
   }
}
