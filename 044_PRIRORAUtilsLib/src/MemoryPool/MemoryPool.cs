/*
 * Get pops the most recently freed item, or constructs a new one when none is stored; Free resets
 * an item and pushes it back, and both work under one lock.
 */
using System.Collections.Generic;

namespace PRIRORA.UtilsLib.MemoryPool
{
    // https://en.wikipedia.org/wiki/Memory_pool
    public class MemoryPool<T> where T : IMemoryPoolable, new()
    {
        public MemoryPool(bool checkForDuplicatesOnDebugBuilds = true)
        {
            this.m_checkForDuplicatesOnDebugBuilds = checkForDuplicatesOnDebugBuilds;
        }

        public T Get()
        {
            lock (this.m_sync)
            {
                return this.m_items.Count == 0 ? new T() : this.m_items.Pop();
            }
        }

        public void Free(T item)
        {
            // Reset runs before the push, so a concurrent Get never receives an item that is still
            // being reset.
            item.Reset();
            lock (this.m_sync)
            {
                this.m_items.Push(item);
            }
        }

        private readonly bool m_checkForDuplicatesOnDebugBuilds;
        private readonly Stack<T> m_items = new Stack<T>();
        private readonly object m_sync = new object();
    }
}
