using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.Diagnostics.Platform;

/// <summary> Profiles how often methods are called, as a function of time. </summary>
/// <remarks> This call is threading-safe. </remarks>
internal sealed class MethodCallFrequencyProfiler
{
   private static readonly SeverityTraceSource s_trace = new( "MethodCallFrequencyProfiler" );

   private class TimestampedMethodCalls
   {
      public DateTime Timestamp { get; }
      public MethodCallCountsRecord MethodCalls { get; }

      public TimestampedMethodCalls( DateTime timeStamp, MethodCallCountsRecord methodCalls )
      {
         Timestamp = timeStamp;
         MethodCalls = methodCalls;
      }
   }

   private uint m_samplingPeriodMilliseconds;
   private readonly System.Timers.Timer m_samplingTimer;

   // Sampling period lock must be held while accessing period data...
   private readonly object m_periodLock = new();
   /// <summary>
   /// One entry per elapsed period in the order the timer fired; the records are owned here until
   /// Reset frees them.
   /// </summary>
   private readonly List<TimestampedMethodCalls> m_methodCallCountsByPeriod = new();
   /// <summary>
   /// Receives calls for the period in progress and is moved into the list on each timer tick.
   /// </summary>
   private MethodCallCountsRecord m_methodCountsInCurrentPeriod = MethodCallCountsRecord.GetFromPool();

   // Calls to the called-methods collection must be wrapped in calledMethodsLock
   private readonly HashSet<string> m_calledMethods = new();

   /// <param name="samplingPeriodInMilliseconds"> The sampling period of this profiler, in milliseconds.
   /// <para/>This parameter value can be subsequently changed using the SamplingPeriodMilliseconds property
   /// </param>
   public MethodCallFrequencyProfiler( uint samplingPeriodInMilliseconds )
   {
      m_samplingPeriodMilliseconds = samplingPeriodInMilliseconds;
      m_samplingTimer = new( m_samplingPeriodMilliseconds ) { AutoReset = true };
      m_samplingTimer.Elapsed += SamplingTimer_Elapsed;
   }

   /// <summary> Gets or sets the sampling period of this method call profiler, in milliseconds. </summary>
   public uint SamplingPeriodMilliseconds
   {
      get => m_samplingPeriodMilliseconds;
      set
      {
         if( m_samplingPeriodMilliseconds == value )
            return;  // No change, no action required.
         m_samplingPeriodMilliseconds = value;

         // Stopping before changing the interval and restarting afterwards keeps the running state
         // as it was.
         bool isRunning = IsRunning;
         if( isRunning )
            Stop();

         // Update the sampling period.
         m_samplingTimer.Interval = m_samplingPeriodMilliseconds;

         if( isRunning )
            Start();
      }
   }

   /// <summary> Gets a value indicating whether this profiler is currently performing sampling. </summary>
   public bool IsRunning => m_samplingTimer.Enabled;

   /// <summary> Starts sampling the method call counts. </summary>
   /// <returns> True if this profiler was not already running and is now running, and false if was already running. </returns>
   public bool Start()
   {
      if( IsRunning )
         return false;

      m_samplingTimer.Start();

      return true;
   }

   /// <summary> Stops sampling the method call counts. </summary>
   /// <returns> True if this profiler was running and is now stopped, and false if was already stopped. </returns>
   public bool Stop()
   {
      if( !IsRunning )
         return false;

      m_samplingTimer.Stop();

      return true;
   }

   /// <summary> Clears all sampled data, and resets this profiler to its initial state. </summary>
   public void Reset()
   {
      lock( m_periodLock )
      {
         foreach( MethodCallCountsRecord entry in m_methodCallCountsByPeriod.Select( entry => entry.MethodCalls ) )
         {
            // These objects are from a pool. Reset is not needed, but is a nice optimization.
            entry.Free();
         }

         m_methodCallCountsByPeriod.Clear();
         // The current record is cleared rather than freed, since it stays in use for the next
         // period.
         m_methodCountsInCurrentPeriod.Reset();
      }

      // Calledmethods get cleared without period lock because we need to respect calledMethods-before-period-lock locking order on methods that deal with both
      lock( m_calledMethods )
      {
         m_calledMethods.Clear();
      }
   }

   /// <summary> Records a call to a method. </summary>
   /// <param name="methodName"> The name of the method that was called. Non-null. </param>
   public void LogMethodCall( string methodName )
   {
      PriroraAssert.Assert( methodName != null );

      // If we aren't running, no updates are needed.
      if( !IsRunning )
         return;

      // I would think that these locks could be swapped for better performance in an application that logs many method calls.
      lock( m_periodLock )
      {
         m_methodCountsInCurrentPeriod.StoreMethodCall( methodName );
      }

      // Keep track of all of the methods that are being called so far
      lock( m_calledMethods )
      {
         // HashSet.Add already ignores duplicates, so the Contains check only saves a redundant
         // add.
         if( !m_calledMethods.Contains( methodName ) )
            m_calledMethods.Add( methodName );
      }
   }

   /// <summary> Gets all the methods names that have been logged with calls so far. </summary>
   public string[] AllCalledMethods
   {
      get
      {
         lock( m_calledMethods )
            return m_calledMethods.ToArray();
      }
   }

   /// <summary> Gets a dictionary of call counts, where the keys are timestamps and the values are the number
   /// of times that the method was called during the recording period starting at that timestamp. </summary>
   /// <param name="methodNameFilter"> A filter string for the method name to get counts for. Must not be null. </param>
   /// <param name="queriedMethodName">
   /// When this method exits, this value holds the name of the method for which the count dictionary was computed. If
   /// <paramref name="methodNameFilter"/> was not found and thus no dictionary was computed, this value has an empty string.
   /// </param>
   public Dictionary<DateTime, uint> GetMethodCallCountGraph( string methodNameFilter, out string queriedMethodName )
   {
      PriroraAssert.Assert( methodNameFilter != null );

      // Get the first method name that contains the filter string.
      string? methodName = AllCalledMethods.FirstOrDefault( name => name.Contains( methodNameFilter, StringComparison.Ordinal ) );
      if( methodName == null )
      {
         queriedMethodName = string.Empty;
         return new Dictionary<DateTime, uint>();
      }
      queriedMethodName = methodName;

      Dictionary<DateTime, uint> result;
      lock( m_periodLock )
      {
         // Timestamps come from DateTime.Now per tick; two ticks with equal timestamps would make
         // ToDictionary throw.
         result = m_methodCallCountsByPeriod.ToDictionary( entry => entry.Timestamp, entry => entry.MethodCalls.GetCallCount( methodName ) );
      }

      return result;
   }

   private void StartNextPeriod()
   {
      lock( m_periodLock )
      {
         // Store the data into the sampling lists.
         MethodCallCountsRecord entry = m_methodCountsInCurrentPeriod;
         // Swapping in a fresh record under the lock means a logged call lands either in the
         // closed period or the new one, never lost.
         m_methodCountsInCurrentPeriod = MethodCallCountsRecord.GetFromPool();

         // Timestamp is taken when the period ends, so each key marks the end of the period it
         // counts.
         TimestampedMethodCalls timestampedMethodCallsEntry = new( DateTime.Now, entry );
         m_methodCallCountsByPeriod.Add( timestampedMethodCallsEntry );
      }
   }

   private void SamplingTimer_Elapsed( object? sender, System.Timers.ElapsedEventArgs elapsedEventArgs )
   {
      try
      {
         ThreadManager.AddAndSetDebugName( "MethodCallFreq.SamplingTimerElapsed" );
         StartNextPeriod();
      }
      catch( Exception e )
      {
         s_trace.TraceEvent( TraceEventType.Error, 0, "SamplingTimer_Elapsed: Got exception {0}", e );
      }
      finally
      {
         ThreadManager.ClearDebugName();
      }
   }
}
