/*
 * Builds the "ListChannelStrips" terminal command over the channel strip dictionary and lock that
 * ChannelStripSlotViewModels passes in. With a slot argument, it looks the slot up directly by
 * regular and prints every plugin view model's paths and values. Without the argument, it prints
 * the slot count path and its value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.LgxProperties;
using PRIRORA.NetworkTypes;
using PRIRORA.PropertyNotification;

namespace PRIRORA.ControlRoomCore.ViewModels.PluginMixer
{
    public sealed class ListChannelStripViewModelsCommand
    {
        public Cmd Cmd { get; }

        /// <summary>
        /// The dictionary and lock are kept by reference, so each run sees the owner's current
        /// entries.
        /// </summary>
        public ListChannelStripViewModelsCommand(
            VmPath numChannelStripSlotsVmPath,
            LgxProperty<int> numChannelStripSlots,
            Dictionary<int, ChannelStripSlotViewModel> channelStripSlotViewModelsBySlot,
            object viewModelsLock)
        {
            m_numChannelStripSlotsVmPath = numChannelStripSlotsVmPath;
            m_numChannelStripSlots = numChannelStripSlots;
            m_channelStripSlotViewModelsBySlot = channelStripSlotViewModelsBySlot;
            m_viewModelsLock = viewModelsLock;
            Cmd = new Cmd(Name, Help, CommandCallback,
                new OptionalArgument("slot", "Inspect a particular slot and its plugin in greater detail."));
        }

        private void CommandCallback(UserArgumentValues args)
        {
            if (args.GetInt32ValueForArgument("slot", out var slotRegular))
            {
                lock (m_viewModelsLock)
                {
                    // The lookup is by key, so any integer is accepted. A regular that was never
                    // created is reported as not existing, not as out of range.
                    if (m_channelStripSlotViewModelsBySlot.TryGetValue(slotRegular, out var channelStripSlotViewModel))
                    {
                        PrintChannelStripSlotViewModel(channelStripSlotViewModel);
                    }
                    else
                    {
                        Console.WriteLine($"ChannelStripSlotViewModel for Slot {slotRegular} doesn't exist.");
                    }
                }
            }
            else
            {
                List<ChannelStripSlotViewModel> channelStripSlotViewModels;

                lock (m_viewModelsLock)
                {
                    channelStripSlotViewModels = m_channelStripSlotViewModelsBySlot.OrderBy(pair => pair.Key).Select(pair => pair.Value).ToList();
                }

                // The value printed is the slot order length last published. It can be smaller
                // than the dictionary size, because the owner never removes entries.
                Console.WriteLine($"{m_numChannelStripSlotsVmPath.Path} [{m_numChannelStripSlots.GetValue()}]");
            }
        }

        /// <summary>
        /// Prints every plugin view model of the slot and then a blank line to separate it from
        /// later output.
        /// </summary>
        private void PrintChannelStripSlotViewModel(ChannelStripSlotViewModel channelStripSlotViewModel)
        {
            foreach (PluginViewModel pluginViewModel in channelStripSlotViewModel.GetAllPluginViewModels())
            {
                pluginViewModel.PrintAllVmPathsAndValues();
            }

            Console.WriteLine();
        }

        private const string Name = "ListChannelStrips";
        private const string Help = "List all channel strip view models created.";

        private readonly VmPath m_numChannelStripSlotsVmPath;
        private readonly LgxProperty<int> m_numChannelStripSlots;
        private readonly Dictionary<int, ChannelStripSlotViewModel> m_channelStripSlotViewModelsBySlot;
        private readonly object m_viewModelsLock;
    }
}
