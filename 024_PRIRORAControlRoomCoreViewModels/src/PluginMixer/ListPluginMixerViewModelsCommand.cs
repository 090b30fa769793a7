/*
 * Builds the "ListPluginMixerViewModels" terminal command. For each assigner control view model in
 * the supplied list, it prints the path, and for a few known subtypes it also prints the main
 * value in brackets. The list is held by reference without a lock, so items added later are
 * included.
 */
using System;
using System.Collections.Generic;
using PRIRORA.CmdInterp;
using PRIRORA.LgxViewModel;

namespace PRIRORA.ControlRoomCore.ViewModels.PluginMixer
{
    public sealed class ListPluginMixerViewModelsCommand
    {
        public Cmd Cmd { get; }

        public ListPluginMixerViewModelsCommand(List<LgxAssignerControlViewModel> pluginMixerViewModels)
        {
            m_pluginMixerViewModels = pluginMixerViewModels;
            Cmd = new Cmd(Name, Help, CommandCallback);
        }

        private void CommandCallback(UserArgumentValues args)
        {
            foreach (LgxAssignerControlViewModel lgxAssignerControlViewModel in m_pluginMixerViewModels)
            {
                // A null PathToHere gives a null path, which is handled the same way as an empty
                // path in the else branch below.
                string path = lgxAssignerControlViewModel.PathToHere?.Path;

                if (!string.IsNullOrEmpty(path))
                {
                    // The first type test that matches decides which value is printed. A view
                    // model of any other type prints only its path.
                    if (lgxAssignerControlViewModel is LgxLedAssignerControlViewModel lgxLedAssignerControlViewModel)
                    {
                        Console.WriteLine($"{path} [{lgxLedAssignerControlViewModel.BoolLedState.GetValue()}]");
                    }
                    else if (lgxAssignerControlViewModel is LgxIntRealAssignerControlViewModel intRealAssignerControlViewModel)
                    {
                        Console.WriteLine($"{path} [{intRealAssignerControlViewModel.IntValue.GetValue()}]");
                    }
                    else if (lgxAssignerControlViewModel is LgxIntAssignerControlViewModel intAssignerControlViewModel)
                    {
                        Console.WriteLine($"{path} [{intAssignerControlViewModel.IntValue.GetValue()}]");
                    }
                    else if (lgxAssignerControlViewModel is LgxBoolAssignerControlViewModel boolAssignerControlViewModel)
                    {
                        Console.WriteLine($"{path} [{boolAssignerControlViewModel.BoolValue.GetValue()}]");
                    }
                    else
                    {
                        Console.WriteLine(path);
                    }
                }
                else
                {
                    // With no usable path, the ControlId is printed instead, so the entry still
                    // shows up.
                    Console.WriteLine($"No view model path for {lgxAssignerControlViewModel.ControlId}");
                }
            }
        }

        private const string Name = "ListPluginMixerViewModels";
        private const string Help = "List plugin mixer view models. (Not including slots/plugins).";

        private readonly List<LgxAssignerControlViewModel> m_pluginMixerViewModels;
    }
}
