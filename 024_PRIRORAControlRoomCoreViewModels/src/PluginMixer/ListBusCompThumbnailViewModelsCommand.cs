/*
 * Builds the "ListBusCompThumbnails" terminal command over a bus comp thumbnail slot array and a
 * lock object, both supplied by the owner. With a slot argument, it checks the regular against the
 * bus comp thumbnail slot range, converts it to an array index and prints the paths and values of
 * every plugin view model in that slot. Without the argument, it prints the slot count path and
 * its current value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.LgxProperties;
using PRIRORA.NetworkTypes;
using PRIRORA.PropertyNotification;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.ViewModels.PluginMixer
{
    public sealed class ListBusCompThumbnailViewModelsCommand
    {
        public Cmd Cmd { get; }

        /// <summary>
        /// The array and lock are kept by reference. The caller must pass the same lock it holds
        /// when changing the array.
        /// </summary>
        public ListBusCompThumbnailViewModelsCommand(VmPath numBusCompThumbnailSlotsVmPath, LgxProperty<int> numBusCompThumbnailSlots, BusCompThumbnailSlotViewModel[] busCompThumbnailSlots, object viewModelsLock)
        {
            m_numBusCompThumbnailSlotsVmPath = numBusCompThumbnailSlotsVmPath;
            m_numBusCompThumbnailSlots = numBusCompThumbnailSlots;
            m_busCompThumbnailSlots = busCompThumbnailSlots;
            m_viewModelsLock = viewModelsLock;
            Cmd = new Cmd(Name, Help, CommandCallback, new OptionalArgument("slot", "Inspect a particular slot and its plugin in greater detail."));
        }

        private void CommandCallback(UserArgumentValues args)
        {
            if (args.GetInt32ValueForArgument("slot", out var slotRegular))
            {
                lock (m_viewModelsLock)
                {
                    // A regular that is valid for the range must map to an index inside the array.
                    // This means the array length has to cover the whole bus comp thumbnail slot
                    // range, or the assert fires.
                    if (AssignerRegularityHelper.IsRegularValid(AssignerRegularity.PerPluginMixerBusCompThumbnailSlot, slotRegular))
                    {
                        int slotIndex = AssignerRegularityHelper.ToIndex(AssignerRegularity.PerPluginMixerBusCompThumbnailSlot, slotRegular);

                        PriroraAssert.Assert(slotIndex >= 0 && slotIndex < m_busCompThumbnailSlots.Length,
                            "Valid slotIndex from slotRegular not valid with m_busCompThumbnailSlots array bounds.");

                        // Printing happens inside the lock, so the slot cannot change while it is
                        // listed.
                        PrintBusCompThumbnailSlotViewModel(m_busCompThumbnailSlots[slotIndex]);
                    }
                    else
                    {
                        // A regular outside the range gets a message, and nothing is indexed.
                        Console.WriteLine($"BusCompThumbnailSlotViewModel for Slot {slotRegular} doesn't exist.");
                    }
                }
            }
            else
            {
                List<BusCompThumbnailSlotViewModel> busCompThumbnailSlots;

                lock (m_viewModelsLock)
                {
                    busCompThumbnailSlots = m_busCompThumbnailSlots.ToList();
                }

                // The count shown is the property's value, read without taking the lock.
                Console.WriteLine($"{m_numBusCompThumbnailSlotsVmPath.Path} [{m_numBusCompThumbnailSlots.GetValue()}]");
            }
        }

        /// <summary>
        /// Prints every plugin view model of the slot and then a blank line to separate it from
        /// later output.
        /// </summary>
        private void PrintBusCompThumbnailSlotViewModel(BusCompThumbnailSlotViewModel busCompThumbnailSlotViewModel)
        {
            foreach (PluginViewModel pluginViewModel in busCompThumbnailSlotViewModel.GetAllPluginViewModels())
            {
                pluginViewModel.PrintAllVmPathsAndValues();
            }

            Console.WriteLine();
        }

        private const string Name = "ListBusCompThumbnails";
        private const string Help = "List all bus comp thumbnail view models created.";

        private readonly VmPath m_numBusCompThumbnailSlotsVmPath;
        private readonly LgxProperty<int> m_numBusCompThumbnailSlots;
        private readonly BusCompThumbnailSlotViewModel[] m_busCompThumbnailSlots;
        private readonly object m_viewModelsLock;
    }
}
