/*
 * Groups three switch-with-LED assigner controls, Pan, Sends and ShowAuto, under one view model.
 * The constructor registers each as a named child. LoadInScope later binds each to a control id
 * built from the given scope and the same name.
 */
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.LgxViewModel;

namespace PRIRORA.NucleusXViewModel
{
  public class AdvancedHUISettingsViewModel : LgxViewModel.LgxViewModel
  {
    public LgxSwitchLedAssignerControlViewModel Pan { get; }
    public LgxSwitchLedAssignerControlViewModel Sends { get; }
    public LgxSwitchLedAssignerControlViewModel ShowAuto { get; }

    public AdvancedHUISettingsViewModel()
    {
      AddChildViewModel(Pan = new LgxSwitchLedAssignerControlViewModel(), "Pan");
      AddChildViewModel(Sends = new LgxSwitchLedAssignerControlViewModel(), "Sends");
      AddChildViewModel(ShowAuto = new LgxSwitchLedAssignerControlViewModel(), "ShowAuto");
    }

    public void LoadInScope(ControlIdBuilder scope)
    {
      Pan.BuildAssignerControl(scope, "Pan");
      Sends.BuildAssignerControl(scope, "Sends");
      ShowAuto.BuildAssignerControl(scope, "ShowAuto");
    }
  }
}
