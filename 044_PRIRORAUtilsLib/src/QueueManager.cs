/*
 * Registry of live PcQueue instances for the whole process. Entries are keyed by the index each
 * queue receives in its constructor and are removed by the queue's consumer thread after disposal,
 * so callers can inspect every registered queue.
 */
using System.Collections.Generic;
using System.Linq;
namespace PRIRORA.UtilsLib
{
    public static class QueueManager
    {
        private static readonly Dictionary<int, QueueInfo> s_queues = new Dictionary<int, QueueInfo>();
        internal static void Add(int index, PcQueue queue)
        {
            lock (s_queues)
            {
                // A second Add with the same index is ignored, leaving the first registration in
                // place.
                if (!s_queues.ContainsKey(index))
                {
                    s_queues.Add(index, new QueueInfo { Queue = queue, QueueIndex = index });
                }
            }
        }
        internal static void Remove(int index)
        {
            lock (s_queues)
            {
                s_queues.Remove(index);
            }
        }
        public static List<QueueInfo> GetQueues()
        {
            lock (s_queues)
            {
                // Returns a copy made under the lock, so callers can iterate it while queues
                // register or unregister.
                return s_queues.Values.ToList();
            }
        }
        public class QueueInfo
        {
            public PcQueue Queue { get; set; }
            public int QueueIndex { get; set; }
        }
    }
}
