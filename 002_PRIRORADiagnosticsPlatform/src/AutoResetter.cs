using System;
using System.Diagnostics;

using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.Diagnostics.Platform;

/// <summary> How to be a user of this class. </summary>
/// <code>  
/// m_objectReferenceToUse = new AutoResetter( this );
/// m_objectReferenceToUse.IsEnabled = true;
/// </code>
internal sealed class AutoResetter : IDisposable
{
   /// <summary>
   /// Trace source shared by every instance; timer callbacks log failures through it.
   /// </summary>
   private static readonly SeverityTraceSource s_trace = new( "AutoResetter" );

   private IResettable? m_target; // This class only calls the Reset method of the target, no other methods so keeping a reference won't keep the object from being disposed.
   private readonly System.Timers.Timer m_timer;
   /// <summary>
   /// Mirrors whether the timer callback is attached, so the setter can ignore repeated assignments
   /// of the same value.
   /// </summary>
   private bool m_isEnabled;
   private DateTime? m_lastActivityTimestamp;


   /// <summary>
   /// Despite the name this is a TimeSpan of 30 seconds, used as the initial interval for every new
   /// instance.
   /// </summary>
   public static readonly TimeSpan DefaultDurationMilliseconds = TimeSpan.FromSeconds( 30 );
   private TimeSpan m_duration = DefaultDurationMilliseconds;

   public AutoResetter( IResettable target )
   {
      m_target = target;
      // AutoReset keeps the timer firing every interval until IsEnabled is set false; the Elapsed
      // handler is attached only when enabling.
      m_timer = new System.Timers.Timer( m_duration.TotalMilliseconds ) { AutoReset = true };
   }


   public bool IsEnabled
   {
      get => m_isEnabled;
      set
      {
         if( m_isEnabled == value )
            return;
         m_isEnabled = value;
         if( m_isEnabled )
         {
            // Subscribing only when the timer is stopped keeps Timer_Elapsed from being attached
            // twice, which would reset the target twice per tick.
            if( !m_timer.Enabled )
            {
               m_timer.Elapsed += Timer_Elapsed;
               m_timer.Start();
               // Start time for TimeUntilNextReset; each reset moves it forward.
               m_lastActivityTimestamp = DateTime.Now;
            }
         }
         else
         {
            if( m_timer.Enabled )
            {
               m_timer.Elapsed -= Timer_Elapsed;
               m_timer.Stop();
               m_lastActivityTimestamp = null;
            }
         }
      }
   }

   public TimeSpan Duration
   {
      get => m_duration;
      set
      {
         if( m_duration == value )
            return;
         m_duration = value;
         // Changing Interval on a running System.Timers.Timer restarts its countdown, but
         // m_lastActivityTimestamp is not moved, so TimeUntilNextReset can be off until the next
         // reset.
         m_timer.Interval = m_duration.TotalMilliseconds;
      }
   }

   /// <summary> Gets the remaining interval before the ResetTarget method is next called. </summary>
   /// <remarks> Returns null if the resetter is inactive or some error was encountered. </remarks>
   public TimeSpan? TimeUntilNextReset
   {
      get
      {
         if( !IsEnabled )
            return null;

         if( !m_lastActivityTimestamp.HasValue )
            return null;

         // Example: with a 30 s duration and 12 s since the last reset this gives 18 s; if a tick
         // is late it can go negative.
         return m_duration - (DateTime.Now - m_lastActivityTimestamp.Value);
      }
   }

   private void ResetTarget()
   {
      m_target?.Reset();
      m_lastActivityTimestamp = DateTime.Now;
   }

   private void Timer_Elapsed( object? sender, System.Timers.ElapsedEventArgs elapsedEventArgs )
   {
      try
      {
         ThreadManager.AddAndSetDebugName( nameof( Timer_Elapsed ) );

         ResetTarget();
      }
      catch( Exception e )
      {
         s_trace.TraceEvent( TraceEventType.Error, 0, "Timer_Elapsed failed with {0}", e );
         // Rethrowing from a System.Timers.Timer callback on a pool thread only surfaces if the
         // process is set to terminate on unhandled exceptions.
         if( ProcessUtil.UnhandledExceptionsTerminateProcess )
            throw;
      }
      finally
      {
         ThreadManager.ClearDebugName();
      }
   }

   public void Dispose()
   {
      Dispose( true );
   }

   private void Dispose( bool canDisposeOfManagedResources )
   {
      if( !canDisposeOfManagedResources )
         return;

      // Disabling first detaches the handler and stops the timer, so no tick can call Reset on a
      // cleared target.
      IsEnabled = false;
      m_target = null;
   }
}
