/*
 * Bundles the four assigner functions that ConnectedPluginManager reads and drives: the slot list,
 * the slot manipulator, the mismatched-wrapper message and the VST3-extensions flag. Each one is
 * set once in the constructor, exposed read-only and not checked for null.
 */
using PRIRORA.AssignerLib;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
  public class ConfigAndInfoFunctions
  {
    public ConfigAndInfoFunctions(ReadonlyPluginInformationListAssignerFunction listFunc,
      PluginSlotManipulatorAssignerFunction slotManipulatorFunc,
      ReadonlyStringAssignerFunction mismatchWrapperFunc,
      ReadonlyBoolAssignerFunction vst3ExtensionsEnabledFunc)
    {
      SlotListFunc = listFunc;
      SlotManipulatorFunc = slotManipulatorFunc;
      MismatchedWrapperInfoFunc = mismatchWrapperFunc;
      Vst3ExtensionsEnabledFunc = vst3ExtensionsEnabledFunc;
    }

    public ReadonlyPluginInformationListAssignerFunction SlotListFunc { get; }
    public PluginSlotManipulatorAssignerFunction SlotManipulatorFunc { get; }
    public ReadonlyStringAssignerFunction MismatchedWrapperInfoFunc { get; }
    public ReadonlyBoolAssignerFunction Vst3ExtensionsEnabledFunc { get; }
  }
}
