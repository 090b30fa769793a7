namespace PRIRORA.UtilsLib
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Non-generic base, so allocated indices can be read without knowing T.
    /// </summary>
    public abstract class IndexMap
    {
        public const int InvalidIndex = -1;

        public abstract int[] AllocatedIndices { get; }
    }

    /// <summary>
    /// This container class manages an object an associated unsigned index. The index remains associated
    /// with the object until the object is deallocated, upon which the index can be reused by another object.
    /// The container object also provides the means to query the index of a given object, and vice-versa. All
    /// methods are thread safe.
    /// </summary>
    public class IndexMap<T> : IndexMap, IEnumerable<T> where T : class
    {
        // This provides the initial seed value for the internal index allocator.
        int m_indexAllocatorSeed;

        // A single object used for thread synchronization.
        readonly object m_lock = new object();


        /// <summary>
        /// Maps objects in the container to their associated indices.
        /// </summary>
        readonly Dictionary<T, int> m_map = new Dictionary<T, int>();

        
        /// <summary>
        /// Reverse mapping of indices to the objects they are associated with.
        /// </summary>
        readonly Dictionary<int, T> m_reverseMap = new Dictionary<int, T>();

        /// <summary>
        /// Returns false with InvalidIndex if t already has an index or no index is free. A null t
        /// throws from the dictionary.
        /// </summary>
        public bool Allocate(T t, out int allocatedIndex)
        {
            lock (m_lock)
            {
                if (m_map.ContainsKey(t))
                {
                    allocatedIndex = InvalidIndex;
                    return false;
                }

                allocatedIndex = GetFreeIndex();
                if (allocatedIndex == InvalidIndex)
                {
                    return false;
                }

                // Both maps change together. Every entry in m_map has the matching entry in
                // m_reverseMap.
                m_reverseMap[allocatedIndex] = t;
                m_map[t] = allocatedIndex;
                return true;
            }
        }

        public bool Deallocate(T t)
        {
            lock (m_lock)
            {
                int allocatedIndex;
                if (!m_map.TryGetValue(t, out allocatedIndex))
                {
                    return false;
                }
                // The freed index can be handed out again. The seed stays on the last allocated
                // index. Example: after allocating 0, 1, 2 the seed is 2; freeing 2 means the next
                // allocation gets 2, but freeing 0 instead gives 3.
                m_map.Remove(t);
                if (!m_reverseMap.Remove(allocatedIndex))
                {
                    PriroraAssert.Assert(false, "Map and reverse-map are corrupt.");
                }
                return true;
            }
        }

        public override int[] AllocatedIndices
        {
            get
            {
                lock (m_lock)
                {
                    // Snapshot array in no set order.
                    return m_map.Values.ToArray();
                }
            }
        }

        public bool Resolve(T t, out int index)
        {
            lock (m_lock)
            {
                return m_map.TryGetValue(t, out index);
            }
        }

        public bool Lookup(int index, out T t)
        {
            lock (m_lock)
            {
                return m_reverseMap.TryGetValue(index, out t);
            }
        }

        int GetFreeIndex()
        {
            // A full map returns InvalidIndex rather than searching.
            if (m_reverseMap.Count == int.MaxValue)
            {
                return InvalidIndex;
            }
            // Scans upward from the seed and wraps from int.MaxValue to 0, so indices are never
            // negative.
            while (m_reverseMap.ContainsKey(m_indexAllocatorSeed))
            {
                if (m_indexAllocatorSeed == int.MaxValue)
                {
                    m_indexAllocatorSeed = 0;
                }
                else
                {
                    m_indexAllocatorSeed++;
                }
            }
            return m_indexAllocatorSeed;
        }

        public IEnumerator<T> GetEnumerator()
        {
            T[] keys;
            lock (m_lock)
            {
                keys = m_map.Keys.ToArray();
            }

            // Enumerating a snapshot of the keys ensures that any attempt to, say, invoke
            // Deallocate (which modifies the internal map) during enumeration will be safe.
            return keys.AsEnumerable().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
