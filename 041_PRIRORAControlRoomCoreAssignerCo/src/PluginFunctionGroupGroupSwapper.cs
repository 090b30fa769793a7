/*
 * Switches one swap point of a parent function group between per-plugin-regularity child groups.
 * Plugin groups register themselves under their regularity. When the active regularity changes,
 * the matching child group is swapped in. If none matches, the fallback group is used, or the
 * blank group when there is no fallback. Repeated calls with the same regularity do nothing.
 */
using System.Collections.Generic;
using System.Diagnostics;

using PRIRORA.NetworkTypes;

using PRIRORA.AssignerGroups;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    internal class PluginFunctionGroupGroupSwapper
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(PluginFunctionGroupGroupSwapper), SourceLevels.Information);

        private readonly FunctionGroup m_parentFunctionGroup;
        private readonly string m_parentGroupSwapPoint;
        /// <summary>
        /// Optional fallback group for regularities with no registered group. When it is null, the
        /// blank group is used.
        /// </summary>
        private readonly FunctionGroupId m_noPluginGroupId;

        /// <summary>
        /// Starts as null, so the first call to SwapForPluginRegularity always swaps.
        /// </summary>
        private AssignerRegularity? m_lastActivePluginRegularity;

        private readonly Dictionary<AssignerRegularity, FunctionGroupId> m_pluginRegularityFunctionGroupIds = new Dictionary<AssignerRegularity, FunctionGroupId>();

        public PluginFunctionGroupGroupSwapper(FunctionGroup parentFunctionGroup, string swapPoint, FunctionGroupId noPluginGroupId = null)
        {
            m_parentFunctionGroup = parentFunctionGroup;
            m_parentGroupSwapPoint = swapPoint;
            m_noPluginGroupId = noPluginGroupId;
        }

        public void RegisterGroupToSwap(AssignerRegularity pluginRegularity, FunctionGroupId pluginFunctionGroupId)
        {
            lock (m_pluginRegularityFunctionGroupIds)
            {
                // Only the first registration for a regularity is kept; a duplicate is logged as
                // an error and ignored.
                if (m_pluginRegularityFunctionGroupIds.ContainsKey(pluginRegularity))
                {
                    s_trace.TraceEvent(TraceEventType.Error,
                        $"{nameof(RegisterGroupToSwap)} called with duplicate entry for Regularity {pluginRegularity} within SwapPoint {m_parentGroupSwapPoint} of group {m_parentFunctionGroup}");
                    return;
                }

                m_pluginRegularityFunctionGroupIds.Add(pluginRegularity, pluginFunctionGroupId);
            }
        }

        public void SwapForPluginRegularity(AssignerRegularity? activePluginRegularity)
        {
            // A null regularity is replaced by the enum's default value, for both the lookup and
            // the change check.
            var selectInstance = activePluginRegularity.GetValueOrDefault();
            if (selectInstance != m_lastActivePluginRegularity)
            {
                FunctionGroupId selectedGroupId;
                lock (m_pluginRegularityFunctionGroupIds)
                {
                    m_pluginRegularityFunctionGroupIds.TryGetValue(selectInstance, out selectedGroupId);
                }

                // Fallback order: the group registered for the regularity, then the fallback
                // group, then the blank group.
                selectedGroupId = selectedGroupId ?? m_noPluginGroupId ?? FunctionGroup.BlankFunctionGroupId;

                m_parentFunctionGroup.Swap(m_parentGroupSwapPoint, selectedGroupId);
                // Recorded after the swap, so an unchanged regularity on later calls skips the
                // lookup and the swap.
                m_lastActivePluginRegularity = selectInstance;
                s_trace.TraceEvent(TraceEventType.Verbose,
                    "Regularity {0} caused swap of group {1} into {2}: {3}", activePluginRegularity, selectedGroupId, m_parentFunctionGroup, m_parentGroupSwapPoint);
            }
        }
    }
}
