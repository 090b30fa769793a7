using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes.Enums.DawControl;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    /// <summary>
    /// Store information for plugins deleted by a user within a specified period of
    /// time since the most recent deletion.
    /// <para>By default this period is 5 seconds.</para>
    /// </summary>
    public class DeletedPluginCache
    {
        private readonly static SeverityTraceSource s_trace = new SeverityTraceSource("DeletedPluginCache", SourceLevels.Information);

        /// <summary>
        /// Gets the time of the latest deletion from the internal plugin collection.
        /// <para>Returns calculated result of Min.Value if there are no plugins in the collection.</para>
        /// </summary>
        public DateTime LastDeletionTime()
        {
            // An empty cache returns DateTime.MinValue, which the manager's expiry check always
            // treats as expired.
            if (m_deletedPlugins.Count > 0)
            {
                // The maximum tick count identifies the newest deletion. Find then returns an
                // entry with exactly that time, so ties give the same result.
                var maxTimeTicks = m_deletedPlugins.Max(d => d.DeletionTime.Ticks);
                return m_deletedPlugins
                    .Find(d => d.DeletionTime.Ticks == maxTimeTicks)
                    .DeletionTime;
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Called when a user deletes a plugin.
        /// <para>Stores data about the deleted plugin, and information about other plugins that are coincident or above
        /// the plugin in the VGUI or emulated VGUI, so that plugins that are instantiated as a result of a save action
        /// performed after the deletion can recover their previous samples and adhoc.</para>
        /// <para>Because of the possibility of cross-communication between profiles, we store the value of <see cref="DawPluginProxy.SessionId"/>
        /// along with the display position.</para>
        /// </summary>
        /// <param name="proxy"></param>
        /// <param name="dawPluginProxies"></param>
        public void StoreDeletedPluginDetails(DawPluginProxy proxy, IReadOnlyCollection<DawPluginProxy> dawPluginProxies)
        {
            // Uninitialised data can lead to lockup, so do not store.
            if (proxy.AllInitialParametersReceived)
            {
                // Generate lists of sibling UIDs, to allow positioning of the plugin *after* it has been
                // deleted from the plugin store.
                GetSiblingIds(proxy.DisplayPosition, dawPluginProxies, out List<int> lowerSiblingIds, out List<int> upperSiblingIds);
                // The DateTime.Now stamp drives expiry. The manager clears the whole cache once
                // the newest stamp is over five seconds old, so each new deletion extends the life
                // of every entry.
                var data = new DeletedPluginData(proxy, DateTime.Now, lowerSiblingIds, upperSiblingIds);

                // Check whether we already have stored this plugin
                if (m_deletedPlugins.Contains(data))
                {
                    // Equality ignores deletion time and siblings. A repeat with the same session
                    // ID, position, group ID and UID is rejected even if its neighbours have
                    // changed.
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"{nameof(StoreDeletedPluginDetails)}: cannot store plugin {proxy} twice.");
                    return;
                }

                // If the plugin has invalid data we do not store it.
                if (data.HasValidStoredData())
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0,
                        $"{nameof(StoreDeletedPluginDetails)}: storing data for {proxy.PluginRegularAndRegularity} ({data}).");
                    // Only entries with a positive position and session ID and a usable track name
                    // get here.
                    m_deletedPlugins.Add(data);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0,
                        $"{nameof(StoreDeletedPluginDetails)}: the plugin '{proxy}' has not got valid data for storing.");
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"{nameof(StoreDeletedPluginDetails)}: cannot store details of uninitialised plugin {proxy}");
            }
        }

        /// <summary>
        /// Finds the data in the internal collection corresponding to the specified <paramref name="proxy"/>.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        /// <returns>The corresponding data, or null if the plugin cannot be found.</returns>
        public DeletedPluginData FindDeletedPluginDataInCache(DawPluginProxy proxy)
        {
            // Builds a probe carrying just the equality fields. Its deletion time and sibling
            // lists play no part in the match.
            var data = new DeletedPluginData(proxy);
            var deletedData = m_deletedPlugins.Find(d => d.Equals(data));

            if (deletedData != null)
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, $"{nameof(FindDeletedPluginDataInCache)}: found deleted data {deletedData} for {proxy}");
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, $"{nameof(FindDeletedPluginDataInCache)}: no found data for {proxy}");
            }

            return deletedData;
        }


        /// <summary>
        /// Called by <see cref="DawPluginProxies"/> instance, this method removes any old data which has been used by
        /// plugins that have been discovered during a session file restoration process.
        /// </summary>
        public void CheckAndRemoveUsedEntries()
        {
            // Iterates over a copy because matching entries are removed from the list inside the
            // loop.
            foreach (var data in m_deletedPlugins.ToList())
            {
                // This data has been used to restore state data to a plugin: remove it to avoid it being
                // used by a newly-instantiated plugin after the session has concluded.
                if (data.UsedInRestore)
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, $"{nameof(CheckAndRemoveUsedEntries)}: removing restored data {data}");
                    RemoveDeletedPluginDataFromCache(data);
                }
                // This data has not been used to restore state data to a plugin: mark it as used, to avoid it being
                // used by a newly-instantiated plugin during a *different* session restoration.
                else if (data.IsNewlyCreated)
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, $"{nameof(CheckAndRemoveUsedEntries)}: setting {nameof(data.IsNewlyCreated)} flag to false on data {data}");
                    // After this, an unused entry is neither new nor used, so later checks leave
                    // it alone until the whole cache expires.
                    data.IsNewlyCreated = false;
                }
            }
        }

        public bool RemoveDeletedPluginDataFromCache(DeletedPluginData data)
        {
            if (m_deletedPlugins.Contains(data))
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, $"{nameof(RemoveDeletedPluginDataFromCache)}: removing data {data} from cache.");
                // Remove uses the same equality as Contains, so it drops the first entry matching
                // on session ID, position, group ID and UID.
                return m_deletedPlugins.Remove(data);
            }

            return false;
        }

        public void Clear()
        {
            m_deletedPlugins.Clear();
        }

        public void Show(String preamble)
        {
            foreach (var deletedPlugin in m_deletedPlugins)
            {
                System.Console.WriteLine($"{preamble}{deletedPlugin}");
            }
        }

        /// <summary>
        /// Splits the remaining plugins around the deleted position. A plugin at exactly that
        /// position goes into neither list.
        /// </summary>
        private void GetSiblingIds(int deletedDisplayPos,
            IReadOnlyCollection<DawPluginProxy> remainingPlugins,
            out List<int> lowerSiblingUids, out List<int> upperSiblingUids)
        {
            lowerSiblingUids = new List<int>();
            upperSiblingUids = new List<int>();

            // Ascending order makes the upper list nearest-first. The final reversal makes the
            // lower list nearest-first as well.
            var orderedList = remainingPlugins.OrderBy(p => p.DisplayPosition);


            foreach (var plugin in orderedList)
            {
                if (plugin.DisplayPosition < deletedDisplayPos)
                {
                    lowerSiblingUids.Add(plugin.PluginUniqueId);
                }

                if (plugin.DisplayPosition > deletedDisplayPos)
                {
                    upperSiblingUids.Add(plugin.PluginUniqueId);
                }
            }

            // We need the lower siblings to be in reverse order.
            lowerSiblingUids.Reverse();
        }


        private readonly List<DeletedPluginData> m_deletedPlugins = new List<DeletedPluginData>();
    }


    /// <summary>
    /// Manages the <see cref="DeletedPluginCache"/> instances that are created for use by control surfaces
    /// with particular combinations of host and plugin type.
    /// </summary>
    public class DeletedPluginCacheManager : Singleton<DeletedPluginCacheManager>
    {
        private const int NumSecondsTimeout = 5;

        /// <summary>
        /// Caches are shared per host and plugin type pair. The lock keeps creation and the expiry
        /// check atomic across threads.
        /// </summary>
        internal DeletedPluginCache GetCache(HostInfo hostInfo)
        {
            lock (this.m_cachesByHost)
            {
                // Tuple compares by value, so equal host and type pairs always reach the same
                // cache.
                var key = new Tuple<PluginHost, HostedPluginType>(hostInfo.Host, hostInfo.PluginType);

                if (! m_cachesByHost.TryGetValue(key, out var cache))
                {
                    cache = new DeletedPluginCache();
                    m_cachesByHost.Add(key, cache);
                }
                // Check whether the cache is too old after plugin deletion to remain valid.
                CheckCacheValidity(cache);
                return cache;
            }
        }

        private static void CheckCacheValidity(DeletedPluginCache cache)
        {
            // Expiry happens only here, on lookup. A newest deletion 6 seconds old clears the
            // cache; one 4 seconds old keeps it.
            if (cache.LastDeletionTime().AddSeconds(NumSecondsTimeout) < DateTime.Now )
            {
                cache.Clear();
            }
        }

        private readonly Dictionary<Tuple<PluginHost, HostedPluginType>, DeletedPluginCache> m_cachesByHost =
            new Dictionary<Tuple<PluginHost, HostedPluginType>, DeletedPluginCache>();
    }

}
