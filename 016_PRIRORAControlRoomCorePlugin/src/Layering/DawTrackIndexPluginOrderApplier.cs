/*
 * Orders plugins for display by the DAW track index each proxy reports, instead of by a
 * user-chosen order. GetDisplayOrderedPlugins takes the proxy list built by
 * GetListOrderedByTrackIndex and turns each proxy into a PluginInformation record. Proxies with a
 * positive track index come first, grouped by ascending track and then by instantiation time; the
 * rest follow in instantiation-time order. Moves and renumbering requests only write a trace
 * event, and the two Apply methods return false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using LogitonixAssignerArgs = PRIRORA.NetworkTypes.LogitonixAssignerArgs;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public class DawTrackIndexPluginOrderApplier : PluginOrderApplier
    {
        public DawTrackIndexPluginOrderApplier(ConnectedDawPluginStore pluginStore)
        {
            m_pluginStore = pluginStore;
        }

        /// <summary>
        /// Kept false because this scheme has no manual order; MovePlugin only reports an error.
        /// </summary>
        public override bool SupportsManualOrdering => false;

        public override List<LogitonixAssignerArgs.PluginInformation> GetDisplayOrderedPlugins()
        {
            // ConvertAll keeps list order, so display order is exactly the order built below.
            return GetListOrderedByTrackIndex()
                .ConvertAll(proxy => 
                    new LogitonixAssignerArgs.PluginInformation(proxy.PluginRegularity, proxy.PluginRegular,
                        proxy.DisplayTrackName, proxy.DisplayPosition, proxy.DawTrackIndex));
        }

        public override void MovePlugin(int sourcePosition, int destinationPosition)
        {
            s_trace.TraceEvent(TraceEventType.Error,
                $"MovePlugin {m_pluginStore.DebugPrefix}: cannot move plugins with {m_pluginStore.PluginOrdering} scheme.");
        }

        private List<DawPluginProxy> GetListOrderedByTrackIndex()
        {
            var ordered = new List<DawPluginProxy>();

            // "Opt-in" technique : at present we only have some metadata from one VST, the PRIRORA V-Console.
            var allPlugins = m_pluginStore.GetDisplayablePlugins();

            // Get a list of the VST plugins that have valid track indices.
            var indexedPluginProxies = allPlugins.Where(proxy => proxy.DawTrackIndex > 0).ToList();
            // Get a list of the remaining plugins (these will be displayed on the far right).
            var otherPlugins = allPlugins.Except(indexedPluginProxies).OrderBy(proxy => proxy.InstantiationTime).ToList();
            s_trace.TraceEvent(TraceEventType.Information,
                $"{nameof(GetListOrderedByTrackIndex)} called with {indexedPluginProxies.Count} track indexed and {otherPlugins.Count} other plugins");

            // Sort plugins by track index and instantion time. 
            var sortedTracks = indexedPluginProxies.Select(proxy => proxy.DawTrackIndex).Distinct().ToList();
            // Distinct then Sort gives each track once, ascending; for indices 3, 1, 3 the list is
            // [1, 3].
            sortedTracks.Sort();
            // For [1, 3] this is 3; with no indexed plugins it falls back to 0.
            int largestTrack = sortedTracks.Count > 0 ? sortedTracks.Last() : 0;

            // Each pass selects again from allPlugins, so every proxy with a positive index lands
            // in exactly one track group.
            foreach (var track in sortedTracks)
            {
                // The track computed by the VST includes both MIDI and aux tracks.
                var plugins = allPlugins.Where(proxy => proxy.DawTrackIndex == track).OrderBy(psi => psi.InstantiationTime).ToList();
                ordered.AddRange(plugins);
            }

            // Move the uncounted plugins to the far right
            var uncountedPluginPosition = largestTrack + 1;
            // The untracked plugins get one past the largest track, e.g. 4 when the largest is 3,
            // or 1 when no plugin has a track.
            ApplyDisplayPositionToPlugins(otherPlugins, uncountedPluginPosition);
            // Appended last so untracked plugins always follow every tracked one.
            ordered.AddRange(otherPlugins);

            return ordered;
        }

        private readonly ConnectedDawPluginStore m_pluginStore;

        public override void RenumberPluginsByInstantiationTime()
        {
            s_trace.TraceEvent(TraceEventType.Verbose,
                $"RenumberPluginsByInstantiationTime called but not supported by this instance.");
        }

        public override void RenumberPluginsAfterDeletion(PluginProxy deletedProxy)
        {
            s_trace.TraceEvent(TraceEventType.Verbose,
                $"RenumberPluginsAfterDeletion called but not supported by this instance.");
        }

        public override bool ApplyOrderToUnorderedPlugins()
        {
            s_trace.TraceEvent(TraceEventType.Verbose,
                $"ApplyOrderToUnorderedPlugins called but not supported by this instance.");
            // False reports that no order was applied.
            return false;
        }

        public override bool ApplyOrderToRestoredPlugins()
        {
            s_trace.TraceEvent(TraceEventType.Verbose,
                $"ApplyOrderToRestoredPlugins called but not supported by this instance.");
            return false;
        }
    }
}
