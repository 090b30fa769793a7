/*
 * Named arrays of integer counters kept in a registry for the whole process, so they can be listed
 * and printed to the console by name. Each constructor picks a unique name, sizes and zeroes the
 * array, and registers the instance. The indexer reads and writes single counts, and the static
 * methods print whatever is registered.
 */
using System;
using System.Collections.Generic;
namespace PRIRORA.UtilsLib
{
    public class ProfilingCounter
    {
        private readonly string m_name;
        private int[] m_counts;
        /// <summary>
        /// Keyed by each counter's final name, which may carry a suffix.
        /// </summary>
        private static Dictionary<string, ProfilingCounter> s_allCounters = new Dictionary<string, ProfilingCounter>();
        public ProfilingCounter(string name, int numCounters = 1)
        {
            m_name = name;
            // A duplicate name gets a numeric suffix. With foo and foo1 already registered, a
            // third foo tries foo, then foo1, and settles on foo2.
            int suffix = 1;
            while (s_allCounters.ContainsKey(m_name))
            {
                m_name = name + suffix.ToString();
                ++suffix;
            }
            m_counts = new int[numCounters];
            Reset();
            s_allCounters.Add(Name, this);
        }
        ~ProfilingCounter()
        {
            s_allCounters.Remove(Name);
        }
        public string Name => m_name;

        /// <summary>
        /// An index outside 0 to numCounters - 1 throws IndexOutOfRangeException from the array.
        /// </summary>
        public int this[int i]
        {
            get { return m_counts[i]; }
            set { m_counts[i] = value; }
        }
        public void Reset()
        {
            Array.Clear(m_counts, 0, m_counts.Length);
        }
        public static void ListAll()
        {
            Console.WriteLine("Listing {0} counters:", s_allCounters.Count);
            foreach (ProfilingCounter pC in s_allCounters.Values)
            {
                Console.WriteLine(pC.Name);
            }
        }
        /// <summary>
        /// Looks up the exact registered name, which may include a suffix added at construction.
        /// </summary>
        public static void Show(string name)
        {
            Console.WriteLine("Showing detail for counter " + name + ":");
            ProfilingCounter c;
            if (s_allCounters.TryGetValue(name, out c))
            {
                Console.Write("Counts:");
                foreach (int i in c.m_counts)
                {
                    Console.Write(" " + i.ToString());
                }
                Console.WriteLine();
            }
            else
            {
                Console.WriteLine("Could not find counter.");
            }
        }
        public static void ShowAll()
        {
            Console.WriteLine("Showing {0} counters:", s_allCounters.Count);
            foreach (ProfilingCounter pC in s_allCounters.Values)
            {
                Console.Write(pC.Name + ":");
                foreach (int i in pC.m_counts)
                {
                    Console.Write(" " + i.ToString());
                }
                Console.WriteLine();
            }
        }
    }
}
