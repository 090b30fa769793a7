/*
 * Hands out random non-zero integer IDs below an upper limit and remembers which are in use, so no
 * ID is issued twice until it is returned or the cache is cleared. IDs already known from
 * elsewhere can be registered with AddExistingId. Rejected adds and returns are traced as errors
 * rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public class RandomIdCache
    {
        /// <summary>
        /// One generator shared by every cache instance.
        /// </summary>
        private static readonly Random s_random = new Random();
        private readonly SeverityTraceSource m_trace;
        private readonly int m_upperLimit;
        private readonly HashSet<int> m_idCache = new HashSet<int>();

        public RandomIdCache(int upperLimit, SeverityTraceSource trace)
        {
            m_trace = trace;
            m_upperLimit = upperLimit;
        }

        public int GetNewId()
        {
            var newVal = 0;
            // Random.Next(1, m_upperLimit) yields 1 to m_upperLimit - 1, so a limit of 100 gives
            // IDs 1 to 99. The zero test only forces the first draw, and the loop redraws on each
            // collision.
            while (newVal == 0 || m_idCache.Contains(newVal))
            {
                newVal = s_random.Next(1, m_upperLimit);
            }
            m_idCache.Add(newVal);
            return newVal;
        }

        public bool IdExists(int id)
        {
            return m_idCache.Contains(id);
        }

        public void AddExistingId(int id)
        {
            // Zero and IDs already held are rejected and logged, leaving the set unchanged.
            if ((id != 0) && ! m_idCache.Contains(id))
            {
                m_idCache.Add(id);
            }
            else
            {
                m_trace.TraceEvent(TraceEventType.Error, 0, $"RandomIdCache.AddExistingId cannot add this ID {id}");
            }
        }

        public void ReturnId(int id)
        {
            // Returning an ID not in the set only traces an error.
            if (IdExists(id))
            {
                m_idCache.Remove(id);
            }
            else
            {
                m_trace.TraceEvent(TraceEventType.Error, 0, $"RandomIdCache.ReturnId cannot return this ID {id}");
            }
        }

        public void Clear()
        {
            m_idCache.Clear();
        }

        public override string ToString()
        {
            return m_idCache.AsString();
        }
    }
}
