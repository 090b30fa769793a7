/*
 * Groups three switch-with-LED assigner controls: Pan, Sends and ShowAuto. The constructor
 * registers each one as a child, and LoadInScope builds each against the caller's scope. Both
 * steps use the same nameof string, so a control's child name and its built name always match.
 */
using System.Runtime.CompilerServices;
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.ViewModels.UfPages
{
    public class AdvancedHUISettingsViewModel : LgxViewModel.LgxViewModel
    {
        public LgxSwitchLedAssignerControlViewModel Pan { get; }

        public LgxSwitchLedAssignerControlViewModel Sends { get; }

        public LgxSwitchLedAssignerControlViewModel ShowAuto { get; }

        public AdvancedHUISettingsViewModel()
        {
            AddChildViewModel(Pan = new LgxSwitchLedAssignerControlViewModel(), nameof(Pan));
            AddChildViewModel(Sends = new LgxSwitchLedAssignerControlViewModel(), nameof(Sends));
            AddChildViewModel(ShowAuto = new LgxSwitchLedAssignerControlViewModel(), nameof(ShowAuto));
        }

        /// <summary>
        /// Uses the scope exactly as passed; BuildAssignerControl adds only each control's own
        /// name.
        /// </summary>
        public void LoadInScope(ControlIdBuilder scope)
        {
            Pan.BuildAssignerControl(scope, nameof(Pan));
            Sends.BuildAssignerControl(scope, nameof(Sends));
            ShowAuto.BuildAssignerControl(scope, nameof(ShowAuto));
        }
    }
}
