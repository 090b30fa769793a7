/*
 * Hands out recycled instances under a lock and creates a new one only when none are stored; Free
 * stores items without resetting them.
 */
using System.Collections.Generic;

namespace PRIRORA.TermMan
{
public class MemoryPool<T> where T : new()
{
 readonly Stack<T> m_items = new Stack<T>();
 readonly object m_sync = new object();

 public T Get()
 {
  lock (m_sync)
  {
   if (m_items.Count == 0)
    return new T();
   return m_items.Pop();
  }
 }

 public void Free(T item)
 {
  lock (m_sync)
  {
   m_items.Push(item);
  }
 }
}
}
