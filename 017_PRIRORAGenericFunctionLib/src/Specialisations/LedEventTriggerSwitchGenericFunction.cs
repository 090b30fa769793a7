/*
 * Connects a button to one callback given at construction. Running that callback is this class's
 * whole implementation of TriggerInput. The pressed and released LED states default to steady on
 * and slow flash, and are passed straight to the trigger-switch base.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib.Specialisations {

  /// <summary>
  /// Generic function to connect a button to a single action.
  /// LedStatus is event, not value, here
  /// </summary>
  public class LedEventTriggerSwitchGenericFunction : TriggerSwitchGenericFunction {

    private readonly Action m_triggerAction;


    public LedEventTriggerSwitchGenericFunction(
      string name, AssignerRegularity regularity, int regular, int index, string[] legends,
      Action triggerAction,
      LedStatus pressedLedStatus = LedStatus.SteadyOn,
      LedStatus releasedLedStatus = LedStatus.FlashSlow)
      : this(new FunctionId(name, regularity, regular, index), legends, triggerAction, 
        pressedLedStatus, releasedLedStatus) {
    }

    public LedEventTriggerSwitchGenericFunction(
      FunctionId functionId, string[] legends,
      Action triggerAction,
      LedStatus pressedLedStatus = LedStatus.SteadyOn,
      LedStatus releasedLedStatus = LedStatus.FlashSlow)
      : base(functionId, legends, pressedLedStatus, releasedLedStatus) {

      m_triggerAction = triggerAction;
    }

    /// <summary>
    /// Sealed, so behaviour can only be changed through the action passed to the constructor.
    /// </summary>
    protected internal override sealed void TriggerInput() {
      m_triggerAction();
    }
  }
}
