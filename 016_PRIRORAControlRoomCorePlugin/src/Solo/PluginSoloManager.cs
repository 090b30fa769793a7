using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Plugin.Solo
{
    /// <summary>
    /// Manages one solo group made of the solo blocks for the plugins a DAW host reports,
    /// rebuilding it whenever that list changes.
    /// </summary>
    public class PluginSoloManager : IDisposable // for SoloGroup in plugin coordinates
    {
        private readonly SoloGroup m_soloGroup;

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PluginSoloManager", SourceLevels.Information);

        // only supported solo hosts.  Not VST2, Analog and External
        private static readonly HashSet<AssignerRegularity> s_soloablePluginRegularities =
                new HashSet<AssignerRegularity>
                {
                        AssignerRegularity.PerNativeChannelStripPlugin,
                        AssignerRegularity.PerPrirora4kBChannelStripPlugin,
                        AssignerRegularity.PerPrirora4kEChannelStripPlugin
                };

        /// <summary>
        /// Keyed by regularity and regular, so building the managers twice throws a duplicate key
        /// exception from Dictionary.Add.
        /// </summary>
        private static readonly Dictionary<RegularAndRegularity, PluginSoloManager> s_allPluginSoloManagers =
                new Dictionary<RegularAndRegularity, PluginSoloManager>();

        public static void BuildSoloManagers()
        {
            foreach (var regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.PriroraPlugin))
            {
                // add host side PluginSoloManager for single plugin editor mode
                s_allPluginSoloManagers.Add(new RegularAndRegularity(AssignerRegularity.PriroraPlugin, regular),
                                            new PluginSoloManager(AssignerRegularity.PriroraPlugin, regular));
            }
        }

        private IReadOnlyList<SoloBlock> m_dawSoloBlocks = Array.Empty<SoloBlock>();

        public PluginSoloManager(AssignerRegularity dawRegularity, int dawRegular)
        {
            m_soloGroup = new SoloGroup(dawRegularity, dawRegular);

            var daw                      = new DisplayIfValidEventAssignerControl("SoloGroupDawPlugins", dawRegularity, dawRegular);
            daw.DisplayIfValidChanged += DawPluginsChanged;
            // The DAW plugin list arrives through DawPluginsChanged once this control is assigned.
            Assigner.TheAssigner.AssignByName(daw, "DawRegularAndRegularityList", dawRegularity, dawRegular); //ControlRoomCore
        }

        private void DawPluginsChanged(object sender, ValueEventArgs e)
        {
            var regularRegularityList = e as RegularAndRegularityListValueEventArgs;
            // A null argument is treated as an empty plugin list, which clears the group; any
            // other argument type is logged and ignored.
            if (e != null && regularRegularityList == null)
            {
                s_trace.TraceEvent(TraceEventType.Error,
                                   "DawPluginsChanged received unsupported ValueEventArgs {0}",
                                   e);
                return;
            }

            //May need validation code here if plugin gets pulled out in a TDM.
            var regularAndRegularities = regularRegularityList?.RegularAndRegularities ??
                                         new List<RegularAndRegularity>();

            // find any blocks that need to be removed from the sub-list as we change the DawPlugins to avoid aliasing issues
            var existingBlocks  = m_dawSoloBlocks;
            // Starts with every old block; blocks still in the new list are taken out below, so
            // only the ones that left remain.
            var blocksToRemove  = new HashSet<SoloBlock>(existingBlocks);
            var filteredSupportedPluginSoloable =
                    regularAndRegularities.Where(curRegularRegularity => s_soloablePluginRegularities.Contains(curRegularRegularity.Regularity));

            m_dawSoloBlocks = filteredSupportedPluginSoloable.Select(curRegularRegularity =>
                                                                             SoloBlockStore.Instance.GetSoloBlock(
                                                                                     curRegularRegularity)).ToList();

            // Handlers are detached from all old blocks before being attached to the new list, so
            // a block kept in both ends up with exactly one subscription.
            foreach (var soloBlock in existingBlocks)
            {
                soloBlock.Vst3SoloCutAvailableChanged        -= UpdateSoloModeAndGroupMembers;
                soloBlock.Vst3SoloCutEnabledInPluginChanged -= UpdateSoloModeAndGroupMembers;
            }

            foreach (var soloBlock in m_dawSoloBlocks)
            {
                soloBlock.Vst3SoloCutAvailableChanged        += UpdateSoloModeAndGroupMembers;
                soloBlock.Vst3SoloCutEnabledInPluginChanged += UpdateSoloModeAndGroupMembers;
                blocksToRemove.Remove(soloBlock);
            }

            // turn off any blocks that have moved out of this group
            foreach (var gs in blocksToRemove)
            {
                // Blocks that leave the group are reset so they do not keep solo settings from
                // this group.
                gs.SetUseVst3SoloMode(false, false);
            }

            UpdateSoloModeAndGroupMembers(this, EventArgs.Empty);
        }

        private void UpdateSoloModeAndGroupMembers(object sender, EventArgs e)
        {
            UpdateSoloMode();
            UpdateSoloGroupMembers();
        }

        private bool m_vst3SoloMode = false; // if false, use Pro Tools Control Room plugin side solo

        private void UpdateSoloMode()
        {
            // Stays true for an empty block list, so leaf solo override is then requested for no
            // blocks at all.
            bool allVst3SoloCutAvailable = true;

            // VST3 solo cut is only enabled if ALL plugins support it and have it enabled
            foreach (var gs in m_dawSoloBlocks)
            {
                if (!gs.Vst3SoloCutAvailable || !gs.Vst3SoloCutEnabledInPlugin)
                {
                    allVst3SoloCutAvailable = false;
                    break;
                }
            }

            // MIX-4101 - no key is received for the first Vst3 daw track item here,
            // so Vst3SoloMode is turned off and the leaf solo override is used instead.
            var useVst3SoloMode = false;

            // The override is on only when every block has VST3 solo cut both available and
            // enabled.
            var overRideLeafSolo = allVst3SoloCutAvailable;

            foreach (var gs in m_dawSoloBlocks)
            {
                gs.SetUseVst3SoloMode(useVst3SoloMode, overRideLeafSolo);
            }
        }

        private void UpdateSoloGroupMembers()
        {
            // m_vst3SoloMode is never set to true here, so the group always receives the DAW solo
            // blocks.
            m_soloGroup.SetSoloBlocks(m_vst3SoloMode ? Array.Empty<SoloBlock>() : m_dawSoloBlocks);
        }

        #region Disposable pattern

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
            {
                m_soloGroup.Dispose();

                // Asserts after disposing the group, so any dispose call reports a failure.
                PriroraAssert.Fail("PluginSoloManager doesn't currently support being disposed");
            }
        }

        #endregion
    }
}
