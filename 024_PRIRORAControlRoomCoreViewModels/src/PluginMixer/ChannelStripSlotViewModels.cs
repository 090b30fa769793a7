/*
 * Keeps channel strip slot view models in a dictionary keyed by slot regular and publishes a slot
 * count as a networked property. When the plugin slot order changes, the dictionary grows until it
 * has an entry for every position in the new order, and existing entries are kept. This code never
 * removes an entry. A diagnostic terminal command is built over the same dictionary and the same
 * lock object. Any code that touches the dictionary must therefore hold m_viewModelsLock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.CmdInterp;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.LgxProperties;
using PRIRORA.NetworkTypes;
using PRIRORA.PropertyNotification;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.ViewModels.PluginMixer
{
    public class ChannelStripSlotViewModels : SlotViewModels
    {
        public ChannelStripSlotViewModels(string parentPath) : base(parentPath)
        {
            // The count starts at 0 and is registered at its path, so it can be notified before
            // any slot order arrives.
            NumChannelStripSlots = new LgxProperty<int>(0);
            m_numChannelStripSlotsVmPath = ParentPath.Extend(PropertyName.NumChannelStripSlots);
            Singleton<NotificationManager>.Instance.RegisterProperty(NumChannelStripSlots, m_numChannelStripSlotsVmPath);

            // This must run after the count property and its path are set, because both are passed
            // into the list command.
            AddTerminalCommands();
        }

        public void HandlePluginSlotOrderChanged(List<AssignerRegularity> pluginTypeSlotOrder)
        {
            CreateUpdateChannelStripSlots(pluginTypeSlotOrder);
        }

        private void CreateUpdateChannelStripSlots(List<AssignerRegularity> pluginTypeSlotOrder)
        {
            // Slot keys start at the first valid channel strip regular and run upward without
            // gaps, because this loop is the only code here that adds keys.
            int minSlot = AssignerRegularityHelper.Min(AssignerRegularity.PerPluginMixerChannelStripSlot);

            var numChannelStripSlots = 0;

            lock (m_viewModelsLock)
            {
                numChannelStripSlots = m_channelStripSlotViewModelsBySlot.Count;
            }

            // maxSlot is the regular of the last existing slot. For example, with minSlot 1 and 3
            // stored slots, maxSlot is 3. An order of 5 entries gives newEndSlot 5, so slots 4 and
            // 5 are created. An order of 2 entries gives newEndSlot 3, so nothing is created, and
            // the count property becomes 2 while 3 entries remain.
            int maxSlot = numChannelStripSlots + minSlot - 1;
            int numChannelStripSlotsInOrder = pluginTypeSlotOrder.Count;
            int newEndSlot = System.Math.Max(numChannelStripSlots, numChannelStripSlotsInOrder) + minSlot -1;

            for (int iSlot = minSlot; iSlot <= newEndSlot; iSlot++)
            {
                // When the dictionary is empty, maxSlot is minSlot - 1, so every slot in the range
                // is new.
                if (0 == numChannelStripSlots || iSlot > maxSlot)
                {
                    ChannelStripSlotViewModel newChannelStripSlotViewModel = new ChannelStripSlotViewModel("ChannelStripSlot", ParentPath, iSlot, ControlRoomConstants.ValidChannelStripPluginRegularities);
                    // The slot's plugin view models are built under the shared ParentScope. Only
                    // the dictionary insert below is done under the lock.
                    newChannelStripSlotViewModel.BuildPluginViewModels(ParentScope);
                    lock (m_viewModelsLock)
                    {
                        m_channelStripSlotViewModelsBySlot.Add(iSlot, newChannelStripSlotViewModel);
                    }
                }
                else
                {
                    lock (m_viewModelsLock)
                    {
                        // An existing slot is only checked for presence and is not changed. If the
                        // entry is missing, an error is logged and the loop moves on.
                        if (!m_channelStripSlotViewModelsBySlot.TryGetValue(iSlot, out ChannelStripSlotViewModel existingStrip))
                        {
                            s_trace.TraceEvent(TraceEventType.Error, 0, $"Unable to retrieve previous channel strip slot view model for regular {iSlot}");
                            continue;
                        }
                    }
                }
            }

            // The count is set to the order length only when it differs. When it is set, it is
            // always transmitted over the network.
            if (NumChannelStripSlots.GetValue() != numChannelStripSlotsInOrder)
            {
                ((BaseLgxProperty)NumChannelStripSlots).SetValue(numChannelStripSlotsInOrder, TransmitOverNetwork.Always);
                s_trace.TraceEvent(TraceEventType.Verbose, 0, $"{PropertyName.NumChannelStripSlots} changed to {numChannelStripSlotsInOrder}");
            }
        }

        #region lgx:resource

        private void AddTerminalCommands()
        {
            CmdLevel rootLevel = Singleton<Interp>.Instance.FindOrAddLevel("PluginMixerViewModels", "Plugin Mixer View Model Diagnostics");

            // The command holds the live dictionary and the lock by reference, so its listing
            // matches current contents.
            var listViewmodelsCommand = new ListChannelStripViewModelsCommand(m_numChannelStripSlotsVmPath, NumChannelStripSlots, m_channelStripSlotViewModelsBySlot, m_viewModelsLock);

            rootLevel.AddCmd(listViewmodelsCommand.Cmd);
        }

        #endregion

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(ChannelStripSlotViewModels), SourceLevels.Information);

        private readonly VmPath m_numChannelStripSlotsVmPath;

        private LgxProperty<int> NumChannelStripSlots { get; }

        /// <summary>
        /// Guards m_channelStripSlotViewModelsBySlot both here and in
        /// ListChannelStripViewModelsCommand.
        /// </summary>
        private readonly object m_viewModelsLock = new object();
        private readonly Dictionary<int, ChannelStripSlotViewModel> m_channelStripSlotViewModelsBySlot = new Dictionary<int, ChannelStripSlotViewModel>();
    }
}
