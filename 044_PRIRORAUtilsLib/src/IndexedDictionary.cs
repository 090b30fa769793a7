/*
 * Dictionary that also remembers key order: a Dictionary holds the values and a parallel List
 * holds the keys in insertion order. Every mutation updates both inside a write section of one
 * ReaderWriterLockSlim, and lookups run inside a read section. Ordered views such as Keys, Values,
 * ToList, CopyTo and enumeration are rebuilt from the key list into new collections inside the
 * lock, so callers get snapshots.
 */
namespace PRIRORA.UtilsLib
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    public class IndexedDictionary<TKey, TValue> : IDictionary<TKey, TValue>, IReadOnlyDictionary<TKey, TValue>, IReadOnlyList<TKey>, IDisposable
    {
        private readonly Dictionary<TKey, TValue> m_internalDictionary;
        private readonly List<TKey> m_internalKeyList;

        readonly ReaderWriterLockSlim m_lock = new ReaderWriterLockSlim();

        public IndexedDictionary()
        {
            m_internalDictionary = new Dictionary<TKey, TValue>();
            m_internalKeyList = new List<TKey>();
        }

        public IndexedDictionary(int capacity)
        {
            m_internalDictionary = new Dictionary<TKey, TValue>(capacity);
            m_internalKeyList = new List<TKey>(capacity);
        }

        public IndexedDictionary(Dictionary<TKey, TValue> dictionary)
        {
            m_internalDictionary = new Dictionary<TKey, TValue>(dictionary);
            // The key list takes the source dictionary's enumeration order as the starting order.
            m_internalKeyList = new List<TKey>(dictionary.Keys);
        }

        public IndexedDictionary(List<KeyValuePair<TKey, TValue>> kvpList)
        {
            // Duplicate keys make ToDictionary throw, so the pair list must have distinct keys,
            // and its order becomes the key order.
            m_internalDictionary = kvpList.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            m_internalKeyList = kvpList.Select(kvp => kvp.Key).ToList();
        }
        public void Add(KeyValuePair<TKey, TValue> item)
        {
            Add(item.Key, item.Value);
        }

        public void Clear()
        {
            using (m_lock.Write())
            {
                m_internalDictionary.Clear();
                m_internalKeyList.Clear();
            }
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            using (m_lock.Read())
            {
                return m_internalDictionary.Contains(item);
            }
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            using (m_lock.Read())
            {
                // Pairs are built in key-list order, so the array receives entries in insertion or
                // Insert order rather than in the dictionary's own order.
                m_internalKeyList.Select(k => new KeyValuePair<TKey, TValue>(k, m_internalDictionary[k])).ToList().CopyTo(array, arrayIndex);
            }
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            return Remove(item.Key);
        }

        public void Add(TKey key, TValue value)
        {
            using (m_lock.Write())
            {
                // The dictionary Add runs first, so a duplicate key throws before the key list is
                // touched and the two collections stay in step.
                m_internalDictionary.Add(key, value);
                m_internalKeyList.Add(key);
            }
        }

        public bool Remove(TKey key)
        {
            using (m_lock.Write())
            {
                var result = m_internalDictionary.Remove(key);
                if (result)
                {
                    // List.Remove is a linear scan, so each removal costs O(n) in the number of
                    // keys.
                    m_internalKeyList.Remove(key);
                }
                return result;
            }
        }

        public TValue this[TKey key]
        {
            get
            {
                using (m_lock.Read())
                {
                    return m_internalDictionary[key];
                }
            }
            set
            {
                using (m_lock.Write())
                {
                    // A new key is appended to the end of the order, while assigning to an
                    // existing key keeps its position; the Contains check is a linear scan.
                    if (!m_internalKeyList.Contains(key))
                    {
                        m_internalKeyList.Add(key);
                    }
                    m_internalDictionary[key] = value;
                }
            }
        }

        ICollection<TValue> IDictionary<TKey, TValue>.Values
        {
            get
            {
                using (m_lock.Read())
                {
                    // Values come back in key order as a new array, not as a live view.
                    return m_internalKeyList.Select(k => m_internalDictionary[k]).ToArray();
                }
            }
        }

        ICollection<TKey> IDictionary<TKey, TValue>.Keys
        {
            get
            {
                using (m_lock.Read())
                {
                    return m_internalKeyList.ToArray();
                }
            }
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return ToList().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int Count
        {
            get
            {
                // Reads the list count without taking the lock.
                return m_internalKeyList.Count;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public bool ContainsKey(TKey key)
        {
            using (m_lock.Read())
            {
                // Checks the key list rather than the dictionary, a linear search that gives the
                // same answer while both stay in step.
                return m_internalKeyList.Contains(key);
            }
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            using (m_lock.Read())
            {
                return m_internalDictionary.TryGetValue(key, out value);
            }
        }

        public IEnumerable<TKey> Keys
        {
            // Both public properties go through the explicit IDictionary implementations, so they
            // also return array snapshots.
            get { return ((IDictionary<TKey, TValue>)this).Keys; }
        }

        public IEnumerable<TValue> Values
        {
            get { return ((IDictionary<TKey, TValue>)this).Values; }
        }

        IEnumerator<TKey> IEnumerable<TKey>.GetEnumerator()
        {
            // Enumerating through IEnumerable<TKey> yields keys, while the public GetEnumerator
            // that foreach uses yields key-value pairs.
            return Keys.GetEnumerator();
        }

        TKey IReadOnlyList<TKey>.this[int index]
        {
            get
            {
                using (m_lock.Read())
                {
                    return m_internalKeyList[index];
                }
            }
        }

        public TKey KeyAt(int index)
        {
            using (m_lock.Read())
            {
                return m_internalKeyList[index];
            }
        }

        public TValue ValueAt(int index)
        {
            using (m_lock.Read())
            {
                // The key at the position is fetched first, so an out-of-range index throws
                // ArgumentOutOfRangeException from the list.
                return m_internalDictionary[m_internalKeyList[index]];
            }
        }

        public void Insert(int index, TKey key, TValue value)
        {
            using (m_lock.Write())
            {
                // A duplicate key throws here before the list changes; the key is then placed at
                // the given position, shifting later keys one place right.
                m_internalDictionary.Add(key, value);
                m_internalKeyList.Insert(index, key);
            }
        }

        public bool ContainsValue(TValue value)
        {
            using (m_lock.Read())
            {
                return m_internalDictionary.ContainsValue(value);
            }
        }

        public Dictionary<TKey, TValue> ToDictionary()
        {
            using (m_lock.Read())
            {
                // The returned Dictionary is a copy, and its enumeration order is not promised to
                // follow the key order.
                return m_internalKeyList.ToDictionary(k => k, k => m_internalDictionary[k]);
            }
        }

        public List<KeyValuePair<TKey, TValue>> ToList()
        {
            using (m_lock.Read())
            {
                return m_internalKeyList.Select(k => new KeyValuePair<TKey, TValue>(k, m_internalDictionary[k])).ToList();
            }
        }

        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
            {
                // Only the lock needs disposing, because the collections are plain managed
                // objects.
                m_lock.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
