/*
 * Keeps a registry of threads keyed by ManagedThreadId, each entry holding a current and a
 * previous debug name. Threads join through Add, either a given Thread or the calling one. A timer
 * created with the type removes entries whose threads are no longer alive, every 10 seconds.
 * ThreadRegistered fires when the calling thread registers itself, and ThreadUnregistered fires
 * for each pruned entry, both outside the lock on s_threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PRIRORA.UtilsLib
{
    public static class ThreadManager
    {
        public class ThreadInfo
        {
            public Thread ManagedThread { get; set; }
            public string DebugName { get; set; }
            /// <summary>
            /// The previous DebugName, saved by ClearDebugName.
            /// </summary>
            public string LastDebugName { get; set; }
        }

        private static readonly Dictionary<int, ThreadInfo> s_threads = new Dictionary<int, ThreadInfo>();

        public static event EventHandler<ThreadInfo> ThreadRegistered;
        public static event EventHandler<ThreadInfo> ThreadUnregistered;

        /// <summary>
        /// Held in a static field so the timer stays referenced. It first fires 10 s after the type
        /// is initialized, then every 10 s on a pool thread.
        /// </summary>
        private static readonly Timer s_timer = new Timer(_ => RemoveStoppedThreads(), null, 10000, 10000);

        private static void RemoveStoppedThreads()
        {
            try
            {
                // The timer's pool thread registers itself here, which also raises
                // ThreadRegistered.
                AddAndSetDebugName("RemoveStoppedThreads");
                var removedThreads = new List<ThreadInfo>();
                lock (s_threads)
                {
                    // ToList snapshots the matches so entries can be removed from the dictionary
                    // while looping.
                    foreach (var pair in s_threads.Where(p => !p.Value.ManagedThread.IsAlive).ToList())
                    {
                        s_threads.Remove(pair.Key);
                        removedThreads.Add(pair.Value);
                    }
                }
                // Handlers run after the lock is released.
                foreach (var threadInfo in removedThreads)
                {
                    OnThreadUnregistered(threadInfo);
                }
            }
            catch (Exception)
            {
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
            finally
            {
                ClearDebugName();
            }
        }

        public static void Add(Thread thread)
        {
            lock (s_threads)
            {
                var id = thread.ManagedThreadId;
                // A thread that is already registered keeps its existing entry and name, and this
                // overload raises no event.
                if (!s_threads.ContainsKey(id))
                {
                    s_threads.Add(id, new ThreadInfo { ManagedThread = thread });
                }
            }
        }

        public static void Add(string debugName = null)
        {
            ThreadInfo info;
            lock (s_threads)
            {
                var id = Thread.CurrentThread.ManagedThreadId;
                // An existing entry has its DebugName overwritten; in both cases ThreadRegistered
                // is raised.
                if (!s_threads.TryGetValue(id, out info))
                {
                    info = new ThreadInfo { ManagedThread = Thread.CurrentThread, DebugName = debugName };
                    s_threads.Add(id, info);
                }
                else
                {
                    info.DebugName = debugName;
                }
            }
            if (info != null)
            {
                OnThreadRegistered(info);
            }
        }

        public static void AddAndSetDebugName(string debugName)
        {
            Add(debugName);
        }

        public static void ClearDebugName()
        {
            lock (s_threads)
            {
                var id = Thread.CurrentThread.ManagedThreadId;
                ThreadInfo info;
                if (s_threads.TryGetValue(id, out info))
                {
                    // A thread with no entry is left unregistered.
                    info.LastDebugName = info.DebugName;
                    info.DebugName = null;
                }
            }
        }

        public static List<ThreadInfo> GetThreads()
        {
            lock (s_threads)
            {
                // Returns a new list, but the ThreadInfo objects in it are the live entries.
                return s_threads.Values.ToList();
            }
        }

        private static void OnThreadRegistered(ThreadInfo threadInfo)
        {
            ThreadRegistered?.Invoke(null, threadInfo);
        }

        private static void OnThreadUnregistered(ThreadInfo threadInfo)
        {
            ThreadUnregistered?.Invoke(null, threadInfo);
        }
    }
}
