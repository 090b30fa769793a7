/*
 * Keeps, for each layer option, a map from selection mode to function-group name, and swaps the
 * matching child group into a named swap point of a parent group on each virtual MIDI port of one
 * layer. Callers fill the maps with AddSelectionModesSwapInfoDictionaryForOption, then call
 * SetLayerOptionAndSelectionMode, which stores the pair and refreshes at once. A map added later
 * has no effect until the next set call. Parent groups are looked up through the GroupManager
 * singleton by name, port and index 0, and a missing parent is only logged.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

// ReSharper disable once CheckNamespace

namespace PRIRORA.ControlRoomCore.Daw.SelectionManagement
{
    /// <summary>
    ///     This class deals with being given various dictionaries containing selection mode-type, FunctionGroup-name pairs.
    ///     It is given all the mappings, it can then be a layer, an option and a mode.
    ///     Then it can load up a specific parameterised functiongroup and swap it into the appropriate layer.
    /// </summary>
    public class SelectionModeGroupSwapper
    {
        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource(nameof(SelectionModeGroupSwapper), SourceLevels.Warning);

        /// <summary>
        /// Layer whose virtual MIDI port range is walked on each refresh.
        /// </summary>
        private readonly int m_layer;

        private readonly string m_parentGroupName;

        /// <summary>
        /// Name of the swap point inside each parent group that receives the chosen child group.
        /// </summary>
        private readonly string m_swapPointName;

        private LayerOption m_currentLayerOption;
        private SelectionMode m_currentSelectionMode;
        /// <summary>
        /// When true, the parent name gets an option suffix and non-DAW-based options cause every
        /// port to be skipped.
        /// </summary>
        private readonly bool m_useLayerOptionInParentName;

        private Dictionary<LayerOption, Dictionary<SelectionMode, string>> SwapInfoDictionary { get; }
            = new Dictionary<LayerOption, Dictionary<SelectionMode, string>>();

        public SelectionModeGroupSwapper(int layer, string parentGroupName, string swapPointName, bool useLayerOptionInParentName = false)
        {
            m_layer = layer;
            m_parentGroupName = parentGroupName;
            m_swapPointName = swapPointName;
            m_useLayerOptionInParentName = useLayerOptionInParentName;
        }

        /// <summary>
        /// Example: parent "AutomationFunctions" with option Hui and the flag set gives
        /// "AutomationFunctions.LayerOptionHui"; without the flag it stays "AutomationFunctions".
        /// </summary>
        private string ParentGroupName => m_useLayerOptionInParentName ? $"{m_parentGroupName}.LayerOption{m_currentLayerOption}" : m_parentGroupName;
        
        /// <summary>
        /// Replaces any map already stored for the option. The dictionary reference is kept, so
        /// later changes the caller makes to it are seen on the next refresh.
        /// </summary>
        public void AddSelectionModesSwapInfoDictionaryForOption(LayerOption option,
            Dictionary<SelectionMode, string> swaps)
        {
            SwapInfoDictionary[option] = swaps;
        }

        /// <summary>
        /// The lookup depends on the pair, so both are set together; the refresh runs even if
        /// neither value changed.
        /// </summary>
        public void SetLayerOptionAndSelectionMode(LayerOption option,
            SelectionMode mode)
        {
            m_currentLayerOption = option;
            m_currentSelectionMode = mode;
            RefreshSwaps();
        }

        private void RefreshSwaps()
        {
            s_trace.TraceEvent(TraceEventType.Information, 0,
                $"RefreshSwaps called on layer {m_layer}");

            // Each port in the layer's range has its own parent and child group, both identified
            // by the port number with index 0.
            var ports = LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayer(m_layer);
            foreach (int port in ports)
            {
                // With the option-suffixed parent name, a non-DAW-based option makes no swap and
                // logs no missing-parent error on any port.
                if (!m_currentLayerOption.IsDawBased() && m_useLayerOptionInParentName)
                {
                    continue;
                }

                var parentGroupId = new FunctionGroupId(ParentGroupName, AssignerRegularity.VirtualMidiPort, port, 0);
                FunctionGroup parentGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(parentGroupId);

                if (parentGroup != null)
                {
                    // Null means the option has a map without an entry for the mode; the parent
                    // then keeps whatever child it already holds.
                    FunctionGroupId childGroupId = GetSwapGroupIdForLayerOptionAndMode(port);

                    if (childGroupId != null)
                    {
                        s_trace.TraceEvent(TraceEventType.Information, 0, $"RefreshSwaps swapping group ID {childGroupId} into {parentGroup.Id}");
                        parentGroup.Swap(m_swapPointName, childGroupId);
                    }
                }
                else
                {
                    // Only logged; the loop goes on with the remaining ports.
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"Failed to find the function parent group \"{parentGroupId}\"");
                }
            }
        }

        /// <summary>
        /// Three outcomes: a DAW-based option with an entry for the mode gives that group on this
        /// port; a DAW-based option whose map lacks the mode gives null, so no swap; a
        /// non-DAW-based option or one with no map gives the blank group id, which is swapped in.
        /// </summary>
        private FunctionGroupId GetSwapGroupIdForLayerOptionAndMode(int port)
        {
            // Example: Hui with the ChannelView map (Normal only) and mode Record finds the map
            // but not the mode, so null is returned.
            if (m_currentLayerOption.IsDawBased() && SwapInfoDictionary.TryGetValue(m_currentLayerOption, out var modesDictionary))
            {
                if (modesDictionary.TryGetValue(m_currentSelectionMode, out var groupId))
                {
                    return new FunctionGroupId(groupId, AssignerRegularity.VirtualMidiPort, port, 0);
                }

                s_trace.TraceEvent(TraceEventType.Information, 0,
                    $"GetSwapGroupForLayerOptionAndMode did not find data for option {m_currentLayerOption} and mode {m_currentSelectionMode} on port {port}");
                return null;
            }

            s_trace.TraceEvent(TraceEventType.Information, 0,
                $"GetSwapGroupForLayerOptionAndMode did not find data for option {m_currentLayerOption} on port {port}");
            return FunctionGroup.BlankFunctionGroupId;
        }
    }
}
