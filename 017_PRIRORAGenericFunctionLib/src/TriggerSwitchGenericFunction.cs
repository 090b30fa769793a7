/*
 * Base for button functions that hold no value. They start with SwitchValueEventArgs.NotSet, have
 * no storage and no grouping, and leave the action itself to subclasses through TriggerInput.
 */
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib {
  /// <summary>
  /// Generic base for functions whose sole purpose is to provide the ability to add actions to a button.
  /// </summary>
  public abstract class TriggerSwitchGenericFunction : GenericFunction {

    public TriggerSwitchGenericAssignerFunction TriggerSwitchGenericAssignerFunction
      => GenericAssignerFunction as TriggerSwitchGenericAssignerFunction;

    /// <summary>
    /// Wires a trigger-switch assigner function that receives the LED states, plus fixed no-storage
    /// and no-grouping parts. Callers cannot choose storage or grouping classes here.
    /// </summary>
    protected TriggerSwitchGenericFunction(
      FunctionId functionId, string[] legends,
      LedStatus pressedLedStatus = LedStatus.SteadyOn,
      LedStatus releasedLedStatus = LedStatus.FlashSlow)
      : base(SwitchValueEventArgs.NotSet, excludeFromLinking: false) {

      SetFunctions(
        new TriggerSwitchGenericAssignerFunction(
          functionId, legends, this, pressedLedStatus, releasedLedStatus),
        new NoGenericStorage(this),
        new NoGenericGrouping(this));
    }

    protected TriggerSwitchGenericFunction(
      string name, AssignerRegularity regularity, int regular, int index, string[] legends,
      LedStatus pressedLedStatus = LedStatus.SteadyOn,
      LedStatus releasedLedStatus = LedStatus.FlashSlow)
      : this(new FunctionId(name, regularity, regular, index), legends, pressedLedStatus, releasedLedStatus) {
    }

    protected internal abstract void TriggerInput();

    /// <summary>
    /// Sealed and empty, so subclasses cannot push hardware updates through this hook.
    /// </summary>
    protected sealed override void UpdateHardware() {
    }
  }
}
