/*
 * Groups nine assigner control view models for a profile save/load panel: six string controls
 * (CurrentProfile, ProfileNameAndStatus, ErrorFeedback, SaveAsPath, LoadNewPath,
 * DefaultFileDialogPath), one LED control (NeedToSave) and two switch-LED controls (Save, Clear).
 * The constructor creates each control and registers it as a child view model under its property
 * name. LoadInScope then builds each control's assigner control inside a caller-supplied
 * ControlIdBuilder scope under that same name. The constructor must run first, since LoadInScope
 * uses every property without a null check.
 */
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.LgxViewModel;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.ViewModels.Common
{
    public class SaveLoadPanel : PRIRORA.LgxViewModel.LgxViewModel
    {
        public LgxStringAssignerControlViewModel CurrentProfile { get; }
        public LgxStringAssignerControlViewModel ErrorFeedback { get; }
        public LgxStringAssignerControlViewModel ProfileNameAndStatus { get; }
        public LgxStringAssignerControlViewModel SaveAsPath { get; }
        public LgxStringAssignerControlViewModel LoadNewPath { get; }
        public LgxLedAssignerControlViewModel NeedToSave { get; }
        public LgxStringAssignerControlViewModel DefaultFileDialogPath { get; }
        public LgxSwitchLedAssignerControlViewModel Save { get; }
        public LgxSwitchLedAssignerControlViewModel Clear { get; }

        /// <summary>
        /// Each get-only property is assigned inside the AddChildViewModel argument, so every
        /// control is created and registered in one step. The registration order differs from the
        /// declaration order, with ProfileNameAndStatus registered before ErrorFeedback.
        /// </summary>
        public SaveLoadPanel()
        {
            AddChildViewModel(CurrentProfile = new LgxStringAssignerControlViewModel(), nameof(CurrentProfile));
            AddChildViewModel(ProfileNameAndStatus = new LgxStringAssignerControlViewModel(), nameof(ProfileNameAndStatus));
            AddChildViewModel(ErrorFeedback = new LgxStringAssignerControlViewModel(), nameof(ErrorFeedback));
            AddChildViewModel(SaveAsPath = new LgxStringAssignerControlViewModel(), nameof(SaveAsPath));
            AddChildViewModel(LoadNewPath = new LgxStringAssignerControlViewModel(), nameof(LoadNewPath));
            AddChildViewModel(NeedToSave = new LgxLedAssignerControlViewModel(), nameof(NeedToSave));
            AddChildViewModel(DefaultFileDialogPath = new LgxStringAssignerControlViewModel(), nameof(DefaultFileDialogPath));
            AddChildViewModel(Save = new LgxSwitchLedAssignerControlViewModel(), nameof(Save));
            AddChildViewModel(Clear = new LgxSwitchLedAssignerControlViewModel(), nameof(Clear));
        }

        /// <summary>
        /// Both this method and the constructor use nameof on the same property, so renaming a
        /// property changes the name in both places together. Controls are built in the same order
        /// they were registered.
        /// </summary>
        public void LoadInScope(ControlIdBuilder scope)
        {
            // The assert runs before any control is built, so PathToHere and its Path must already
            // be set when this is called; no partial build happens if they are null.
            PriroraAssert.Assert(PathToHere != null && PathToHere.Path != null, "PathToHere.Path is null.");
            CurrentProfile.BuildAssignerControl(scope, nameof(CurrentProfile));
            ProfileNameAndStatus.BuildAssignerControl(scope, nameof(ProfileNameAndStatus));
            ErrorFeedback.BuildAssignerControl(scope, nameof(ErrorFeedback));
            SaveAsPath.BuildAssignerControl(scope, nameof(SaveAsPath));
            LoadNewPath.BuildAssignerControl(scope, nameof(LoadNewPath));
            NeedToSave.BuildAssignerControl(scope, nameof(NeedToSave));
            DefaultFileDialogPath.BuildAssignerControl(scope, nameof(DefaultFileDialogPath));
            Save.BuildAssignerControl(scope, nameof(Save));
            Clear.BuildAssignerControl(scope, nameof(Clear));
        }
    }
}
