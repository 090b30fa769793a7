using System;
using System.Diagnostics;
using System.Threading;

using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.Diagnostics;

public class GarbageTestEventArgs : EventArgs
{
   public GarbageTestEventArgs( string message )
   {
      Message = message;
   }

   public string Message { get; }
}

/// <summary>
/// Watches the process's memory on its own thread until shutdown begins. Managed memory above the
/// high mark forces a full collection; above the maximum it raises a message, once, until use is
/// back at or below the normal mark. Changes larger than the trace deltas are traced.
/// </summary>
public class GarbageTest
{
   private static readonly SeverityTraceSource s_trace = new SeverityTraceSource( "GarbageTest", SourceLevels.Information );

   private const int CheckIntervalMs = 10000;

   private readonly long m_maximumMemoryUse;
   private readonly long m_highMemoryUse;
   private readonly long m_normalMemoryUse;
   private readonly long m_physicalMemoryTraceDelta;
   private readonly long m_gcMemoryTraceDelta;

   private long m_lastTracedGcMemory;
   private long m_lastTracedPhysicalMemory;
   private bool m_maximumReported;

   public static event EventHandler<GarbageTestEventArgs> GarbageTestMessageCallback;

   public GarbageTest( long maximumMemoryUse, long highMemoryUse, long normalMemoryUse, long physicalMemoryTraceDelta, long gcMemoryTraceDelta )
   {
      m_maximumMemoryUse = maximumMemoryUse;
      m_highMemoryUse = highMemoryUse;
      m_normalMemoryUse = normalMemoryUse;
      m_physicalMemoryTraceDelta = physicalMemoryTraceDelta;
      m_gcMemoryTraceDelta = gcMemoryTraceDelta;

      // The running thread keeps this object alive, so callers need not hold it.
      var thread = new Thread( Run ) { Name = "GarbageTest", IsBackground = true };
      ThreadManager.Add( thread );
      thread.Start();
   }

   /// <summary>
   /// Forces a full (generation 2) collection and traces how much managed memory it freed.
   /// </summary>
   public static void ForceGc2( string reason, bool blocking )
   {
      long before = GC.GetTotalMemory( false );
      GC.Collect( 2, GCCollectionMode.Forced, blocking );
      long after = GC.GetTotalMemory( false );
      s_trace.TraceEvent( TraceEventType.Information, 0, $"ForceGc2 ({reason}): managed memory {MetricUnitsHelper.ToPrefixedBytes( before, "0.###" )} -> {MetricUnitsHelper.ToPrefixedBytes( after, "0.###" )}" );
   }

   private void Run()
   {
      while( !LifetimeManagement.ApplicationHasBegunShuttingDownEvent.WaitOne( CheckIntervalMs ) )
      {
         try
         {
            Check( GC.GetTotalMemory( false ), Process.GetCurrentProcess().WorkingSet64 );
         }
         catch( Exception ex )
         {
            s_trace.TraceEvent( TraceEventType.Error, 0, $"GarbageTest: check failed with {ex}" );
         }
      }
   }

   internal void Check( long gcMemory, long physicalMemory )
   {
      if( Math.Abs( gcMemory - m_lastTracedGcMemory ) >= m_gcMemoryTraceDelta )
      {
         s_trace.TraceEvent( TraceEventType.Information, 0, $"Managed memory: {MetricUnitsHelper.ToPrefixedBytes( gcMemory, "0.###" )}" );
         m_lastTracedGcMemory = gcMemory;
      }

      if( Math.Abs( physicalMemory - m_lastTracedPhysicalMemory ) >= m_physicalMemoryTraceDelta )
      {
         s_trace.TraceEvent( TraceEventType.Information, 0, $"Physical memory: {MetricUnitsHelper.ToPrefixedBytes( physicalMemory, "0.###" )}" );
         m_lastTracedPhysicalMemory = physicalMemory;
      }

      if( gcMemory > m_maximumMemoryUse )
      {
         if( !m_maximumReported )
         {
            m_maximumReported = true;
            string message = $"Memory use {MetricUnitsHelper.ToPrefixedBytes( gcMemory, "0.###" )} is above the maximum of {MetricUnitsHelper.ToPrefixedBytes( m_maximumMemoryUse, "0.###" )}";
            s_trace.TraceEvent( TraceEventType.Error, 0, message );
            GarbageTestMessageCallback?.Invoke( this, new GarbageTestEventArgs( message ) );
         }
      }
      else if( gcMemory <= m_normalMemoryUse )
      {
         m_maximumReported = false;
      }

      if( gcMemory > m_highMemoryUse )
      {
         ForceGc2( "GarbageTest: high memory use", false );
      }
   }
}
