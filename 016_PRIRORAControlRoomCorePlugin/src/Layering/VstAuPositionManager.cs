/*
 * Keeps plugin display positions in order for VST and AU hosts. It picks a DAW-track-index order
 * applier or a manual one from the store's ordering scheme, and rebuilds that choice whenever the
 * scheme changes. Moves, renumbering, parameter changes and watchdog checks each update the order
 * through the current applier and then refresh the plugin list. The base watchdog finishes the
 * work after a check for duplicates with no position.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public class VstAuPositionManager : PositionManager
    {
        public VstAuPositionManager(HostInfo hostInfo, IUpdateQueueAndFunctions updateQueueAndFunctions,
            ConnectedDawPluginStore store) : base(hostInfo, updateQueueAndFunctions, store)
        {
            // The applier must exist before any move or check, so it is chosen here from the
            // store's current scheme.
            UpdatePluginOrdererInstance();
        }

        public override void MovePlugin(int sourcePos, int destPos)
        {
            OrderApplier.MovePlugin(sourcePos, destPos);
            UpdatePluginList();
            WriteDisplayPositionsToPlugins();
        }

        public override void RenumberPluginsByInstantiationTime()
        {
            // Renumbering applies only under manual GUI ordering; under DAW ordering the call does
            // nothing.
            if (PluginStore.PluginOrdering == OrderingScheme.ManualByGui)
            {
                OrderApplier.RenumberPluginsByInstantiationTime();
                UpdatePluginList();
            }
        }

        public override void WatchdogCheckPlugins()
        {
            s_trace.TraceEvent(TraceEventType.Information, 0,
                "WatchdogCheckPlugins " + DebugPrefix + " called for " +
                $"{PluginStore.GetDisplayablePlugins().Count} visible, {PluginStore.ConnectedPlugins.Count} total, " +
                $"Q={UpdateQueueAndFunctions.QueueDepth}");

            // Plugins still at display position 0 for which a connected plugin's unique and
            // session IDs match trigger an extra list refresh before the base watchdog runs.
            var duplicatedPluginsWithNoPosition = GetDuplicatesWithNoPosition();

            if (duplicatedPluginsWithNoPosition.Any())
            {
                UpdatePluginList();
            }

            base.WatchdogCheckPlugins();
        }

        protected override void WriteDisplayPositionsToPlugins()
        {
            foreach (var plugin  in PluginStore.ConnectedPlugins)
            {
                // Manual plugins have their display position written to them, DAW-ordered ones are
                // only checked for an invalid GUI position, and plugins under any other scheme are
                // left alone.
                if (plugin.Ordering == OrderingScheme.ManualByGui)
                {
                    plugin.SyncDisplayPositionToPlugin();
                }

                if (plugin.Ordering == OrderingScheme.AutomaticByDaw)
                {
                    plugin.CheckForInvalidGuiPositionOnDawTrackOrderedPlugin();
                }
            }
        }

        private IEnumerable<PluginProxy> GetDuplicatesWithNoPosition()
        {
            var duplicatedPluginsWithNoPosition = new List<PluginProxy>();

            foreach (var proxy in PluginStore.ConnectedPlugins.Where(p => p.DisplayPosition == 0))
            {
                var firstDuplicate = PluginStore.ConnectedPlugins.FirstOrDefault(p => p.UniqueIdAndSessionIdMatches(proxy));
                if (firstDuplicate != null)
                {
                   duplicatedPluginsWithNoPosition.Add(proxy);
                }
            }

            return duplicatedPluginsWithNoPosition;
        }

        protected override bool PluginListUpdateNeededFromCheckPlugins()
        {
            if (PluginStore.PluginOrdering == OrderingScheme.ManualByGui)
            {
                // The || short-circuits: once one step reports a change, the later steps wait for
                // the next call. Under manual ordering, bulk-added plugins are given their final
                // order first.
                return (BulkAddedPluginsWereGivenFinalOrder()
                        || OrderApplier.ApplyOrderToRestoredPlugins()
                        || OrderApplier.ApplyOrderToUnorderedPlugins());
            }

            return (OrderApplier.ApplyOrderToRestoredPlugins()
                    || OrderApplier.ApplyOrderToUnorderedPlugins());
        }

        public override void OnParameterChangedByPlugin(object sender, PluginProxyParameterEventArgs e)
        {
            if (e.Plugin.RequiresRedisplaying())
            {
                CheckIfDuplicatePlugin(e.Plugin as DawPluginProxy);
                
                // Ordering is applied here only when the current applier supports manual ordering.
                if ( OrderApplier.SupportsManualOrdering && PluginRequiresOrdering(e.Plugin))
                {
                    OrderApplier.ApplyOrderToUnorderedPlugins();
                }
                
                UpdatePluginList();
            }
        }

        protected override bool PluginRequiresOrdering(PluginProxy proxy)
        {
            var vstProxy = proxy as DawPluginProxy;
            // Default-initialised plugins and duplicates need ordering, with no multi-mono
            // exception here; a proxy that is not a DawPluginProxy never does.
            return vstProxy != null &&
                   (vstProxy.CurInitStatus == PluginInitStatus.InitialisedWithDefaultValues ||
                    vstProxy.IsDuplicate);
        }

        protected override void OnPluginOrderingSchemeChanged(object sender, System.EventArgs e)
        {
            // The applier is replaced before the base handler runs, so anything that handler does
            // through OrderApplier uses the applier for the new scheme.
            UpdatePluginOrdererInstance();
            base.OnPluginOrderingSchemeChanged(sender, e);
        }

        private void UpdatePluginOrdererInstance()
        {
            if (PluginStore.PluginOrdering == OrderingScheme.AutomaticByDaw)
            {
                OrderApplier = new DawTrackIndexPluginOrderApplier(PluginStore);
            }
            else
            {
                OrderApplier = new ManualPluginOrderApplier(PluginStore);
            }
        }
    }
}
