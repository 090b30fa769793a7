using System;
using System.Collections.Generic;

using PRIRORA.AssignerGroups;
using PRIRORA.ControlRoomCore.Plugin.Layering;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AssignerConfig.PluginLayerMapping
{
    /// <summary>
    /// This class swaps strip-level plugin groups when plugin layers are remapped.
    /// </summary>
    public class PluginLayerStripGroupsSwapper
    {
        static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(PluginLayerStripGroupsSwapper), System.Diagnostics.SourceLevels.Warning);

        readonly string m_swapPoint;
        readonly AssignerRegularity m_groupRegularity;
        readonly PluginLayerRegularMapper m_layerRegularMapper;
        readonly string m_swapFunctionGroupNameStem;
        readonly FunctionGroupId m_blankStripSwapGroupId;
        readonly Dictionary<int, FunctionGroup> m_stripParentFunctionGroups = new Dictionary<int, FunctionGroup>();

        /// <summary>
        /// Construct an instance.
        /// </summary>
        /// <param name="parentFunctionGroupName">
        /// The name of the parent groups, each per strip, that will be swapped into a new function group.
        /// </param>
        /// <param name="swapPoint">
        /// The swap point within the parent groups, that will hold the new groups.
        /// </param>
        /// <param name="swapFunctionGroupNameStem">
        /// The prefix in the name of groups that are swapped into the parent groups.
        /// </param>
        /// <param name="pluginType">
        /// The kind of plugin that defines the layer mapping.
        /// </param>
        /// <param name="blankStripSwapGroupId">
        /// The blank group id.
        /// </param>
        /// <param name="groupRegularity">
        /// Regularity common across all groups involved.
        /// </param>
        /// <param name="firstGroupRegular">
        /// The first instance value of the parent strip-level groups to swap. If omitted, leftmost.
        /// </param>
        /// <param name="lastGroupRegular">
        /// The last instance value of the parent strip-level groups to swap. If omitted, rightmost.
        /// </param>
        public PluginLayerStripGroupsSwapper(
            string parentFunctionGroupName,
            string swapPoint,
            string swapFunctionGroupNameStem,
            HostedPluginType pluginType,
            FunctionGroupId blankStripSwapGroupId,
            AssignerRegularity groupRegularity,
            int? firstGroupRegular = null,
            int? lastGroupRegular = null)
        {
            m_groupRegularity = groupRegularity;
            m_swapPoint = swapPoint;
            m_swapFunctionGroupNameStem = swapFunctionGroupNameStem;
            m_blankStripSwapGroupId = blankStripSwapGroupId;
            // When no bounds are given, the range covers the whole regularity, from Min to Max
            // inclusive. A range with first greater than last registers no strips at all.
            for (int stripIndex = firstGroupRegular ?? groupRegularity.Min(); stripIndex <= (lastGroupRegular ?? groupRegularity.Max()); stripIndex++)
            {
                var parentGroupId = new FunctionGroupId(parentFunctionGroupName, groupRegularity, stripIndex);
                var parentFunctionGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(parentGroupId);
                // A missing parent group is logged and skipped, so that strip is never swapped and
                // the other strips still are.
                if (parentFunctionGroup == null)
                {
                    s_trace.TraceEvent(
                        System.Diagnostics.TraceEventType.Error,
                        "Failed to find parent group to swap into: {0}", parentGroupId);
                    continue;
                }
                // Add throws on a duplicate key, but each index is visited only once, so no
                // duplicate can occur.
                m_stripParentFunctionGroups.Add(stripIndex, parentFunctionGroup);
            }
            m_layerRegularMapper = Singleton<PluginLayerRegularMapperStore>.Instance.GetPluginLayerRegularMapper(pluginType);
            // Swapping happens only when the mapping changes, and nothing is swapped at
            // construction. This handler is never detached, so the mapper keeps this instance
            // reachable for as long as the mapper itself lives.
            m_layerRegularMapper.LayerMappingChanged += LayerChanged;
        }

        private void LayerChanged(object sender, EventArgs e)
        {
            // Swap groups in, according to the mapping of strip -> plugin layer.
            foreach (var item in m_stripParentFunctionGroups)
            {
                var stripRegular = item.Key;
                var parentFunctionGroup = item.Value;
                FunctionGroupId swapGroupId;
                // A strip with no mapped layer gets the blank group, so the swap point is always
                // filled with something.
                var regularAndRegularity = m_layerRegularMapper.MapLayerIndex(stripRegular);
                if (regularAndRegularity == null)
                    swapGroupId = m_blankStripSwapGroupId;
                else
                    swapGroupId = new FunctionGroupId(m_swapFunctionGroupNameStem + regularAndRegularity.Regularity, m_groupRegularity, stripRegular);
                parentFunctionGroup.Swap(m_swapPoint, swapGroupId);
            }
        }
    }
}
