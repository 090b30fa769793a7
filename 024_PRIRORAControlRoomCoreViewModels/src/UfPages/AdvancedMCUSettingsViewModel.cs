/*
 * Holds one switch-with-LED assigner control, DisableHandshaking. It is registered as a child in
 * the constructor and built under the same name against the caller's scope in LoadInScope.
 */
using System.Runtime.CompilerServices;
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.ViewModels.UfPages
{
    public class AdvancedMCUSettingsViewModel : LgxViewModel.LgxViewModel
    {
        public LgxSwitchLedAssignerControlViewModel DisableHandshaking { get; }

        public AdvancedMCUSettingsViewModel()
        {
            AddChildViewModel(DisableHandshaking = new LgxSwitchLedAssignerControlViewModel(), nameof(DisableHandshaking));
        }

        /// <summary>
        /// Any group name must already be in the scope, because nothing is appended here.
        /// </summary>
        public void LoadInScope(ControlIdBuilder scope)
        {
            DisableHandshaking.BuildAssignerControl(scope, nameof(DisableHandshaking));
        }
    }
}
