namespace PRIRORA.AssignerLib;

using System;
using PRIRORA.NetworkTypes;

public partial class LedEventTriggerSwitchAssignerFunction
{
  /// <summary>
  /// Like EventTriggerSwitchAssignerFunction but with just LED display colours.
  /// </summary>
  /// <param name="functionId">The function's id.</param>
  /// <param name="legends">The legend to show when pressed. Leave null for no legend.</param>
  /// <param name="triggerAction"></param>
  /// <param name="pressedLedStatus">The LedStatus value sent via PressedEvent()</param>
  /// <param name="releasedLedStatus">The LedStatus value sent via ReleasedEvent()</param>
  /// <param name="baseColour">The colour to show in Release state, only displayed if there is no legend.</param>
  public LedEventTriggerSwitchAssignerFunction(
    FunctionId functionId,
    string[] legends,
    Action triggerAction,
    LedStatus pressedLedStatus = LedStatus.On,
    LedStatus releasedLedStatus = LedStatus.Off,
    LedColourType baseColour = LedColourType.Unlit)
   : base(functionId,
        legends,
        triggerAction,
        pressedLedStatus,
        releasedLedStatus,
        null,
        baseColour
    )
  { }
}
