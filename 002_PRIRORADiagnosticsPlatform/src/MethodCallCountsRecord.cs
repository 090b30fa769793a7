using System.Collections.Generic;
using System.Linq;

using PRIRORA.UtilsLib.MemoryPool;

namespace PRIRORA.Diagnostics.Platform;

/// <summary> Tracks how many times a method has been called. </summary>
/// <remarks> Typically, this type is for use as a record within another data structure. It is pooled. </remarks>
/// <seealso cref="MethodCallFrequencyProfiler"/>
internal class MethodCallCountsRecord : IMemoryPoolable
{
   /// <summary>
   /// Pool shared by all records; Free returns instances here for reuse.
   /// </summary>
   private static readonly MemoryPool<MethodCallCountsRecord> s_pool = new( true );

   /// <summary> Gets a <see cref="MethodCallCountsRecord"/> from an object pool, or creates a new one if the pool is empty. </summary>
   /// <remarks> This type can be used for temporary records backed by an object pool. Note that pooled objects must not be explicitly disposed. </remarks>
   /// <returns> an object to use. </returns>
   /// <seealso cref="Free"/>
   public static MethodCallCountsRecord GetFromPool() => s_pool.Get();

   private readonly Dictionary<string, uint> m_collection = new();

   /// <summary> Gets the names of all the methods that have calls logged against them. </summary>
   public string[] AllMethods
   {
      get
      {
         lock( m_collection ) {
            // Dictionary keys are already unique, so Distinct changes nothing but the cost.
            return m_collection.Keys.Distinct().ToArray();
         }
      }
   }

   /// <summary> Records a call to a method. </summary>
   /// <param name="methodName"> The name of the method that was called. </param>
   public void StoreMethodCall( string methodName )
   {
      lock( m_collection )
      {
         // Counts are uint; a count past uint.MaxValue wraps to zero unchecked.
         if( m_collection.TryGetValue( methodName, out uint currentCount ) )
            m_collection[methodName] = ++currentCount;
         else
            m_collection[methodName] = 1;
      }
   }

   /// <summary> Gets the number of times that the specified method has been called. </summary>
   /// <param name="methodName"> The name of the method to get the call count for. </param>
   /// <returns> The number of times that <paramref name="methodName"/> has been called. </returns>
   public uint GetCallCount( string methodName )
   {
      lock( m_collection )
      {
         return m_collection.TryGetValue( methodName, out uint currentCount ) ? currentCount : 0;
      }
   }

   /// <inheritdoc/>
   public void Reset()
   {
      // Clears without taking the lock used by the other members, so callers must make sure no
      // other thread uses the record during reset.
      m_collection.Clear();
   }

   /// <summary> Frees this object to be reused from an object pool. </summary>
   /// <remarks> When this object has been freed, it must not be referenced anymore. </remarks>
   /// <seealso cref="GetFromPool"/>
   public void Free() => s_pool.Free( this );
}
