/*
 * Assigns display positions to a store's displayable DAW plugins when the user orders them by
 * hand. Every operation re-reads the store's displayable plugins, sorts them by display position,
 * GUI position or instantiation time, and writes positions back through SetDisplayPosition, mostly
 * as a run starting at 1. MovePlugin reorders one plugin while reusing the existing set of
 * position values. ApplyOrderToUnorderedPlugins appends plugins that lack display information.
 * ApplyOrderToRestoredPlugins merges restored plugins with stable ones, inserting them by their
 * earlier position or by matching sibling ids through FindBestRestorePositionInExistingPlugins.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using LogitonixAssignerArgs = PRIRORA.NetworkTypes.LogitonixAssignerArgs;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public class ManualPluginOrderApplier : PluginOrderApplier
    {
        /// <summary>
        /// All positions are read from and written to this store's plugins; the applier keeps no
        /// ordering state of its own.
        /// </summary>
        private readonly ConnectedDawPluginStore m_pluginStore;

        public ManualPluginOrderApplier(ConnectedDawPluginStore pluginStore)
        {
            m_pluginStore = pluginStore;
        }

        private string DebugPrefix => m_pluginStore.DebugPrefix;

        public override bool SupportsManualOrdering => true;

        /// <summary>
        /// Only plugins with valid display information are listed, in display position order; the
        /// last constructor argument is always 0.
        /// </summary>
        public override List<LogitonixAssignerArgs.PluginInformation> GetDisplayOrderedPlugins()
        {
            return GetListOrderedByDisplayPosition().ConvertAll(
                proxy => new LogitonixAssignerArgs.PluginInformation(
                    proxy.PluginRegularity,
                    proxy.PluginRegular,
                    proxy.DisplayTrackName,
                    proxy.DisplayPosition,
                    0));
        }

        public override void MovePlugin(int sourcePosition, int destinationPosition)
        {
            s_trace.TraceEvent(
                TraceEventType.Information,
                0,
                $"MovePlugin {DebugPrefix} called with slot {sourcePosition} destination {destinationPosition}");

            var managedPluginInfo = m_pluginStore.GetDisplayablePlugins();
            var collectionStats = StatsCollector.GetCollectionStats(managedPluginInfo);
            // An inconsistent collection is first renumbered 1..n by instantiation time, and the
            // move then goes ahead against those new positions.
            if (!collectionStats.CollectionStatusOk)
            {
                s_trace.TraceEvent(
                    TraceEventType.Warning,
                    0,
                    $"MovePlugin {DebugPrefix} " +
                    "Cannot move plugins. The connected plugin collection was not consistent.");
                s_trace.TraceEvent(
                    TraceEventType.Warning,
                    0,
                    $"MovePlugin {DebugPrefix} {collectionStats}");
                s_trace.TraceEvent(
                    TraceEventType.Warning,
                    0,
                    "Resetting all plugins to instantiation positions");
                RenumberPluginsByInstantiationTime();
            }

            // concurrencyChecker keeps the sorted position values from before the move; the final
            // loop hands the same values back out in the new list order, so only which plugin
            // holds each value changes.
            var orderedPlugins = managedPluginInfo.OrderBy(proxy => proxy.DisplayPosition).ToList();
            var concurrencyChecker = orderedPlugins.Select(proxy => proxy.DisplayPosition).ToArray();

            var sourceProxy = orderedPlugins.Find(proxy => proxy.DisplayPosition == sourcePosition);

            // Destinations past the end are clamped to the plugin count, which names the last
            // plugin only when positions run 1..n; with gaps such as 1,2,5, a clamped 3 is not
            // found later and the move is abandoned.
            if (destinationPosition > concurrencyChecker.Length)
            {
                destinationPosition = concurrencyChecker.Length;
            }

            // An unknown source position, or a move onto itself, is logged as an error and nothing
            // changes.
            if (sourceProxy == null || sourcePosition == destinationPosition)
            {
                s_trace.TraceEvent(
                    TraceEventType.Error,
                    0,
                    $"MovePlugin {DebugPrefix} did not get valid source {sourceProxy} or {destinationPosition} args");
                return;
            }

            // Backwards move: the source is removed first so the destination's index is found in
            // the shortened list, then it is inserted there. Example: A,B,C,D at 1..4, moving 4 to
            // 2 gives A,D,B,C.
            if (sourcePosition > destinationPosition)
            {
                orderedPlugins.Remove(sourceProxy);
                var insertIndex = orderedPlugins.FindIndex(proxy => proxy.DisplayPosition == destinationPosition);
                s_trace.TraceEvent(
                    TraceEventType.Information,
                    0,
                    $"MovePlugin {DebugPrefix}: moving {sourceProxy} backwards to index {insertIndex}");
                if (insertIndex < 0)
                {
                    s_trace.TraceEvent(
                        TraceEventType.Error,
                        0,
                        $"MovePlugin {DebugPrefix} could not find the dest plugin slot");
                    return;
                }

                orderedPlugins.Insert(insertIndex, sourceProxy);
            }
            else
            {
                // Forwards move: the source is inserted just after the destination plugin, or
                // appended when that plugin is last, and only then removed; List.Remove drops the
                // first occurrence, which is the old slot. Example: moving 1 to 3 in A,B,C,D gives
                // A,B,C,A,D and then B,C,A,D.
                var insertIndex = orderedPlugins.FindIndex(proxy => proxy.DisplayPosition == destinationPosition);
                s_trace.TraceEvent(
                    TraceEventType.Information,
                    0,
                    $"MovePlugin {DebugPrefix}: moving {sourceProxy} forwards to index {insertIndex}");
                if (insertIndex < 0)
                {
                    s_trace.TraceEvent(
                        TraceEventType.Error,
                        0,
                        $"MovePlugin {DebugPrefix} could not find the dest plugin index");
                    return;
                }

                if (insertIndex < orderedPlugins.Count - 1)
                {
                    orderedPlugins.Insert(insertIndex + 1, sourceProxy);
                }
                else
                {
                    orderedPlugins.Add(sourceProxy);
                }

                orderedPlugins.Remove(sourceProxy);
            }

            // Both branches leave the list at its original length, so every index has a matching
            // value in concurrencyChecker.
            var position = 0;
            foreach (var pluginProxy in orderedPlugins)
            {
                pluginProxy.SetDisplayPosition(concurrencyChecker[position++]);
            }
        }

        public override void RenumberPluginsByInstantiationTime()
        {
            // Ignores current positions and gives the displayable plugins 1..n, oldest
            // instantiation first.
            var orderedPlugins = m_pluginStore.GetDisplayablePlugins().OrderBy(psi => psi.InstantiationTime)
                .ToList();
            s_trace.TraceEvent(
                TraceEventType.Information,
                0,
                $"RenumberPluginsByInstantiationTime {m_pluginStore.DebugPrefix} called for {orderedPlugins.Count}");

            var position = 1;
            foreach (var pluginProxy in orderedPlugins)
            {
                pluginProxy.SetDisplayPosition(position++);
            }
        }

        public override void RenumberPluginsAfterDeletion(PluginProxy deletedProxy)
        {
            var orderedPlugins = m_pluginStore.GetDisplayablePlugins();
            s_trace.TraceEvent(
                TraceEventType.Verbose,
                0,
                $"RenumberPluginsAfterDeletion {DebugPrefix} called with list of {orderedPlugins.Count}");

            var position = 1;
            // Compacts the remaining displayable plugins to 1..n while keeping their relative
            // display order; positions 1,3,4 become 1,2,3.
            foreach (var pluginProxy in orderedPlugins.OrderBy(p => p.DisplayPosition).ToList())
            {
                pluginProxy.SetDisplayPosition(position++);
            }
        }

        private List<DawPluginProxy> GetListOrderedByDisplayPosition()
        {
            var orderedPlugins = new List<DawPluginProxy>();

            var sourcePlugins = m_pluginStore.GetDisplayablePlugins();
            // Plugins without valid display information are left out of the returned list.
            var withDisplayInfo = sourcePlugins.Where(p => p.HasValidDisplayInformation).OrderBy(p => p.DisplayPosition).ToList();
            s_trace.TraceEvent(
                TraceEventType.Information,
                $"GetListOrderedByDisplayPosition called with {withDisplayInfo.Count}/{sourcePlugins.Count}/{m_pluginStore.ConnectedPlugins.Count} plugins");
            orderedPlugins.AddRange(withDisplayInfo);

            return orderedPlugins;
        }

        public override bool ApplyOrderToUnorderedPlugins()
        {
            var allPlugins = m_pluginStore.GetDisplayablePlugins();
            // Plugins without valid display information are placed after the highest existing
            // display position, oldest instantiation first.
            var hasDisplayInfo = allPlugins.Where(p => p.HasValidDisplayInformation).OrderBy(p => p.DisplayPosition).ToList();
            var noDisplayInfo = allPlugins.Except(hasDisplayInfo).OrderBy(p => p.InstantiationTime).ToList();
            s_trace.TraceEvent(
                TraceEventType.Information,
                $"ApplyOrderToUnorderedPlugins called with {noDisplayInfo.Count}/{hasDisplayInfo.Count}/{allPlugins.Count} plugins");

            if (noDisplayInfo.Count > 0)
            {
                // Example: with plugins positioned at 1,2,5 and two unordered ones, the unordered
                // plugins get 6 and 7; with none positioned they start at 1. True is returned only
                // when some plugin was placed.
                var nextFreeDisplayPosition = (hasDisplayInfo.Count > 0 ? hasDisplayInfo.Last().DisplayPosition : 0) + 1;
                ApplyDisplayPositionToPlugins(noDisplayInfo, nextFreeDisplayPosition);
                return true;
            }
            return false;
        }
        
        public override bool ApplyOrderToRestoredPlugins()
        {
            var allPlugins = m_pluginStore.GetDisplayablePlugins();
            // Restored plugins are taken in GUI position order; if there are none, nothing changes
            // and false is returned.
            var restoredPlugins = allPlugins.Where(p => p.IsRestoredPlugin).OrderBy(p => p.GuiPosition).ToList();
            if (restoredPlugins.Count == 0)
            {
                return false;
            }

            var notRestoredPlugins = allPlugins.Except(restoredPlugins).ToList();
            // Non-restored plugins count as stable only with valid display information and a
            // positive GUI position; the others are marked as having invalid session data and get
            // no position here.
            var stablePlugins = notRestoredPlugins.Where(p => p.HasValidDisplayInformation && p.GuiPosition > 0)
                .OrderBy(p => p.GuiPosition).ToList();
            notRestoredPlugins.Except(stablePlugins).ForEach(p => p.MarkAsInvalidSessionData());

            s_trace.TraceEvent(
                TraceEventType.Information,
                0,
                $"ApplyOrderingToRestoredPlugins {m_pluginStore.Info} called for {restoredPlugins.Count}/{stablePlugins.Count} plugins");

            var sortedPlugins = new List<DawPluginProxy>(stablePlugins);
            sortedPlugins.AddRange(restoredPlugins);
            sortedPlugins = sortedPlugins.OrderBy(p => p.GuiPosition).ToList();
            // When stable and restored plugins together already number contiguously by GUI
            // position, that order is numbered from 1 directly.
            if (!StatsCollector.PluginsHaveContiguousDisplayNumbering(sortedPlugins))
            {
                // Transiently deleted plugins must be handled first, because that step also
                // removes them from restoredPlugins; the remaining restored plugins are then
                // inserted into the stable list by sibling ids, and the whole stable list is
                // numbered from 1 in list order.
                stablePlugins = RepositionTransientlyDeletedPlugins(restoredPlugins, stablePlugins);
                RepositionRestoredPluginsUsingSiblingPositionInfo(restoredPlugins, stablePlugins);
                ApplyDisplayPositionToPlugins(stablePlugins, 1);
            }
            else
            {
                ApplyDisplayPositionToPlugins(sortedPlugins, 1);
            }
            return true;
        }

        private List<DawPluginProxy> RepositionTransientlyDeletedPlugins(
            List<DawPluginProxy> restoredPlugins,
            List<DawPluginProxy> alreadyPositionedPlugins)
        {
            // A lazy filter over restoredPlugins; the OrderBy in the loop buffers it before the
            // loop body removes items, so the removals do not disturb enumeration.
            var transientlyDeletedPlugins = restoredPlugins.Where((p) => p.WasTransientlyDeleted);
            // Taken once before the loop, so it does not reflect plugins added or shifted inside
            // the loop.
            var positionsInUse = alreadyPositionedPlugins.ConvertAll(p => p.GuiPosition);
            foreach (var plugin in transientlyDeletedPlugins.OrderBy(p => p.GuiPosition))
            {
                // When a transiently deleted plugin's GUI position is already taken, every
                // positioned plugin at or above that GUI position has its DisplayPosition raised
                // by one before the plugin joins the positioned list.
                if (positionsInUse.Contains(plugin.GuiPosition))
                {
                    var pluginsForShuffling = alreadyPositionedPlugins.Where(p => p.GuiPosition >= plugin.GuiPosition).ToList();
                    if (pluginsForShuffling.Count > 0)
                    {
                        ShuffleDisplayPositionsUpByOne(pluginsForShuffling);
                    }
                }
                restoredPlugins.Remove(plugin);
                alreadyPositionedPlugins.Add(plugin);
            }

            // A new list sorted by GUI position is returned, and the caller must use it in place
            // of the list passed in.
            return alreadyPositionedPlugins.OrderBy(p => p.GuiPosition).ToList();
        }

        private void RepositionRestoredPluginsUsingSiblingPositionInfo(
            IReadOnlyList<DawPluginProxy> restoredPlugins,
            List<DawPluginProxy> alreadyPositionedPlugins)
        {
            // The most recently deleted plugins are placed first, and each inserted plugin becomes
            // part of the list that later plugins search.
            foreach (var restoredPlugin in restoredPlugins.OrderByDescending(p => p.DeletionTimeIfRestored))
            {
                var insertPosition = FindBestRestorePositionInExistingPlugins(restoredPlugin, alreadyPositionedPlugins);
                // -1 means neither sibling ids nor display position found a place, so the plugin
                // is appended to the end.
                if (insertPosition != -1)
                {
                    s_trace.TraceEvent(
                        TraceEventType.Information,
                        0,
                        $"RepositionRestoredPluginsUsingSiblingPositionInfo {m_pluginStore.Info} " +
                        $"inserting restored plugin {restoredPlugin} at list position {insertPosition} " +
                        $"in list of {alreadyPositionedPlugins.Count}");
                    alreadyPositionedPlugins.Insert(insertPosition, restoredPlugin);
                }
                else
                {
                    alreadyPositionedPlugins.Add(restoredPlugin);
                    s_trace.TraceEvent(
                        TraceEventType.Information,
                        0,
                        $"RepositionRestoredPluginsUsingSiblingPositionInfo {m_pluginStore.Info} " +
                        $"adding restored plugin {restoredPlugin} to end of list of length {alreadyPositionedPlugins.Count}");
                }
            }
        }

        private int FindBestRestorePositionInExistingPlugins(
            DawPluginProxy restoredPlugin,
            IReadOnlyList<DawPluginProxy> existingPlugins)
        {
            // Search on the ids on the lowest (lengths of the two sibling collections') rungs of the ladder,
            // then on the one above that, etc...
            var lengthOfLadder = Math.Max(restoredPlugin.LowerSiblingIds.Count, restoredPlugin.UpperSiblingIds.Count);
            // Every index is tried on one rung before the next rung starts, so a match on a lower
            // rung wins over any higher rung, and within a rung the lowest index wins; with no
            // sibling ids this loop does not run.
            for (var rung = 0; rung < lengthOfLadder; ++rung)
            {
                // The index runs up to Count inclusive, so inserting after the last plugin is also
                // tried.
                for (var existingPluginIndex = 0;
                    existingPluginIndex <= existingPlugins.Count;
                    existingPluginIndex++)
                {
                    if (restoredPlugin.GetRestoredPluginPositionMatchesFromSiblingIds(existingPlugins,
                        existingPluginIndex, rung))
                    {
                        s_trace.TraceEvent(
                            TraceEventType.Information,
                            0,
                            $"FindBestRestorePositionInExistingPlugins {m_pluginStore.Info} " +
                            $"returning list pos {existingPluginIndex}");
                        return existingPluginIndex;
                    }
                }
            }

            // Fallback: the first plugin whose display position is at or above the restored
            // plugin's. Example: with existing positions 1,2,4, restored position 3 gives index 2,
            // while restored position 5 finds nothing and gives -1.
            for (var i = 0; i < existingPlugins.Count; i++)
            {
                if (existingPlugins[i].DisplayPosition >= restoredPlugin.DisplayPosition)
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
