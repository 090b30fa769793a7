/*
 * Keeps meter plugin slot view models in a dictionary keyed by slot regular and publishes a slot
 * count as a networked property. It also builds one fixed "selected" slot at construction. When
 * the plugin slot order changes, the dictionary grows until it covers the new order length, and
 * existing entries are kept. This code never removes an entry. Each slot's plugin view models are
 * built under a scope that joins the parent scope name, the PerMeterPluginSlot regularity and the
 * slot regular, so controls are separated per slot.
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
    public class MeterPluginSlotViewModels : SlotViewModels
    {
        public MeterPluginSlotViewModels(string parentPath) : base(parentPath)
        {
            NumMeterPluginSlots = new LgxProperty<int>(0);
            m_numMeterPluginSlotsVmPath = ParentPath.Extend(PropertyName.NumMeterPluginSlots);
            Singleton<NotificationManager>.Instance.RegisterProperty(NumMeterPluginSlots, m_numMeterPluginSlotsVmPath);

            // The selected slot takes the first meter plugin slot regular. It is not stored in the
            // dictionary and is not counted in NumMeterPluginSlots.
            SelectedMeterPluginSlot = new MeterPluginSlotViewModel("SelectedMeterPluginSlot", ParentPath, s_selectedMeterPluginSlotRegular, ControlRoomConstants.ValidMeterPluginRegularities);

            // The scope must be built from the same regular as the selected slot, so that its
            // controls line up with that slot.
            var meterPluginSlotParentScope = new ControlIdBuilder(ParentScope.Name, AssignerRegularity.PerMeterPluginSlot, s_selectedMeterPluginSlotRegular);

            SelectedMeterPluginSlot.BuildPluginViewModels(meterPluginSlotParentScope);
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(MeterPluginSlotViewModels), SourceLevels.Information);
        /// <summary>
        /// This is the lowest valid meter plugin slot regular, and it is shared by every instance.
        /// </summary>
        private static readonly int s_selectedMeterPluginSlotRegular = AssignerRegularityHelper.Min(AssignerRegularity.PerMeterPluginSlot);

        private readonly VmPath m_numMeterPluginSlotsVmPath;

        private LgxProperty<int> NumMeterPluginSlots { get; }
        private MeterPluginSlotViewModel SelectedMeterPluginSlot { get; }

        private readonly object m_viewModelsLock = new object();
        /// <summary>
        /// Holds only the slots created from slot orders. Access goes through m_viewModelsLock.
        /// </summary>
        private readonly Dictionary<int, MeterPluginSlotViewModel> m_meterPluginSlotViewModelsBySlot = new Dictionary<int, MeterPluginSlotViewModel>();

        public void HandlePluginSlotOrderChanged(List<AssignerRegularity> pluginTypeSlotOrder)
        {
            CreateUpdateMeterPluginSlots(pluginTypeSlotOrder);
        }

        private void CreateUpdateMeterPluginSlots(List<AssignerRegularity> pluginTypeSlotOrder)
        {
            // Slot keys start at minSlot and run upward without gaps, because this loop is the
            // only code here that adds keys.
            int minSlot = AssignerRegularityHelper.Min(AssignerRegularity.PerMeterPluginSlot);

            var numMeterPluginSlots = 0;

            lock (m_viewModelsLock)
            {
                numMeterPluginSlots = m_meterPluginSlotViewModelsBySlot.Count;
            }

            // For example, with minSlot 1 and no stored slots, maxSlot is 0. An order of 4 entries
            // gives newEndSlot 4, so slots 1 to 4 are created. A later order of 2 entries gives
            // newEndSlot 4, creates nothing, and sets the count property to 2.
            int maxSlot = numMeterPluginSlots + minSlot - 1;
            int numMeterPluginSlotsInOrder = pluginTypeSlotOrder.Count;
            int newEndSlot = System.Math.Max(numMeterPluginSlots, numMeterPluginSlotsInOrder) + minSlot - 1;

            for (int iSlot = minSlot; iSlot <= newEndSlot; iSlot++)
            {
                // When the dictionary is empty, every slot in the range is new.
                if (0 == numMeterPluginSlots || iSlot > maxSlot)
                {
                    MeterPluginSlotViewModel newMeterPluginSlotViewModel = new MeterPluginSlotViewModel("MeterPluginSlot", ParentPath, iSlot, ControlRoomConstants.ValidMeterPluginRegularities);
                    // Each new slot gets its own scope from its regular, unlike the channel strip
                    // slots, which all use the shared ParentScope.
                    var meterPluginSlotParentScope = new ControlIdBuilder(ParentScope.Name, AssignerRegularity.PerMeterPluginSlot, iSlot);
                    newMeterPluginSlotViewModel.BuildPluginViewModels(meterPluginSlotParentScope);

                    // The view model is fully built before it is inserted, and only the insert
                    // holds the lock.
                    lock (m_viewModelsLock)
                    {
                        m_meterPluginSlotViewModelsBySlot.Add(iSlot, newMeterPluginSlotViewModel);
                    }
                }
                else
                {
                    lock (m_viewModelsLock)
                    {
                        // An existing slot is only checked for presence and is not changed. If the
                        // entry is missing, an error is logged and the loop moves on.
                        if (!m_meterPluginSlotViewModelsBySlot.TryGetValue(iSlot, out MeterPluginSlotViewModel existingStrip))
                        {
                            s_trace.TraceEvent(TraceEventType.Error, 0, $"Unable to retrieve previous meter plugin slot view model for regular {iSlot}");
                            continue;
                        }
                    }
                }
            }

            // The count is set to the order length only when it differs. When it is set, it is
            // always transmitted over the network.
            if (NumMeterPluginSlots.GetValue() != numMeterPluginSlotsInOrder)
            {
                ((BaseLgxProperty)NumMeterPluginSlots).SetValue(numMeterPluginSlotsInOrder, TransmitOverNetwork.Always);
                s_trace.TraceEvent(TraceEventType.Verbose, 0, $"{PropertyName.NumMeterPluginSlots} changed to {numMeterPluginSlotsInOrder}");
            }
        }
    }
}
