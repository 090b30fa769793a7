/*
 * Declares the ordering operations every plugin order applier provides, along with two shared
 * helpers that write display positions and one trace source at Information level shared by all
 * derived appliers.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using LogitonixAssignerArgs = PRIRORA.NetworkTypes.LogitonixAssignerArgs;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public abstract class PluginOrderApplier
    {
        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource(
            $"{nameof(PluginOrderApplier)}", SourceLevels.Information);

        public abstract List<LogitonixAssignerArgs.PluginInformation> GetDisplayOrderedPlugins();
        public abstract void MovePlugin(int sourcePosition, int destinationPosition);
        public abstract void RenumberPluginsByInstantiationTime();
        public abstract void RenumberPluginsAfterDeletion(PluginProxy deletedProxy);
        public abstract bool ApplyOrderToUnorderedPlugins();
        public abstract bool SupportsManualOrdering { get; }
        public abstract bool ApplyOrderToRestoredPlugins();

        public void ApplyDisplayPositionToPlugins(List<DawPluginProxy> pluginsToPosition, int startPosition)
        {
            // Positions run consecutively from startPosition in list order, so starting at 6 over
            // two plugins gives 6 and 7. Each plugin also has its invalid data flags reset and
            // NeedsOrdering cleared, so any plugin passed here counts as ordered.
            var displayPosition = startPosition;
            s_trace.TraceEvent(
                TraceEventType.Information,
                $"ApplyDisplayPositionToPlugins setting positions from {displayPosition} on {pluginsToPosition.Count} plugins");
            foreach (var pluginToPosition in pluginsToPosition)
            {
                pluginToPosition.SetDisplayPosition(displayPosition++);
                pluginToPosition.ResetInvalidDataFlags();
                pluginToPosition.NeedsOrdering = false;
            }
        }

        public void ShuffleDisplayPositionsUpByOne(IReadOnlyCollection<DawPluginProxy> plugins)
        {
            // Each plugin moves up by one on its own, so 3 and 4 become 4 and 5 in any iteration
            // order.
            foreach (var plugin in plugins)
            {
                var position = plugin.DisplayPosition + 1;
                s_trace.TraceEvent(
                    TraceEventType.Information,
                    $"ShuffleDisplayPositionsUpByOne setting plugin {plugin} to position {position}");
                plugin.SetDisplayPosition(position);
            }
        }
    }
}
