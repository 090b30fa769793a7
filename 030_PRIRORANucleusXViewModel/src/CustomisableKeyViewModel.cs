/*
 * Models one customisable key: two name strings, a key command, a command index and a private
 * selector for the key's function type. The constructor registers these as named children and
 * exposes three named actions, and LoadInScope binds each control under the given scope. Within
 * this class, the actions are the only code that changes the function type; each asks the selector
 * to request one SoftKeyFunctionType value.
 */
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;

namespace PRIRORA.NucleusXViewModel
{
  public class CustomisableKeyViewModel : LgxViewModel.LgxViewModel
  {
    public LgxStringAssignerControlViewModel UserKeyName { get; }
    public LgxStringAssignerControlViewModel CustomName { get; }
    public LgxIntAssignerControlViewModel CommandIndex { get; }
    public LgxKeyCommandAssignerControlViewModel KeyCommand { get; }

    /// <summary>
    /// Private, so outside code reaches it only through the registered child and the three actions
    /// below.
    /// </summary>
    private LgxEnumAssignerControlViewModel<SoftKeyFunctionType> FunctionTypeSelection { get; }

    public CustomisableKeyViewModel()
    {
      AddChildViewModel(UserKeyName = new LgxStringAssignerControlViewModel(), "UserKeyName");
      AddChildViewModel(CustomName = new LgxStringAssignerControlViewModel(), "CustomName");
      AddChildViewModel(KeyCommand = new LgxKeyCommandAssignerControlViewModel(), "KeyCommand");
      AddChildViewModel(CommandIndex = new LgxIntAssignerControlViewModel(), "CommandIndex");
      AddChildViewModel(FunctionTypeSelection = new LgxEnumAssignerControlViewModel<SoftKeyFunctionType>(), "FunctionalitySelection");
      AddAction(SetUseDefault, "SetUseDefault");
      AddAction(SetUseDawCommand, "SetUseDawCommand");
      AddAction(SetUseKeyCommand, "SetUseKeyCommand");
    }

    public void LoadInScope(ControlIdBuilder scope)
    {
      UserKeyName.BuildAssignerControl(scope, "UserKeyName");
      CustomName.BuildAssignerControl(scope, "CustomName");
      KeyCommand.BuildAssignerControl(scope, "KeyCommand");
      CommandIndex.BuildAssignerControl(scope, "CommandIndex");
      FunctionTypeSelection.BuildAssignerControl(scope, "FunctionTypeSelection");
    }

    public void SetUseDawCommand()
    {
      FunctionTypeSelection.RequestSetValue(SoftKeyFunctionType.DawCommand);
    }

    public void SetUseKeyCommand()
    {
      FunctionTypeSelection.RequestSetValue(SoftKeyFunctionType.KeyboardCommand);
    }

    public void SetUseDefault()
    {
      // The "SetUseDefault" action requests NoSelection rather than a separate default value.
      FunctionTypeSelection.RequestSetValue(SoftKeyFunctionType.NoSelection);
    }
  }
}
