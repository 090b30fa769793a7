/*
 * Describes one layer's header: its name, a string array of DAW setup info, a revert switch,
 * selectors for layering target and layer option, a selected switch and a transport-master LED.
 * The constructor registers all seven as named children. LoadInScope binds each under the given
 * scope with the same name. The page creates one header per layer and places each under its own
 * indexed scope, LayerHeaders[n].
 */
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;

namespace PRIRORA.NucleusXViewModel
{
  public class LayerHeaderViewModel : LgxViewModel.LgxViewModel
  {
    public LgxStringAssignerControlViewModel LayerName { get; }
    public LgxStringArrayAssignerControlViewModel DawSetupInfo { get; }
    public LgxSwitchLedAssignerControlViewModel Revert { get; }
    /// <summary>
    /// Generic over the LayeringTarget enum; the option selector below uses LayerOption in the same
    /// way.
    /// </summary>
    public LgxEnumAssignerControlViewModel<LayeringTarget> LayeringTargetSelection { get; }
    public LgxEnumAssignerControlViewModel<LayerOption> LayerOptionSelection { get; }

    public LgxSwitchLedAssignerControlViewModel IsSelected { get; }
    /// <summary>
    /// A plain LED control, unlike IsSelected and Revert, which are switches with an LED, so here
    /// it only carries an indicator state.
    /// </summary>
    public LgxLedAssignerControlViewModel IsTransportMaster { get; }

    public LayerHeaderViewModel()
    {
      AddChildViewModel(LayerName = new LgxStringAssignerControlViewModel(), "LayerName");
      AddChildViewModel(DawSetupInfo = new LgxStringArrayAssignerControlViewModel(), "DawSetupInfo");
      AddChildViewModel(Revert = new LgxSwitchLedAssignerControlViewModel(), "Revert");
      AddChildViewModel(LayeringTargetSelection = new LgxEnumAssignerControlViewModel<LayeringTarget>(), "LayeringTargetSelection");
      AddChildViewModel(LayerOptionSelection = new LgxEnumAssignerControlViewModel<LayerOption>(), "LayerOptionSelection");
      AddChildViewModel(IsSelected = new LgxSwitchLedAssignerControlViewModel(), "IsSelected");
      AddChildViewModel(IsTransportMaster = new LgxLedAssignerControlViewModel(), "IsTransportMaster");
    }

    public void LoadInScope(ControlIdBuilder scope)
    {
      LayerName.BuildAssignerControl(scope, "LayerName");
      DawSetupInfo.BuildAssignerControl(scope, "DawSetupInfo");
      Revert.BuildAssignerControl(scope, "Revert");
      LayeringTargetSelection.BuildAssignerControl(scope, "LayeringTargetSelection");
      LayerOptionSelection.BuildAssignerControl(scope, "LayerOptionSelection");
      IsSelected.BuildAssignerControl(scope, "IsSelected");
      IsTransportMaster.BuildAssignerControl(scope, "IsTransportMaster");
    }
  }
}
