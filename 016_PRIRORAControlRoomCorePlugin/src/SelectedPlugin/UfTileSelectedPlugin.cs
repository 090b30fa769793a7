using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Plugin.SelectedPlugin
{
    /// <summary>
    /// Keeps a selected plugin for the channel-strip UI tile, plus that plugin's index in the
    /// ordered list. The index is -1 when the plugin is not in the list.
    /// </summary>
    public class UfTileSelectedPlugin
    {
        private readonly SelectedPluginRegularityRegularAssignerFunction m_selectedPluginInstanceFunction;
        private readonly ReadonlyIntAssignerFunction m_curSelectedIndexInOrderedPluginsFunction;
        private readonly OrderedPluginInformationTracker m_pluginInfoTracker;
        private const int NoSelPluginIndexValue = -1;
        private RegularityRegularValueEventArgs m_curSelectedPluginValue = RegularityRegularValueEventArgs.NotSet;

        public UfTileSelectedPlugin(string selPluginFuncName, string selPluginIndexFuncName, int dawHostIndex, OrderedPluginInformationTracker pluginInfoTracker)
        {
            // Create the output function that will update when the displayed plugin should change
            m_selectedPluginInstanceFunction = new SelectedPluginRegularityRegularAssignerFunction(new FunctionId(selPluginFuncName, AssignerRegularity.OrderedPluginsFunctions, dawHostIndex));
            m_pluginInfoTracker = pluginInfoTracker;

            // Create an additional output which will capture the index of the currently displayed plugin
            m_curSelectedIndexInOrderedPluginsFunction = new ReadonlyIntAssignerFunction(selPluginIndexFuncName, AssignerRegularity.OrderedPluginsFunctions, dawHostIndex, 0, NoSelPluginIndexValue);

            // Create a control to receive messages and convert to a regular (because there's no native plugin rr in this project)
            var autoHideControl = new EventAssignerControl(selPluginFuncName + ".Ctrl", AssignerRegularity.OrderedPluginsFunctions, dawHostIndex);
            autoHideControl.DisplayChanged += CurSelectedPluginCtrlDisplayChanged;
            Assigner.TheAssigner.AssignById(autoHideControl, m_selectedPluginInstanceFunction.Id);

            m_pluginInfoTracker.OrderedPluginsChanged += OrderedPluginsChanged;
        }

        private int? CurSelIndexInOrderedPlugins => (m_curSelectedIndexInOrderedPluginsFunction.LastDisplayedValue as IntValueEventArgs)?.IntValue;

        private void CurSelectedPluginCtrlDisplayChanged(object sender, ValueEventArgs e)
        {
            if (e is RegularityRegularValueEventArgs regValue)
            {
                // The value is stored before the index update, which looks it up in the current
                // ordered list.
                m_curSelectedPluginValue = regValue;
                
                // If we receive a new regularity-regular, our displayed plugin may have changed. Update the index value function.
                UpdateSelectedIndexFunction(m_pluginInfoTracker.CurrentOrderedPlugins);
            }
        }

        private void OrderedPluginsChanged(object sender, EventArgs e)
        {
            var curOrderedPlugins = m_pluginInfoTracker.CurrentOrderedPlugins;
            var curSelectedPlugin = m_selectedPluginInstanceFunction.PluginRegularityRegularArgs;

            var isOrderedPluginsSetEmpty = curOrderedPlugins.Count == 0;
            var curSelectedPluginNotInOrdered = true;
            // Try and keep the selection on the same index if the plugin disappears
            int sameIndexItem = 0;
            for (int i = 0; i < curOrderedPlugins.Count; i++)
            {
                if (curOrderedPlugins[i].Regularity == curSelectedPlugin.Regularity &&
                    curOrderedPlugins[i].Regular == curSelectedPlugin.Regular)
                {
                    curSelectedPluginNotInOrdered = false;
                    break;
                }
                // Only entries before a match are scanned, but on a match this choice is not used.
                if (m_curSelectedIndexInOrderedPluginsFunction.LastDisplayedValue is IntValueEventArgs curIndexArgs && Math.Abs(i - curIndexArgs.IntValue) < Math.Abs(sameIndexItem - curIndexArgs.IntValue))
                {
                    sameIndexItem = i;
                }
            }
            // A plugin still in the list is kept selected, so reordering alone never changes the
            // selection.
            if (!isOrderedPluginsSetEmpty && curSelectedPluginNotInOrdered)
            {
                m_selectedPluginInstanceFunction.SendToDisplays(curOrderedPlugins[sameIndexItem]);
            }
            else if (isOrderedPluginsSetEmpty) // Unlikely, but possible if no plugins present in project
            {
                m_selectedPluginInstanceFunction.SendToDisplays(RegularityRegularValueEventArgs.NotSet);
            }

            UpdateSelectedIndexFunction(curOrderedPlugins);
        }

        private void UpdateSelectedIndexFunction(List<RegularityRegularValueEventArgs> curOrderedPlugins)
        {
            // IndexOf uses value equality of the args and gives -1 when the plugin is absent or
            // NotSet.
            var index = curOrderedPlugins.IndexOf(m_curSelectedPluginValue);
            if (index != CurSelIndexInOrderedPlugins)
            {
                m_curSelectedIndexInOrderedPluginsFunction.SendToDisplays(new IntValueEventArgs(index));
            }
        }
    }
}
