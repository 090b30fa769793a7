/*
 * SessionData holds one manager's session state: session id, expected plugin count, mode, a
 * deleted-plugin cache, a multi-mono manager and caches of issued group-sense and plugin unique
 * ids. SessionDataCache is a process-wide singleton that holds a SessionData per host and plugin
 * type for about ten seconds. A session that comes back with the same id and plugin count can take
 * that data back, once. Every access to its dictionary, including the timer purge, runs under a
 * single lock.
 */
using System;
using System.Diagnostics;
using PRIRORA.Severity;
using System.Threading;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public class SessionData
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SessionData", SourceLevels.Information);

        internal DeletedPluginCache DeletedPluginCache { get; } = new DeletedPluginCache();
        internal MultiMonoManager TheMultiMonoManager { get; } = new MultiMonoManager();

        internal int CurrentSessionId { get; set; }
        internal int ExpectedPluginsInSession { get; set; }
        internal bool SessionDataRestoredFromCache { get; set; }
        internal void SetDebugPrefix(string name) { DebugPrefix = name; }

        /// <summary>
        /// True only for ids present in the group-sense cache, that is, ids handed out or recorded
        /// there since the last ClearIdCaches.
        /// </summary>
        internal bool IsValidSentGroupSenseValue(int groupSenseValue) { return m_groupSenseIdCache.IdExists(groupSenseValue); }
        /// <summary>
        /// Random.Next excludes its upper bound, so ids fall in 1..8388606. Zero and -1, the values
        /// IsAtDefaultValue treats as default, are never produced, and repeats are not checked for.
        /// </summary>
        internal int GetNewSessionId() { return m_sessionIdGenerator.Next(1, IntParamEx.RandomIdMaxVal); }
        internal int GetNewGroupSenseId() { return m_groupSenseIdCache.GetNewId(); }
        internal int GetNewUniqueId() { return m_pluginUniqueIdCache.GetNewId(); }

        /// <summary>
        /// Resets both id caches; the session id, the expected plugin count and the other caches
        /// are left unchanged.
        /// </summary>
        internal void ClearIdCaches()
        {
            m_groupSenseIdCache.Clear();
            m_pluginUniqueIdCache.Clear();
        }

        internal Mode CurMode { get; private set; }
        internal string DebugPrefix { get; private set; }
        public void SetSessionMode(Mode newMode)
        {
            if (newMode != CurMode)
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, $"SetSessionMode {DebugPrefix} setting mode from {CurMode} to {newMode}");
                CurMode = newMode;
            }
        }

        /// <summary>
        /// Group-sense ids are bounded by 65535 and unique ids by RandomIdMaxVal.
        /// </summary>
        private readonly RandomIdCache m_groupSenseIdCache = new RandomIdCache(65535, s_trace);
        private readonly RandomIdCache m_pluginUniqueIdCache = new RandomIdCache(IntParamEx.RandomIdMaxVal, s_trace);
        private readonly Random m_sessionIdGenerator = new Random();

        /// <summary>
        /// Records an id received from elsewhere. It returns true only when the id was new, so
        /// false means a duplicate is already known.
        /// </summary>
        internal bool AddUniqueIdIfNotExisting(int pluginUniqueId)
        {
            if (m_pluginUniqueIdCache.IdExists(pluginUniqueId) == false)
            {
                m_pluginUniqueIdCache.AddExistingId(pluginUniqueId);
                return true;
            }

            return false;
        }

        public void Show(string preamble)
        {
            Console.WriteLine($"{preamble}Deleted Plugin Cache:");
            DeletedPluginCache.Show($"  {preamble}");
            Console.WriteLine($"{preamble}Multi Mono Manager:");
            TheMultiMonoManager.Show($"{preamble}  ");
            Console.WriteLine($"{preamble}Group Sense ID Cache:");
            Console.WriteLine($"[{m_groupSenseIdCache}]");
        }
    }

    public class SessionDataCache : Singleton<SessionDataCache>
    {
        public const int CacheTimeLimitMs = 10000;

        private readonly System.Threading.Timer m_timer;
        private readonly System.Collections.Generic.Dictionary<string, SessionDataCacheEntry> m_cachedSessionData = new System.Collections.Generic.Dictionary<string, SessionDataCacheEntry>();
        private readonly object m_lock = new object();

        /// <summary>
        /// Created without a due time, so the timer does not fire until CacheSessionData sets one.
        /// </summary>
        public SessionDataCache()
        {
            m_timer = new Timer(Callback);
        }

        /// <summary>
        /// Replaces any entry for the same host and type. Each call re-arms the one-shot timer ten
        /// seconds from now, so a single timer serves every entry. For example, with entries cached
        /// at 0 s and 5 s, the timer fires at 15 s and removes both, which are then 15 s and 10 s
        /// old.
        /// </summary>
        public void CacheSessionData(SessionData data, PRIRORA.NetworkTypes.Enums.DawControl.PluginHost host, HostedPluginType pluginType)
        {
            lock (m_lock)
            {
                string key = GetSessionDataKey(host, pluginType);
                if (m_cachedSessionData.ContainsKey(GetSessionDataKey(host, pluginType)))
                {
                    m_cachedSessionData.Remove(key);
                }
                m_cachedSessionData.Add(key, new SessionDataCacheEntry() { Data = data, TimeOfCaching = DateTime.Now });
                m_timer.Change(CacheTimeLimitMs, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Hands data back, and removes it, only when both the session id and the plugin count
        /// match. A mismatch leaves the entry for the timer to purge, and a second call with the
        /// same key returns null.
        /// </summary>
        public SessionData GetAnyRecentlyCachedSessionData(PRIRORA.NetworkTypes.Enums.DawControl.PluginHost host, HostedPluginType pluginType, int sessionId, int numPlugins)
        {
            lock (m_lock)
            {
                string key = GetSessionDataKey(host, pluginType);
                if (m_cachedSessionData.TryGetValue(key, out SessionDataCacheEntry entry))
                {
                    if ((entry.Data.CurrentSessionId == sessionId) && (entry.Data.ExpectedPluginsInSession == numPlugins))
                    {
                        m_cachedSessionData.Remove(key);
                        return entry.Data;
                    }
                }
                return null;
            }
        }

        private void Callback(object state)
        {
            lock (m_lock)
            {
                // Iterates over a copy of the keys because removing from a Dictionary while
                // enumerating it throws.
                foreach (string key in new System.Collections.Generic.List<string>(m_cachedSessionData.Keys))
                {
                    if (m_cachedSessionData.TryGetValue(key, out SessionDataCacheEntry entry))
                    {
                        // Removes only entries at least CacheTimeLimitMs old; younger entries
                        // stay.
                        if ((DateTime.Now - entry.TimeOfCaching).TotalMilliseconds >= CacheTimeLimitMs)
                        {
                            m_cachedSessionData.Remove(key);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the key from each value's string form joined by a dot, so host and plugin type
        /// together pick one entry.
        /// </summary>
        private string GetSessionDataKey(PRIRORA.NetworkTypes.Enums.DawControl.PluginHost host, HostedPluginType pluginType)
        {
            return string.Format("{0}.{1}", host, pluginType);
        }

        private class SessionDataCacheEntry
        {
            public SessionData Data { get; set; }
            public DateTime TimeOfCaching { get; set; }
        }
    }
}
