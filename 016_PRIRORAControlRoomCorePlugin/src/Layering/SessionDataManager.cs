/*
 * Keeps the set of hosted plugin proxies for one host and plugin type, keyed by
 * RegularAndRegularity, and steers the session mode held in SessionData. As each plugin arrives,
 * ValidateNewPluginSessionParameters checks its session ID, unique ID, session count and group
 * against the current session, possibly first swapping in session data cached from an earlier
 * instance. Removals record the plugin in a deleted-plugin cache so that a reconnecting plugin can
 * get back its duplicate, invalid or restored state. UpdateSessionDataIfChanged sends a fresh
 * session ID and count to every plugin when the set changed or is inconsistent. Multi-mono pairing
 * is handed to the MultiMonoManager owned by the session data.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.DisplayUtils.DisplayStrings;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums.DawControl;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public class SessionDataManager
    {
        public const int WatchdogTimerDefaultDueTimeMs = 2000;

        /// <summary>
        /// Shared by all instances; at the Information level the Verbose events below are filtered
        /// out unless the source level is changed.
        /// </summary>
        private static readonly SeverityTraceSource trace = new SeverityTraceSource(
            nameof(SessionDataManager),
            SourceLevels.Information);


        /// <summary>
        /// This time and the delta below feed only trace messages and Show output; no decision
        /// depends on them.
        /// </summary>
        private DateTime m_lastPluginAdditionTime;
        private double m_lastPluginAdditionTimeDeltaMs;
        /// <summary>
        /// Raised by SetSessionDataChangedFlag and cleared by UpdateSessionDataIfChanged, which
        /// then reissues the session values.
        /// </summary>
        private bool m_sessionDataChanged;
        private readonly bool m_dawTrackOrderingAvailable;
        private bool m_usingDawTrackOrdering;
        /// <summary>
        /// Not readonly, because ValidateNewPluginSessionParameters can replace it with a cached
        /// instance, and later calls then work on that instance's IDs and caches.
        /// </summary>
        private SessionData m_sessionData;

        private readonly HostedPluginType m_pluginType;

        /// <summary>
        /// Holds at most one proxy per key; AddPluginProxy refuses a second proxy for a key that is
        /// already present.
        /// </summary>
        private Dictionary<RegularAndRegularity, PluginProxy> PluginsByRegularRegularity { get; }

        public event EventHandler UsingDawTrackOrderingChanged;

        public SessionDataManager(bool dawTrackOrderingAvailable, PluginHost dawHostType,
            HostedPluginType pluginType, int dawHostRegular)
        {
            m_dawTrackOrderingAvailable = dawTrackOrderingAvailable;
            Host = dawHostType;
            m_pluginType = pluginType;
            PluginsByRegularRegularity = new Dictionary<RegularAndRegularity, PluginProxy>();

            // Tags every trace line from this manager and its session data, combining an
            // abbreviation of the plugin type with the host regular.
            DebugPrefix =
                $"{pluginType.ToString().Abbreviate(2)}-{dawHostRegular}";

            m_sessionData = new SessionData();
            m_sessionData.SetDebugPrefix(DebugPrefix);
        }

        internal string DebugPrefix { get; }

        internal Mode CurMode => m_sessionData.CurMode;
        internal PluginHost Host { get; }

        internal IReadOnlyCollection<PluginProxy> AllPlugins => PluginsByRegularRegularity.Values;

        /// <summary>
        /// Builds a new list on each access, so callers get a snapshot rather than a live view.
        /// </summary>
        internal IReadOnlyCollection<PluginProxy> AllVisiblePlugins =>
            AllPlugins.Where(p => !p.IsHiddenFromUi).ToList();

        internal MultiMonoManager TheMultiMonoManager => m_sessionData.TheMultiMonoManager;

        internal PluginProxy GetPluginProxy(RegularAndRegularity regularAndRegularity)
        {
            return PluginsByRegularRegularity.TryGetValue(regularAndRegularity, out var item)
                ? item
                : null;
        }

        /// <summary>
        /// Returns false and keeps the existing proxy when the key is already registered. On
        /// success the gap since the previous addition is logged; for plugins added at 100 ms and
        /// 350 ms the delta is 250 ms.
        /// </summary>
        internal bool AddPluginProxy(RegularAndRegularity regularAndRegularity, PluginProxy proxy)
        {
            if (!PluginsByRegularRegularity.TryGetValue(regularAndRegularity, out _))
            {
                PluginsByRegularRegularity.Add(regularAndRegularity, proxy);
                DateTime now = DateTime.Now;

                // A count of one means this is the only plugin, so any stored previous time
                // belongs to an earlier set and the delta is reported as 0.
                if (PluginsByRegularRegularity.Count == 1)
                {
                    m_lastPluginAdditionTimeDeltaMs = 0;
                }
                else
                {
                    m_lastPluginAdditionTimeDeltaMs = (now - m_lastPluginAdditionTime).TotalMilliseconds;
                }

                trace.TraceEvent(TraceEventType.Verbose, 0,
                    $"AddPluginProxy {DebugPrefix} called with {regularAndRegularity}. Delta was {m_lastPluginAdditionTimeDeltaMs} ms.");
                m_lastPluginAdditionTime = DateTime.Now;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes the proxy from the map and from its multi-mono group, and switches a building
        /// session into DeletePlugins. The plugin's details go into the deleted-plugin cache so
        /// that PluginWasPreviouslyDeleted can recognise it if it reconnects.
        /// </summary>
        internal bool RemovePluginProxy(RegularAndRegularity regularAndRegularity)
        {
            if (PluginsByRegularRegularity.TryGetValue(regularAndRegularity, out PluginProxy caughtPlugin))
            {
                trace.TraceEvent(TraceEventType.Information, 0,
                    $"RemovePluginProxy {DebugPrefix} called with {regularAndRegularity}.");
                PluginsByRegularRegularity.Remove(regularAndRegularity);
                m_sessionData.TheMultiMonoManager.RemovePluginFromGroup(caughtPlugin);

                if (CurMode == Mode.SessionBuild)
                {
                    // The session data has changed, so the Idents will probably need to be changed
                    m_sessionData.SetSessionMode(Mode.DeletePlugins);
                }

                m_sessionData.DeletedPluginCache.StoreDeletedPluginDetails(caughtPlugin);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Zeroing the session ID and expected count makes the next arriving plugin take the
        /// CurrentSessionId == 0 path in ValidateNewPluginSessionParameters, starting a fresh
        /// session.
        /// </summary>
        private void ClearSessionData()
        {
            m_sessionData.CurrentSessionId = 0;
            m_sessionData.ExpectedPluginsInSession = 0;
            m_sessionData.ClearIdCaches();
            UsingDawTrackOrdering = false;
            m_sessionData.TheMultiMonoManager.ClearCache();
        }

        internal int GetNewGroupSenseId()
        {
            return m_sessionData.GetNewGroupSenseId();
        }

        /// <summary>
        /// Only switches DAW ordering on; it is switched off again only by ClearSessionData.
        /// </summary>
        internal void CheckForDawTrackOrderingSetOnPlugin(PluginProxy plugin)
        {
            if (plugin.UsingDawTrackOrdering)
            {
                UsingDawTrackOrdering = true;
            }
        }

        /// <summary>
        /// Applies only to Pro Tools. It pairs a new ungrouped MonoFrom6Bus plugin with an existing
        /// plugin whose session data and track name match.
        /// </summary>
        private void CheckForSessionRebuiltWithMultiMonos(PluginProxy newPlugin)
        {
            // This handles the case where a multi-mono session is rebuilt but there was a duplicate track name
            // (Ident) present. All plugins will be present, but the duplicate(s) will be tagged as such.
            if (Host == PluginHost.ProTools)
            {
                PluginProxy duplicatePlugin = GetPreExistingDuplicate(newPlugin);

                if ((duplicatePlugin != null) &&
                    (duplicatePlugin.TrackName == newPlugin.TrackName) &&
                    (newPlugin.GroupId == 0) &&
                    (newPlugin.OutputFormat == PluginWrapperFormat.MonoFrom6Bus))
                {
                    int id = m_sessionData.TheMultiMonoManager.GroupNewPlugins(duplicatePlugin, newPlugin);
                    trace.TraceEvent(TraceEventType.Verbose, 0,
                        $"CheckForSessionRebuiltWithMultiMonos {DebugPrefix} adding {newPlugin} and {duplicatePlugin} to group {id}");
                }
            }
        }

        /// <summary>
        /// When a load is in progress without DAW ordering and any plugin reports default initial
        /// values, the load is cut short by forcing SessionBuild. The caller learns of it through
        /// the true result.
        /// </summary>
        internal bool PluginsHaveNonSessionValuesInSessionLoad()
        {
            // This detects the case where an external controller has been active while a session was being loaded
            if ((CurMode == Mode.SessionLoadInProgress) &&
                (!UsingDawTrackOrdering))
            {
                if (AllPlugins.Any(plug => (plug.InitStatus == PluginInitStatus.InitialisedWithDefaultValues)))
                {
                    // So hurry it up a bit...
                    m_sessionData.SetSessionMode(Mode.SessionBuild);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Main entry for each arriving plugin; the branch taken depends on whether a session ID is
        /// known and on the current mode.
        /// </summary>
        internal void ValidateNewPluginSessionParameters(PluginProxy proxy)
        {
            trace.TraceEvent(TraceEventType.Verbose, 0,
                $"ValidateNewPluginSessionParameters {DebugPrefix} called with {proxy} mode {CurMode}");

            // A session ID of 0 means no session has been established yet, either at start or
            // after ClearSessionData.
            if (m_sessionData.CurrentSessionId == 0)
            {
                // New or imminent plugin(s) have arrived, but our session data is out of date. Check if there is an existing
                // set of data which might be appropriate for re-use
                SessionData recentSessionData =
                    Singleton<SessionDataCache>.Instance.GetAnyRecentlyCachedSessionData(
                        Host, m_pluginType, proxy.SessionId, proxy.SessionCount);

                if (recentSessionData != null)
                {
                    trace.TraceEvent(TraceEventType.Information, 0,
                        $"{DebugPrefix} Re-using a previous session data instance with id {recentSessionData.CurrentSessionId} as the plugins have returned within 10000ms");

                    m_sessionData = recentSessionData;
                }
            }

            // While no session exists or a load is still running, the plugin's stored values are
            // adopted or checked. The first plugin with a session ID sets it; mismatched values
            // move the mode to SessionLoadError.
            if ((m_sessionData.CurrentSessionId == 0) || (CurMode == Mode.SessionLoadInProgress))
            {
                // Look for IDs
                ValidateNewPluginSessionId(proxy);
                ValidateNewPluginUniqueId(proxy);
                ValidatePluginSessionCountAndGroup(proxy);
                CheckForSessionRebuiltWithMultiMonos(proxy);
            }
            else if (CurMode == Mode.SessionBuild)
            {
                // During a build, a plugin whose session data copies an existing one is marked as
                // a duplicate and given a fresh unique ID. Otherwise it is checked against the
                // deleted-plugin cache, then for a session ID that differs from the registered
                // plugins.
                PluginProxy duplicatePlugin = GetPreExistingDuplicate(proxy);

                if (duplicatePlugin != null)
                {
                    proxy.MarkAsDuplicate();
                    proxy.SendIntParamValueToPlugin(IntParam.UniqueId, m_sessionData.GetNewUniqueId());
                }
                else if (PluginWasPreviouslyDeleted(proxy))
                {
                    trace.TraceEvent(TraceEventType.Verbose, 0,
                        $"ValidateNewPluginSessionParameters {DebugPrefix}: reactivated plugin {proxy} found");
                }
                else if (PluginHasUnknownSessionId(proxy))
                {
                    trace.TraceEvent(TraceEventType.Error, 0,
                        $"ValidateNewPluginSessionParameters {DebugPrefix}: the session ID of {proxy} is unknown.");
                    proxy.MarkAsInvalidSessionData();
                }
            }
            else if ((CurMode == Mode.DeletePlugins) &&
                     (PluginWasPreviouslyDeleted(proxy)))
            {
                // Plugin may have been deleted but has not timed out yet (a trivial network issue). If this is the same
                // plugin, mark it as not duplicate (but it still may be)
                trace.TraceEvent(TraceEventType.Verbose, 0,
                    $"ValidateNewPluginSessionParameters {DebugPrefix}: recently deleted plugin {proxy} has reconnected.");
            }

            // A plugin carrying a saved group ID rejoins its multi-mono group unless it has been
            // marked as holding invalid data.
            if (proxy.GroupId > 0)
            {
                if (!proxy.HasInvalidData)
                {
                    m_sessionData.TheMultiMonoManager.AddSessionSavedPluginToGroup(proxy);
                }
            }
        }

        /// <summary>
        /// Looks the plugin up in the deleted-plugin cache. An earlier duplicate or invalid flag is
        /// copied onto the new proxy; otherwise the proxy is marked restored and a matching
        /// multi-mono leg is searched for. Returns true when a cache entry was found.
        /// </summary>
        internal bool PluginWasPreviouslyDeleted(PluginProxy plugin)
        {
            DeletedPluginData foundPlugin = m_sessionData.DeletedPluginCache.FindDeletedPluginDataIfExisting(plugin);

            if (foundPlugin != null)
            {
                trace.TraceEvent(TraceEventType.Information, 0,
                    $"PluginWasPreviouslyDeleted {DebugPrefix}: ({CurMode}) {plugin} was a plugin deleted {(DateTime.Now - foundPlugin.DeletionTime).TotalMilliseconds}ms ago.");

                if (foundPlugin.IsDuplicate)
                {
                    plugin.MarkAsDuplicate();
                }
                else if (foundPlugin.HasInvalidSessionData)
                {
                    plugin.MarkAsInvalidSessionData();
                }
                else
                {
                    plugin.SetIsRestoredPluginState(true);

                    // This is likely to be a mono plugin (channel2 in a pair) which is being
                    // restored after a session load. There will already be a client with the
                    // same ident, GUI position and group sense, though with group ID = 0.
                    CheckForRebuiltMultiMonoInsertSlot(plugin);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Pairs an ungrouped MonoFrom6Bus plugin with the first other ungrouped plugin that has
        /// the same GUI position, track name and group sense.
        /// </summary>
        private void CheckForRebuiltMultiMonoInsertSlot(PluginProxy plugin)
        {
            if ((plugin.GroupId == 0) &&
                (plugin.OutputFormat == PluginWrapperFormat.MonoFrom6Bus))
            {
                // Look for a match
                PluginProxy existingClient = AllPlugins.FirstOrDefault(p => (p != plugin) && (p.GuiPosition == plugin.GuiPosition) &&
                                                                            (p.TrackName == plugin.TrackName) &&
                                                                            (p.GroupSense == plugin.GroupSense) &&
                                                                            (p.GroupId == 0));

                if (existingClient != null)
                {
                    trace.TraceEvent(TraceEventType.Information, 0,
                        $"CheckForRebuiltMultiMonoInsertSlot {DebugPrefix}, found existing multi-mono leg {existingClient}");
                    m_sessionData.TheMultiMonoManager.GroupNewPlugins(existingClient, plugin);
                }
            }
        }

        /// <summary>
        /// Session IDs of 0 or below count as absent and are only logged. The first positive ID is
        /// adopted and starts SessionLoadInProgress. With a current ID of 17, a plugin reporting 17
        /// is accepted and one reporting 18 moves the mode to SessionLoadError.
        /// </summary>
        internal void ValidateNewPluginSessionId(PluginProxy plugin)
        {
            if (plugin.SessionId > 0)
            {
                if (m_sessionData.CurrentSessionId == 0)
                {
                    m_sessionData.CurrentSessionId = plugin.SessionId;
                    trace.TraceEvent(TraceEventType.Information, 0,
                        $"ValidateNewPluginSessionId {DebugPrefix} setting session ID from plugin {plugin}");
                    m_sessionData.SetSessionMode(Mode.SessionLoadInProgress);
                }
                else if (plugin.SessionId == m_sessionData.CurrentSessionId)
                {
                    trace.TraceEvent(TraceEventType.Information, 0,
                        $"ValidateNewPluginSessionId {DebugPrefix} plugin {plugin} has valid session ID");
                }
                else
                {
                    trace.TraceEvent(TraceEventType.Error, 0,
                        $"ValidateNewPluginSessionId {DebugPrefix} Bad session Id for {plugin}");
                    m_sessionData.SetSessionMode(Mode.SessionLoadError);
                }
            }
            else
            {
                trace.TraceEvent(TraceEventType.Information, 0,
                    $"ValidateNewPluginSessionId {DebugPrefix} plugin {plugin} has no session ID");
            }
        }

        /// <summary>
        /// A duplicate or missing unique ID is only logged here. The consistency check in
        /// UpdateSessionDataIfChanged decides whether new IDs are sent.
        /// </summary>
        internal void ValidateNewPluginUniqueId(PluginProxy plugin)
        {
            if (plugin.PluginUniqueId > 0)
            {
                if (!m_sessionData.AddUniqueIdIfNotExisting(plugin.PluginUniqueId))
                {
                    trace.TraceEvent(TraceEventType.Warning, 0,
                        $"ValidateNewPluginUniqueId {DebugPrefix} plugin {plugin} has duplicate UID.");
                }
            }
            else
            {
                trace.TraceEvent(TraceEventType.Warning, 0,
                    $"ValidateNewPluginUniqueId {DebugPrefix} plugin {plugin} has no UID.");
            }
        }

        /// <summary>
        /// Mirrors the session ID check for the plugin count. The first positive count sets the
        /// expected number; with 8 expected, a plugin reporting 7 moves the mode to
        /// SessionLoadError.
        /// </summary>
        internal void ValidatePluginSessionCountAndGroup(PluginProxy plugin)
        {
            if (plugin.SessionCount > 0)
            {
                if (m_sessionData.ExpectedPluginsInSession == 0)
                {
                    trace.TraceEvent(TraceEventType.Information, 0,
                        $"ValidatePluginSessionCountAndGroup {DebugPrefix} setting count from plugin {plugin}");
                    m_sessionData.ExpectedPluginsInSession = plugin.SessionCount;
                }
                else if (m_sessionData.ExpectedPluginsInSession == plugin.SessionCount)
                {
                    trace.TraceEvent(TraceEventType.Information, 0,
                        $"ValidatePluginSessionCountAndGroup {DebugPrefix} plugin {plugin} has valid session count {plugin.SessionCount}");
                }
                else
                {
                    trace.TraceEvent(TraceEventType.Error, 0,
                        $"ValidatePluginSessionCountAndGroup {DebugPrefix} Bad session count for {plugin}");
                    m_sessionData.SetSessionMode(Mode.SessionLoadError);
                }
            }
            else
            {
                trace.TraceEvent(TraceEventType.Information, 0,
                    $"ValidatePluginSessionCountAndGroup {DebugPrefix} plugin {plugin} has no session count");
            }
        }

        /// <summary>
        /// Returns the first other plugin, not flagged invalid, whose session data matches the new
        /// one. With several matches, the dictionary's enumeration order decides which one is
        /// returned.
        /// </summary>
        private PluginProxy GetPreExistingDuplicate(PluginProxy newPlugin)
        {
            foreach (PluginProxy existingPlugin in AllPlugins)
            {
                if (!existingPlugin.Equals(newPlugin) &&
                    !existingPlugin.HasInvalidData &&
                    PluginProxyEx.SessionDataMatches(existingPlugin, newPlugin))
                {
                    trace.TraceEvent(TraceEventType.Warning, 0,
                        $"GetPreExistingDuplicate {DebugPrefix}: the session data of {newPlugin} is a duplicate of {existingPlugin}");
                    return existingPlugin;
                }
            }

            return null;
        }

        private bool PluginHasUnknownSessionId(PluginProxy proxy)
        {
            // True when any registered plugin has a session ID different from the given plugin's.
            return AllPlugins.Any(p => p.SessionId != proxy.SessionId);
        }

        /// <summary>
        /// If the proxy's group sense is a value this session sent out, it is paired with the
        /// plugin that was sent that value and has the same track name. Otherwise it is paired with
        /// every other plugin of the same track name and group sense, so several GroupNewPlugins
        /// calls can follow.
        /// </summary>
        public void CheckForMultiMonoGroupSenseMatch(PluginProxy proxy)
        {
            int proxyGroupSense = proxy.GroupSense;

            if (m_sessionData.IsValidSentGroupSenseValue(proxyGroupSense))
            {
                PluginProxy matchPlugin = AllPlugins.FirstOrDefault(p =>
                    (p.GroupSenseSendValue == proxyGroupSense) &&
                    (p.TrackName == proxy.TrackName));

                if (matchPlugin != null)
                {
                    m_sessionData.TheMultiMonoManager.GroupNewPlugins(matchPlugin, proxy);
                }
                else
                {
                    foreach (PluginProxy potentialMatch in AllPlugins.Where(p =>
                                 (p.TrackName == proxy.TrackName) &&
                                 (p.GroupSense == proxyGroupSense) &&
                                 (p != proxy)))
                    {
                        trace.TraceEvent(TraceEventType.Verbose, 0,
                            $"CheckForMultiMonoGroupSenseMatch {DebugPrefix} attempting to add {potentialMatch} and {proxy} to a MM group.");
                        m_sessionData.TheMultiMonoManager.GroupNewPlugins(potentialMatch, proxy);
                    }
                }
            }
        }

        public void HandleMultiMonoParameterChange(PluginProxy proxy)
        {
            m_sessionData.TheMultiMonoManager.HandleMultiMonoParameterChange(proxy);
        }

        /// <summary>
        /// Only an idle session is moved into SessionBuild; every other mode is left as it is.
        /// </summary>
        internal void StartSessionBuildIfIdle()
        {
            if (CurMode == Mode.Idle)
            {
                trace.TraceEvent(TraceEventType.Information, 0,
                    $"StartSessionBuildIfIdle {DebugPrefix} got {AllPlugins.Count} sessionID {m_sessionData.CurrentSessionId}");
                m_sessionData.SetSessionMode(Mode.SessionBuild);
            }
        }

        /// <summary>
        /// Renumbering applies only in deletion mode, with plugins still present and DAW track
        /// ordering not in use.
        /// </summary>
        internal bool RenumberAfterDeletionNeeded()
        {
            return (CurMode == Mode.DeletePlugins) &&
                   (AllPlugins.Count > 0) &&
                   (!UsingDawTrackOrdering);
        }

        /// <summary>
        /// If plugins remain, building resumes; if none remain, the mode goes to Idle and the
        /// session values are cleared so that the next arrival starts a new session.
        /// </summary>
        internal void LeaveDeletionMode()
        {
            if (CurMode == Mode.DeletePlugins)
            {
                trace.TraceEvent(TraceEventType.Information, 0,
                    $"LeaveDeletionMode {DebugPrefix} got {AllPlugins.Count} sessionID {m_sessionData.CurrentSessionId}");

                if (AllPlugins.Count > 0)
                {
                    m_sessionData.SetSessionMode(Mode.SessionBuild);
                }
                else
                {
                    m_sessionData.SetSessionMode(Mode.Idle);
                    ClearSessionData();
                }
            }
        }

        /// <summary>
        /// The load completes only when the number of plugins equals the expected count, every
        /// plugin carries the current session ID and count, and every plugin has a position above
        /// 0. With 4 expected and 3 present, the mode stays SessionLoadInProgress.
        /// </summary>
        internal void CheckForEndOfSessionLoad()
        {
            if (CurMode == Mode.SessionLoadInProgress)
            {
                trace.TraceEvent(TraceEventType.Information, 0,
                    $"CheckForEndOfSessionLoad {DebugPrefix}: Expected Count = {m_sessionData.ExpectedPluginsInSession}. Current counts All:{AllPlugins.Count} Visible:{AllVisiblePlugins.Count}");

                if ((AllPlugins.Count == m_sessionData.ExpectedPluginsInSession) &&
                    (AllPlugins.All(p => p.SessionId == m_sessionData.CurrentSessionId)) &&
                    (AllPlugins.All(p => p.SessionCount == m_sessionData.ExpectedPluginsInSession)))
                {
                    // We probably have a full set. Now check we have valid position numbers, as we need these for UID allocation
                    if (AllPlugins.All(p => (p.CurrentPosition() > 0)))
                    {
                        m_sessionData.SetSessionMode(Mode.SessionLoadComplete);
                    }
                }
            }
        }

        /// <summary>
        /// Only logs how long ago the last plugin arrived; no state changes.
        /// </summary>
        internal void UpdateSessionLoadStatistics()
        {
            if (CurMode == Mode.SessionLoadInProgress)
            {
                trace.TraceEvent(TraceEventType.Warning, 0,
                    $"UpdateSessionLoadStatistics {DebugPrefix}: last addition was {(DateTime.Now - m_lastPluginAdditionTime).TotalMilliseconds} ms ago. Waiting for further plugins");
            }
        }

        /// <summary>
        /// An empty set counts as consistent. Plugins present while the session ID or expected
        /// count is still 0 count as inconsistent.
        /// </summary>
        public bool SessionDataIsConsistent()
        {
            if (AllPlugins.Count == 0)
            {
                return true;
            }

            if ((m_sessionData.CurrentSessionId == 0) || (m_sessionData.ExpectedPluginsInSession == 0))
            {
                if (AllPlugins.Count > 0)
                {
                    return false;
                }
            }

            bool isConsistent =
                PluginProxyEx.PluginsHaveCorrectSessionValues(AllPlugins, m_sessionData.CurrentSessionId,
                    m_sessionData.ExpectedPluginsInSession) &&
                PluginProxyEx.PluginsHaveValidUniqueIds(AllPlugins) &&
                PluginProxyEx.PluginsHaveValidData(AllPlugins);

            if (!isConsistent)
            {
                trace.TraceEvent(TraceEventType.Verbose, 0,
                    "SessionDataIsConsistent " + DebugPrefix + ": some plugins did not have correct session data.");
            }

            return isConsistent;
        }

        public void SetSessionDataChangedFlag()
        {
            m_sessionDataChanged = true;
        }

        /// <summary>
        /// Rebuilds the session when the changed flag is set or the data is inconsistent. Each
        /// plugin gets the new total count and session ID, and a new unique ID when its own fails
        /// validation; its invalid-data flags are then cleared. With three plugins, one holding a
        /// clashing UID, all three get count 3 and the new session ID, and the clashing one also
        /// gets a new UID.
        /// </summary>
        public void UpdateSessionDataIfChanged()
        {
            bool isConsistent = SessionDataIsConsistent();

            if (m_sessionDataChanged || !isConsistent)
            {
                if (AllPlugins.Count > 0)
                {
                    m_sessionData.SetSessionMode(Mode.SessionBuild);

                    int newSessionId = m_sessionData.GetNewSessionId();

                    int totalCount = AllPlugins.Count;
                    int visibleCount = AllVisiblePlugins.Count;

                    trace.TraceEvent(TraceEventType.Information, 0,
                        $"UpdateSessionDataIfChanged {DebugPrefix}: Session ID is {newSessionId}, " +
                        $"total is {totalCount} (visible {visibleCount}) newData={m_sessionDataChanged}, consistentData={isConsistent}");

                    // Plugins are visited oldest first, so any new unique IDs are handed out in
                    // instantiation order.
                    foreach (PluginProxy proxy in AllPlugins.OrderBy(p => p.InstantiationTime))
                    {
                        // Set session attributes
                        proxy.UpdateSessionCount(totalCount);
                        proxy.SendIntParamValueToPlugin(IntParam.SessionId, newSessionId);

                        if (!PluginProxyEx.PluginUidIsValid(proxy, AllPlugins))
                        {
                            proxy.SendIntParamValueToPlugin(IntParam.UniqueId, m_sessionData.GetNewUniqueId());
                        }

                        proxy.ResetInvalidDataFlags();
                    }

                    // The stored ID and count are updated only after every plugin has been sent
                    // the new values.
                    m_sessionData.CurrentSessionId = newSessionId;
                    m_sessionData.ExpectedPluginsInSession = totalCount;
                }

                // Cleared even when no plugins are present, so an empty set does not keep
                // retrying.
                m_sessionDataChanged = false;
            }
        }

        public void RemoveRemainingPluginsAndCacheSessionData()
        {
            // The keys are copied first because RemovePluginProxy changes the dictionary, and
            // changing it while enumerating its keys would throw.
            List<RegularAndRegularity> keys = PluginsByRegularRegularity.Keys.ToList();

            if (keys.Count > 0)
            {
                trace.TraceEvent(TraceEventType.Information, 0,
                    $"RemoveRemainingPluginsAndCacheSessionData: removing {keys.Count} remaining plugins.");

                foreach (RegularAndRegularity regReg in keys)
                {
                    RemovePluginProxy(regReg);
                }
            }

            // Stored by host and plugin type so that a later manager can reuse the data through
            // GetAnyRecentlyCachedSessionData in ValidateNewPluginSessionParameters.
            Singleton<SessionDataCache>.Instance.CacheSessionData(m_sessionData, Host, m_pluginType);
        }

        internal bool UsingDawTrackOrdering
        {
            get { return m_usingDawTrackOrdering;}
            set
            {
                // A set is ignored when DAW ordering is unavailable. The change event fires only
                // when the value actually changes.
                if (m_dawTrackOrderingAvailable && m_usingDawTrackOrdering != value)
                {
                    m_usingDawTrackOrdering = value;
                    trace.TraceEvent(TraceEventType.Verbose, 0,
                        $"UsingDawTrackOrdering {DebugPrefix} set to {m_usingDawTrackOrdering}");
                    UsingDawTrackOrderingChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public override string ToString()
        {
            return $"Mode={CurMode} SessionID={m_sessionData.CurrentSessionId} " +
                   $"ExpectedCount={m_sessionData.ExpectedPluginsInSession} DAW={UsingDawTrackOrdering}";
        }

        /// <summary>
        /// Writes the manager's state, each registered plugin and then the session data to the
        /// console, with every line prefixed by preamble.
        /// </summary>
        public void Show(string preamble)
        {
            Console.WriteLine($"{preamble}Host: {Host}");
            Console.WriteLine($"{preamble}Current Session ID: {m_sessionData.CurrentSessionId}");
            Console.WriteLine($"{preamble}Current Mode: {CurMode}");
            Console.WriteLine($"{preamble}DAW Track Ordering Available: {m_dawTrackOrderingAvailable}");
            Console.WriteLine($"{preamble}Using DAW Track Ordering: {m_usingDawTrackOrdering}");
            Console.WriteLine($"{preamble}Expected Plugins In Session: {m_sessionData.ExpectedPluginsInSession}");
            Console.WriteLine($"{preamble}Last Plugin Add Time: {m_lastPluginAdditionTime}");
            Console.WriteLine($"{preamble}Last Plugin Add Time Delta: {m_lastPluginAdditionTimeDeltaMs}ms");
            Console.WriteLine($"{preamble}Plugins By Regular & Regularity:");

            foreach (var pair in PluginsByRegularRegularity)
            {
                Console.WriteLine($"  {preamble}{pair.Key} : {pair.Value}");
            }

            m_sessionData.Show(preamble);
        }
    }
}
