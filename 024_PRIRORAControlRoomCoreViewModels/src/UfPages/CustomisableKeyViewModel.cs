/*
 * Represents one customisable key with six assigner controls and three actions that choose which
 * function the key uses. The constructor registers the controls as children and the actions by
 * their method names. LoadInScope builds every control against the caller's scope. The three Set
 * methods keep no local state; each calls RequestSetValue on the function-type control with one
 * SoftKeyFunctionType value.
 */
using System.Runtime.CompilerServices;
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.ViewModels.UfPages
{
    public class CustomisableKeyViewModel : LgxViewModel.LgxViewModel
    {
        public LgxStringAssignerControlViewModel UserKeyName { get; }

        public LgxStringAssignerControlViewModel CustomName { get; }

        public LgxIntAssignerControlViewModel CommandIndex { get; }

        public LgxKeyCommandAssignerControlViewModel KeyCommand { get; }

        /// <summary>
        /// This control is private, so other code changes the key's function through the three
        /// registered actions.
        /// </summary>
        private LgxEnumAssignerControlViewModel<SoftKeyFunctionType> FunctionTypeSelection { get; }

        private LgxEnumAssignerControlViewModel<LedColourType> Colour { get; }

        public CustomisableKeyViewModel()
        {
            AddChildViewModel(UserKeyName = new LgxStringAssignerControlViewModel(), nameof(UserKeyName));
            AddChildViewModel(CustomName = new LgxStringAssignerControlViewModel(), nameof(CustomName));
            AddChildViewModel(KeyCommand = new LgxKeyCommandAssignerControlViewModel(), nameof(KeyCommand));
            AddChildViewModel(CommandIndex = new LgxIntAssignerControlViewModel(), nameof(CommandIndex));
            AddChildViewModel(Colour = new LgxEnumAssignerControlViewModel<LedColourType>(null), nameof(Colour));

            // Registered as child "FunctionalitySelection", but LoadInScope builds it under
            // nameof(FunctionTypeSelection). The two names differ, so both strings must be kept in
            // mind when renaming.
            AddChildViewModel(FunctionTypeSelection = new LgxEnumAssignerControlViewModel<SoftKeyFunctionType>(null), "FunctionalitySelection");

            // Actions are exposed under their method names, so renaming a Set method also renames
            // its action.
            AddAction(SetUseDefault, nameof(SetUseDefault));
            AddAction(SetUseDawCommand, nameof(SetUseDawCommand));
            AddAction(SetUseKeyCommand, nameof(SetUseKeyCommand));
        }

        public void LoadInScope(ControlIdBuilder scope)
        {
            UserKeyName.BuildAssignerControl(scope, nameof(UserKeyName));
            CustomName.BuildAssignerControl(scope, nameof(CustomName));
            KeyCommand.BuildAssignerControl(scope, nameof(KeyCommand));
            CommandIndex.BuildAssignerControl(scope, nameof(CommandIndex));
            Colour.BuildAssignerControl(scope, nameof(Colour));
            FunctionTypeSelection.BuildAssignerControl(scope, nameof(FunctionTypeSelection));
        }

        public void SetUseDawCommand()
        {
            FunctionTypeSelection.RequestSetValue(SoftKeyFunctionType.DawCommand);
        }

        public void SetUseKeyCommand()
        {
            FunctionTypeSelection.RequestSetValue(SoftKeyFunctionType.KeyboardCommand);
        }

        /// <summary>
        /// "Default" is expressed as NoSelection, not as a value of its own.
        /// </summary>
        public void SetUseDefault()
        {
            FunctionTypeSelection.RequestSetValue(SoftKeyFunctionType.NoSelection);
        }
    }
}
