/*
 * Collects the controls of one layer header: a name, a string array, a revert switch, two enum
 * selections, a selection switch and a transport-master LED. The constructor registers each
 * control as a child under its property name. LoadInScope builds each one against the caller's
 * scope under that same name.
 */
using System.Runtime.CompilerServices;
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.LgxViewModel;
using LgxStringArrayAssignerControlViewModel = PRIRORA.NucleusXViewModel.LgxStringArrayAssignerControlViewModel;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.ViewModels.UfPages
{
    public class LayerHeaderViewModel : LgxViewModel.LgxViewModel
    {
        public LgxStringAssignerControlViewModel LayerName { get; }

        public LgxStringArrayAssignerControlViewModel DawSetupInfo { get; }

        public LgxSwitchLedAssignerControlViewModel Revert { get; }

        public LgxEnumAssignerControlViewModel<LayeringTarget> LayeringTargetSelection { get;  }

        public LgxEnumAssignerControlViewModel<LayerOption> LayerOptionSelection { get; }

        public LgxSwitchLedAssignerControlViewModel IsSelected { get; }

        /// <summary>
        /// This is an LED-only control type, unlike the switch-with-LED type used for Revert and
        /// IsSelected.
        /// </summary>
        public LgxLedAssignerControlViewModel IsTransportMaster { get; }

        public LayerHeaderViewModel()
        {
            AddChildViewModel(LayerName = new LgxStringAssignerControlViewModel(), nameof(LayerName));
            AddChildViewModel(DawSetupInfo = new LgxStringArrayAssignerControlViewModel(), nameof(DawSetupInfo));
            AddChildViewModel(Revert = new LgxSwitchLedAssignerControlViewModel(), nameof(Revert));
            AddChildViewModel(LayeringTargetSelection = new LgxEnumAssignerControlViewModel<LayeringTarget>(null), nameof(LayeringTargetSelection));
            AddChildViewModel(LayerOptionSelection = new LgxEnumAssignerControlViewModel<LayerOption>(null), nameof(LayerOptionSelection));
            AddChildViewModel(IsSelected = new LgxSwitchLedAssignerControlViewModel(), nameof(IsSelected));
            AddChildViewModel(IsTransportMaster = new LgxLedAssignerControlViewModel(), nameof(IsTransportMaster));
        }

        /// <summary>
        /// Every control here shares one scope; only the name passed to BuildAssignerControl tells
        /// them apart, and each name comes from a distinct property.
        /// </summary>
        public void LoadInScope(ControlIdBuilder scope)
        {
            LayerName.BuildAssignerControl(scope, nameof(LayerName));
            DawSetupInfo.BuildAssignerControl(scope, nameof(DawSetupInfo));
            Revert.BuildAssignerControl(scope, nameof(Revert));

            LayeringTargetSelection.BuildAssignerControl(scope, nameof(LayeringTargetSelection));
            LayerOptionSelection.BuildAssignerControl(scope, nameof(LayerOptionSelection));
            IsSelected.BuildAssignerControl(scope, nameof(IsSelected));
            IsTransportMaster.BuildAssignerControl(scope, nameof(IsTransportMaster));
        }
    }
}
