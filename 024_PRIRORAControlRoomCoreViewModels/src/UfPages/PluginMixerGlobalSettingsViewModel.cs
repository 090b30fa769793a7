/*
 * Holds six on/off settings for plugin mixer behaviour, each a switch-with-LED assigner control.
 * The constructor registers every setting as a child under its property name, and LoadInScope
 * builds each against the caller's scope under the same name. All six properties are private, so
 * no other code reaches them through this class's members. The names registered with
 * AddChildViewModel are what identify them.
 */
using System.Runtime.CompilerServices;
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.ViewModels.UfPages
{
    public class PluginMixerGlobalSettingsViewModel : LgxViewModel.LgxViewModel
    {
        /// <summary>
        /// Each setting's child name and built name both come from nameof, so renaming a property
        /// changes both at once.
        /// </summary>
        private LgxSwitchLedAssignerControlViewModel SelectedParameterFollowsPlugin { get; }

        private LgxSwitchLedAssignerControlViewModel FaderBankingFollowsPlugin { get; }

        private LgxSwitchLedAssignerControlViewModel FaderTouchSelectsTrack { get; }

        private LgxSwitchLedAssignerControlViewModel AutoScrollPluginMixer { get; }

        private LgxSwitchLedAssignerControlViewModel Uf1FollowsSelectedPluginMixerChannel { get; }

        private LgxSwitchLedAssignerControlViewModel Uf1AutoPageToPluginMixerParameter { get; }


        public PluginMixerGlobalSettingsViewModel()
        {
            AddChildViewModel(SelectedParameterFollowsPlugin = new LgxSwitchLedAssignerControlViewModel(), nameof(SelectedParameterFollowsPlugin));
            AddChildViewModel(FaderBankingFollowsPlugin = new LgxSwitchLedAssignerControlViewModel(), nameof(FaderBankingFollowsPlugin));
            AddChildViewModel(FaderTouchSelectsTrack = new LgxSwitchLedAssignerControlViewModel(), nameof(FaderTouchSelectsTrack));
            AddChildViewModel(AutoScrollPluginMixer = new LgxSwitchLedAssignerControlViewModel(), nameof(AutoScrollPluginMixer));
            AddChildViewModel(Uf1FollowsSelectedPluginMixerChannel = new LgxSwitchLedAssignerControlViewModel(), nameof(Uf1FollowsSelectedPluginMixerChannel));
            AddChildViewModel(Uf1AutoPageToPluginMixerParameter = new LgxSwitchLedAssignerControlViewModel(), nameof(Uf1AutoPageToPluginMixerParameter));
        }

        /// <summary>
        /// Uses the scope as passed; any group name must already be part of it, since only each
        /// setting's own name is added here.
        /// </summary>
        public void LoadInScope(ControlIdBuilder scope)
        {
            SelectedParameterFollowsPlugin.BuildAssignerControl(scope, nameof(SelectedParameterFollowsPlugin));
            FaderBankingFollowsPlugin.BuildAssignerControl(scope, nameof(FaderBankingFollowsPlugin));
            FaderTouchSelectsTrack.BuildAssignerControl(scope, nameof(FaderTouchSelectsTrack));
            AutoScrollPluginMixer.BuildAssignerControl(scope, nameof(AutoScrollPluginMixer));
            Uf1FollowsSelectedPluginMixerChannel.BuildAssignerControl(scope, nameof(Uf1FollowsSelectedPluginMixerChannel));
            Uf1AutoPageToPluginMixerParameter.BuildAssignerControl(scope, nameof(Uf1AutoPageToPluginMixerParameter));
        }
    }
}
