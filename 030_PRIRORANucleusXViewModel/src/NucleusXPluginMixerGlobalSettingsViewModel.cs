/*
 * Carries three global plugin mixer switches, each a switch with an LED: selected parameter
 * follows plugin, fader banking follows plugin, and fader touch selects track. They are private,
 * so they are reached only through the framework's named child registration. LoadInScope binds
 * each under the given scope with the same name.
 */
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.LgxViewModel;

namespace PRIRORA.NucleusXViewModel
{
    public class NucleusXPluginMixerGlobalSettingsViewModel : LgxViewModel.LgxViewModel
    {
        private LgxSwitchLedAssignerControlViewModel NucleusSelectedParameterFollowsPlugin { get; }

        private LgxSwitchLedAssignerControlViewModel NucleusFaderBankingFollowsPlugin { get; }

        private LgxSwitchLedAssignerControlViewModel NucleusFaderTouchSelectsTrack { get; }

        public NucleusXPluginMixerGlobalSettingsViewModel()
        {
            // Register child viewmodels with framework
            AddChildViewModel(NucleusSelectedParameterFollowsPlugin = new LgxSwitchLedAssignerControlViewModel(), "NucleusSelectedParameterFollowsPlugin");
            AddChildViewModel(NucleusFaderBankingFollowsPlugin = new LgxSwitchLedAssignerControlViewModel(), "NucleusFaderBankingFollowsPlugin");
            AddChildViewModel(NucleusFaderTouchSelectsTrack = new LgxSwitchLedAssignerControlViewModel(), "NucleusFaderTouchSelectsTrack");

        }

        /// <summary>
        /// The page calls this with its scope plus PluginMixerGlobalSettings appended.
        /// </summary>
        public void LoadInScope(ControlIdBuilder scope)
        {
            NucleusSelectedParameterFollowsPlugin.BuildAssignerControl(scope, "NucleusSelectedParameterFollowsPlugin");
            NucleusFaderBankingFollowsPlugin.BuildAssignerControl(scope, "NucleusFaderBankingFollowsPlugin");
            NucleusFaderTouchSelectsTrack.BuildAssignerControl(scope, "NucleusFaderTouchSelectsTrack");

        }
    }
}
