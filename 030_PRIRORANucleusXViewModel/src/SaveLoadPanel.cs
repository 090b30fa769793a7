/*
 * Provides a save/load panel with seven display controls: current profile, profile status, errors,
 * save and load paths, a need-to-save LED and a default dialog path. It also offers save and reset
 * actions. The constructor registers the controls and actions and creates an event control for
 * file commands from the root path. LoadInScope binds only the seven display controls. The actions
 * send file operation requests through the event control, each tagged with the registry name.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.FileAssignerArgs.Commands;

namespace PRIRORA.NucleusXViewModel
{
  public class SaveLoadPanel : LgxViewModel.LgxViewModel
  {
    public LgxStringAssignerControlViewModel CurrentProfile { get; }
    public LgxStringAssignerControlViewModel ErrorFeedback { get; }
    public LgxStringAssignerControlViewModel ProfileNameAndStatus { get; }
    public LgxStringAssignerControlViewModel SaveAsPath { get; }
    public LgxStringAssignerControlViewModel LoadNewPath { get; }
    public LgxLedAssignerControlViewModel NeedToSave { get; }
    public LgxStringAssignerControlViewModel DefaultFileDialogPath { get; }
    private readonly AssignerControl m_fileCommandControl;
    private readonly string m_registryName;

    public SaveLoadPanel(String rootVmPath, String registryName)
    {
      AddChildViewModel(CurrentProfile = new LgxStringAssignerControlViewModel(), "CurrentProfile");
      AddChildViewModel(ProfileNameAndStatus = new LgxStringAssignerControlViewModel(), "ProfileNameAndStatus");
      AddChildViewModel(ErrorFeedback = new LgxStringAssignerControlViewModel(), "ErrorFeedback");
      AddChildViewModel(SaveAsPath = new LgxStringAssignerControlViewModel(), "SaveAsPath");
      AddChildViewModel(LoadNewPath = new LgxStringAssignerControlViewModel(), "LoadNewPath");
      AddChildViewModel(NeedToSave = new LgxLedAssignerControlViewModel(), "NeedToSave");
      AddChildViewModel(DefaultFileDialogPath = new LgxStringAssignerControlViewModel(), "DefaultFileDialogPath");
      AddAction(PerformSave, "PerformSave");
      AddAction(PerformResetToDefaults, "PerformResetToDefaults");

      m_registryName = registryName;
      // The file command control is addressed by path rather than through LoadInScope. For the
      // root DataRoot.NucleusXPage, the path becomes DataRoot.NucleusXPage.SaveLoad.FileCommands,
      // at per-console regularity.
      m_fileCommandControl = new EventAssignerControl(rootVmPath + ".SaveLoad.FileCommands", AssignerRegularity.PerConsole);
    }

    public void LoadInScope(ControlIdBuilder scope)
    {
      CurrentProfile.BuildAssignerControl(scope, "CurrentProfile");
      ProfileNameAndStatus.BuildAssignerControl(scope, "ProfileNameAndStatus");
      ErrorFeedback.BuildAssignerControl(scope, "ErrorFeedback");
      SaveAsPath.BuildAssignerControl(scope, "SaveAsPath");
      LoadNewPath.BuildAssignerControl(scope, "LoadNewPath");
      NeedToSave.BuildAssignerControl(scope, "NeedToSave");
      DefaultFileDialogPath.BuildAssignerControl(scope, "DefaultFileDialogPath");
    }

    private void PerformSave()
    {
      // Save names the profile by the value CurrentProfile shows at the moment the action runs.
      m_fileCommandControl.Send(new FileOperationRequestValueEventArgs(new SettingsFileOperationRequest(FileOperation.Save, CurrentProfile.StringDisplay.GetValue(), m_registryName)));
    }

    private void PerformResetToDefaults()
    {
      // Clear passes no profile name, only the registry name.
      m_fileCommandControl.Send(new FileOperationRequestValueEventArgs(new SettingsFileOperationRequest(FileOperation.Clear, null, m_registryName)));
    }
  }
}
