/*
 * Wraps a single switch-with-LED assigner control, DisableHandshaking. It is registered as a child
 * at construction, and LoadInScope binds it to a control id under the given scope using the same
 * name.
 */
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.LgxViewModel;

namespace PRIRORA.NucleusXViewModel
{
  public class AdvancedMCUSettingsViewModel : LgxViewModel.LgxViewModel
  {
    public LgxSwitchLedAssignerControlViewModel DisableHandshaking { get; }

    public AdvancedMCUSettingsViewModel()
    {
      AddChildViewModel(DisableHandshaking = new LgxSwitchLedAssignerControlViewModel(), "DisableHandshaking");
    }

    public void LoadInScope(ControlIdBuilder scope)
    {
      DisableHandshaking.BuildAssignerControl(scope, "DisableHandshaking");

    }
  }
}
