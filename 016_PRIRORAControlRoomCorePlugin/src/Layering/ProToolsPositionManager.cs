/*
 * Keeps display positions of Pro Tools plugins in order, always through a manual order applier
 * over its own Pro Tools plugin store. On top of the shared position manager it adds multi-mono
 * grouping, duplicate and format-change detection, and session checks. Each parameter change from
 * a plugin drives detection, grouping, ordering and a list refresh, in that order. The periodic
 * watchdog waits on group-sense sends, settles possible format changes from the deleted-plugin
 * cache, then runs the base checks.
 */
using System;
using System.Diagnostics;
using System.Linq;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public class ProToolsPositionManager : PositionManager
    {
        public ProToolsPositionManager(HostInfo hostInfo, IUpdateQueueAndFunctions updateQueueAndFunctions) : base(
            hostInfo, updateQueueAndFunctions, new ProToolsPluginStore(hostInfo))
        {
            // The base receives the new store and this applier wraps that same store, so ordering
            // and the typed properties below act on one store.
            OrderApplier = new ManualPluginOrderApplier(PluginStore as ProToolsPluginStore);
        }

        protected ProToolsPluginStore DawPluginStore => PluginStore as ProToolsPluginStore;
        protected ManualPluginOrderApplier ProToolsOrderApplier => OrderApplier as ManualPluginOrderApplier;

        /// <summary>
        /// Moved positions are written back to the plugins after the list is refreshed; renumbering
        /// below writes parameters back instead.
        /// </summary>
        public override void MovePlugin(int sourcePos, int destPos)
        {
            OrderApplier.MovePlugin(sourcePos, destPos);
            UpdatePluginList();
            WriteDisplayPositionsToPlugins();
        }

        public override void RenumberPluginsByInstantiationTime()
        {
            OrderApplier.RenumberPluginsByInstantiationTime();
            UpdatePluginList();
            WriteParametersBackToPlugins();
        }

        public override void WatchdogCheckPlugins()
        {
            s_trace.TraceEvent(TraceEventType.Information, 0,
                "WatchdogCheckPlugins " + DebugPrefix + " called for " +
                $"{PluginStore.GetDisplayablePlugins().Count} visible, {DawPluginStore.ConnectedPlugins.Count} total, " +
                $"Q={UpdateQueueAndFunctions.QueueDepth}");

            // Counts Pro Tools plugins whose PendingMultiMonoGroupSenseValues() returns false; a
            // single such plugin is enough to skip the format-change and base checks for this
            // watchdog pass.
            var pendingSendRequests =
                DawPluginStore.AllProToolsPlugins.Count(p => p.PendingMultiMonoGroupSenseValues() == false);
            
            if (pendingSendRequests > 0)
            {
                s_trace.TraceEvent(TraceEventType.Information, 0,$"WatchdogCheckPlugins, waiting for send requests to finish for {pendingSendRequests} plugins");
                return ;
            }
            
            // Format changes are settled before the base checks run.
            CheckForFormatChangePlugins();

            base.WatchdogCheckPlugins();
        }

        private void CheckForFormatChangePlugins()
        {
            // Only duplicates already flagged as a possible format change are examined; the list
            // is materialised so its count can be traced before the loop.
            var pendingFormatPlugins = DawPluginStore.AllProToolsPlugins
                .Where(p => p.IsDuplicate && p.IsPossibleFormatChange).ToList();
            s_trace.TraceEvent(TraceEventType.Information, 0,
                $"CheckForFormatChangePlugins {DebugPrefix} called with {pendingFormatPlugins.Count} format change plugins.");
            foreach (var proxy in pendingFormatPlugins)
            {
                var foundCachedPlugin = PluginStore.DeletedPluginCache.FindDeletedPluginDataInCache(proxy);
                // A plugin with no cached match keeps its flag and is tried again on the next
                // watchdog pass. A match clears the flag and the invalid-data flags, then restores
                // status from the cached data.
                if (foundCachedPlugin != null)
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0,
                        $"CheckForFormatChangePlugins {DebugPrefix} got {proxy} with possible format change.");
                    proxy.IsPossibleFormatChange = false;
                    proxy.ResetInvalidDataFlags();
                    proxy.SetRestoredStatus(foundCachedPlugin);
                }
            }
        }

        public override void OnParameterChangedByPlugin(object sender, PluginProxyParameterEventArgs e)
        {
            var ptProxy = e.Plugin as ProToolsDawPluginProxy;
            if (ptProxy.RequiresRedisplaying())
            {
                if (e.Param == PluginParam.GroupSense)
                {
                    // this means the plugin has finished sending all the group sense parameters, so don't
                    // bother trying to do grouping yet.
                    return;
                }

                s_trace.TraceEvent(TraceEventType.Information, 0, $"OnParameterChangedByPlugin {DebugPrefix} called with {e}");

                // The ordering test reads IsDuplicate and IsHiddenInTransientMmGroup, so it runs
                // only after the duplicate, preset and grouping steps.
                CheckForDuplicatedAndFormatChangePlugin(ptProxy);
                CheckForTrackPresetPlugin(ptProxy);
                HandleMultiMonoGrouping(ptProxy);
                
                if (PluginRequiresOrdering(ptProxy))
                {
                    OrderApplier.ApplyOrderToUnorderedPlugins();
                }

                UpdatePluginList();
            }
        }

        private void CheckForDuplicatedAndFormatChangePlugin(ProToolsDawPluginProxy proxy)
        {
            // The match is only compared when it is itself a Pro Tools proxy. The same track name
            // with a different output format marks the new proxy as a possible format change,
            // which the watchdog later settles against the deleted-plugin cache.
            var duplicatedPlugin = CheckIfDuplicatePlugin(proxy) as ProToolsDawPluginProxy;
            if (duplicatedPlugin != null)
            {
                if (duplicatedPlugin.OutputFormat != proxy.OutputFormat &&
                    duplicatedPlugin.TrackName == proxy.TrackName)
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0,
                        $"CheckForDuplicatedAndFormatChangePlugin {DebugPrefix} setting IsPossibleFormatChange on {proxy}");
                    proxy.IsPossibleFormatChange = true;
                }
            }
        }

        private void CheckForTrackPresetPlugin(ProToolsDawPluginProxy proxy)
        {
            var sessionId = DawPluginStore.CurrentSessionId;
            // A zero current session ID skips the check. Example: the current session is 7 and a
            // plugin initialised from session values carries session ID 3, so it is marked as
            // having invalid session data.
            if (sessionId != 0 && proxy.CurInitStatus == PluginInitStatus.InitialisedWithSessionValues && proxy.SessionId != sessionId)
            {
                proxy.MarkAsInvalidSessionData();
            }
        }

        protected override bool PluginRequiresOrdering(PluginProxy proxy)
        {
            var ptProxy = proxy as ProToolsDawPluginProxy;
            // Default-initialised plugins need ordering unless hidden in a transient multi-mono
            // group, every duplicate needs it, and a proxy that is not a Pro Tools proxy never
            // does.
            return ptProxy != null &&
                   ((ptProxy.CurInitStatus == PluginInitStatus.InitialisedWithDefaultValues &&
                     !ptProxy.IsHiddenInTransientMmGroup) ||
                    ptProxy.IsDuplicate);
        }

        private void HandleMultiMonoGrouping(ProToolsDawPluginProxy proxy)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"HandleMultiMonoGrouping {DebugPrefix} called with {proxy}");

            // Session-restored plugins with a positive group ID that are outside a permanent group
            // are grouped here. Otherwise, newly initialised plugins that take no part in group
            // sense are offered to a transient group.
            if (proxy.CurInitStatus == PluginInitStatus.InitialisedWithSessionValues && proxy.GroupId > 0 && !proxy.IsInPermMultiMonoGroup)
            {
                if (proxy.IsDuplicate && proxy.HasInvalidData)
                {
                    //this is the main DAW GUI telling us about a session plugin that was modified on
                    //an OTA instance where we received an invalid track name.
                    s_trace.TraceEvent(TraceEventType.Information, 0,
                        "HandleMultiMonoGrouping handle duplicate plugin...");
                    DawPluginStore.TryToAddNewPluginToTransientMmGroup(proxy);
                }
                else
                {
                    // now that we've been given permission to change DSP settings, apply the transient state
                    DawPluginStore.TheMultiMonoManager.AddSessionSavedPluginToGroup(proxy);
                }
            }
            else if (proxy.NewlyInitialised && !proxy.IsGroupSenseTargetOrSender)
            {
                // Both init states make the same call; only the session case traces.
                if (proxy.CurInitStatus == PluginInitStatus.InitialisedWithDefaultValues)
                {
                    DawPluginStore.TryToAddNewPluginToTransientMmGroup(proxy);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0,
                        $"HandleMultiMonoGrouping handle session plugin...{proxy}");
                    DawPluginStore.TryToAddNewPluginToTransientMmGroup(proxy);
                }
            }
        }

        protected override void PluginStoreOnPluginRemoved(object sender, PluginProxyEventArgs e)
        {
            var tProxy = e.Proxy as ProToolsDawPluginProxy;
            if (tProxy != null)
            {
                // The plugin leaves its multi-mono group first, hidden legs included.
                DawPluginStore.TheMultiMonoManager.RemovePluginFromGroup(tProxy);

                // this would be a hidden DSP plugin trying to remove itself from the undo cache
                // normally there's no GUI to remove after a document was
                // re-opened, so we need to check for this case
                if (tProxy.IsHiddenMultiMonoLeg)
                {
                    // Hidden legs return here and skip the base removal handling.
                    return;
                }
            }
            else
            {
                // Only Pro Tools proxies are accepted; any other type throws.
                throw new ArgumentException("Bad PluginProxy type passed: " + e.Proxy.GetType());
            }

            base.PluginStoreOnPluginRemoved(sender, e);
        }

        protected override bool PluginListUpdateNeededFromCheckPlugins()
        {
            // Each step's result is stored before being ORed, so all four steps run on every call,
            // even when an earlier one already reports a change.
            int numTransientGroupLegsMigrated = DawPluginStore.TheMultiMonoManager.CheckAndMigrateTransientGroups();

            bool pluginGiven2ndNumberAfterDuplication = ProToolsOrderApplier.ApplyOrderToRestoredPlugins();
            bool pluginsAreWaiting1stOrder = BulkAddedPluginsWereGivenFinalOrder();
            bool pluginGivenNewNumbers = ProToolsOrderApplier.ApplyOrderToUnorderedPlugins();

            // Traces an error when displayable positions do not start at 1, and with no
            // displayable plugins startsCorrectly is false, so it traces then too; the return
            // value depends only on the four steps above.
            StatsCollector.CheckPluginPositionSequenceIsCorrect(
                PluginStore.GetDisplayablePlugins().Select(p => p.DisplayPosition).ToList(), out var consecutive,
                out var startsCorrectly, out var noDups);
            
            if (!startsCorrectly)
            {
                PositionManager.s_trace.TraceEvent(TraceEventType.Error,
                    "PluginListUpdateNeededFromCheckPlugins: incorrect start position detected...");
            }

            return (numTransientGroupLegsMigrated > 0) || pluginGivenNewNumbers || pluginGiven2ndNumberAfterDuplication ||
                   pluginsAreWaiting1stOrder;
        }

        protected override void WriteDisplayPositionsToPlugins()
        {
            // Every connected plugin is synced, whatever its ordering scheme.
            foreach (var plugin in PluginStore.ConnectedPlugins)
            {
                plugin.SyncDisplayPositionToPlugin();
            }
        }
    }
}
