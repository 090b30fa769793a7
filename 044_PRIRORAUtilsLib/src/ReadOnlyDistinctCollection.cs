/*
 * Wraps a private array copied once from the input and rejects duplicates at construction. Reads
 * go to that array in input order, and every mutating ICollection member throws
 * NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Immutable collection of distinct values
    /// </summary>
    public sealed class ReadOnlyDistinctCollection<T> : ICollection<T>
    {
        private readonly T[] m_data;

        public ReadOnlyDistinctCollection(IEnumerable<T> values)
        {
            m_data = values.ToArray();
            // Distinct compares with EqualityComparer<T>.Default, so duplicates are judged by T's
            // Equals; input {1, 2, 2} gives 2 distinct values against a length of 3 and throws.
            if (m_data.Distinct().Count() != m_data.Length)
            {
                throw new ArgumentException("Values must be distinct.");
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return ((IEnumerable<T>)m_data).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public bool Contains(T item)
        {
            // Linear search through the array, O(n) per call.
            return ((ICollection<T>)m_data).Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            ((ICollection<T>)m_data).CopyTo(array, arrayIndex);
        }

        public int Count => m_data.Length;

        public bool IsReadOnly => true;

        void ICollection<T>.Add(T item)
        {
            throw new NotSupportedException();
        }

        void ICollection<T>.Clear()
        {
            throw new NotSupportedException();
        }

        bool ICollection<T>.Remove(T item)
        {
            throw new NotSupportedException();
        }
    }
}
