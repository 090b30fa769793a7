/*
 * Wraps a console command named ShowBusComp that takes no arguments. When run, it prints the VM
 * paths and values of every plugin view model in the given bus comp slot, followed by a blank
 * line.
 */
using System;
using PRIRORA.CmdInterp;

namespace PRIRORA.ControlRoomCore.ViewModels.PluginMixer
{
    public sealed class ShowBusCompSlotViewModelCommand
    {
        private const string Name = "ShowBusComp";
        private const string Help = "Show the selected bus comp slot view model.";

        public Cmd Cmd { get; }
        private readonly BusCompSlotViewModel m_busCompSlotViewModel;

        public ShowBusCompSlotViewModelCommand(BusCompSlotViewModel busCompSlotViewModel)
        {
            Cmd = new Cmd(Name, Help, CommandCallback, Array.Empty<Argument>());
            m_busCompSlotViewModel = busCompSlotViewModel;
        }

        private void CommandCallback(UserArgumentValues args)
        {
            // GetAllPluginViewModels returns a copy taken under the slot's lock, so the printing
            // happens outside that lock.
            foreach (var pluginViewModel in m_busCompSlotViewModel.GetAllPluginViewModels())
            {
                pluginViewModel.PrintAllVmPathsAndValues();
            }

            Console.WriteLine();
        }
    }
}
