namespace PRIRORA.AssignerLib;

using System;
using PRIRORA.NetworkTypes;

/// <summary>
/// Like EventTriggerSwitchAssignerFunction but with just LED display colours.
/// </summary>
public partial class LedEventTriggerSwitchAssignerFunction: EventTriggerSwitchAssignerFunction
{
  /// <summary>
  /// Like EventTriggerSwitchAssignerFunction but with just LED display colours.
  /// </summary>
  /// <param name="name">The function name, mainly for diagnostics and gui use.</param>
  /// <param name="regularity">Local or Global function master.</param>
  /// <param name="regular">The collation index for regular, and regular pairs functions.</param>
  /// <param name="index">The index for group and index pairs functions.</param>
  /// <param name="legends">The legend (button display colour) to show when pressed. Leave null for no legend (but see also baseColour in this case).</param>
  /// <param name="triggerAction"></param>
  /// <param name="pressedLedStatus">The LedStatus value sent via PressedEvent()</param>
  /// <param name="releasedLedStatus">The LedStatus value sent via ReleasedEvent()</param>
  /// <param name="baseColour">The colour to show in Release state (row of leds off), only displayed if there is no legend.</param>
  public LedEventTriggerSwitchAssignerFunction(
    string name,
    AssignerRegularity regularity,
    int regular,
    int index,
    string[] legends,
    Action triggerAction,
    LedStatus pressedLedStatus = LedStatus.On,
    LedStatus releasedLedStatus = LedStatus.Off,
    LedColourType baseColour = LedColourType.Unlit)
   : this(new FunctionId(name, regularity, regular, index),
        legends,
        triggerAction,
        pressedLedStatus,
        releasedLedStatus,
        baseColour
    )
  { }

  /// <summary>
  /// Like EventTriggerSwitchAssignerFunction but with just LED display colours.
  /// </summary>
  /// <param name="name">The function name, mainly for diagnostics and gui use.</param>
  /// <param name="regularity">Local or Global function master.</param>
  /// <param name="regular">The collation index for regular, and regular pairs functions.</param>
  /// <param name="index">The index for group and index pairs functions.</param>
  /// <param name="legend">The legend (button display colour) to show when pressed. Leave null for no legend (but see also baseColour in this case).</param>
  /// <param name="triggerAction"></param>
  /// <param name="pressedLedStatus">The LedStatus value sent via PressedEvent()</param>
  /// <param name="releasedLedStatus">The LedStatus value sent via ReleasedEvent()</param>
  public LedEventTriggerSwitchAssignerFunction(
    string name,
    AssignerRegularity regularity,
    int regular,
    int index,
    string legend,
    Action triggerAction,
    LedStatus pressedLedStatus = LedStatus.On,
    LedStatus releasedLedStatus = LedStatus.Off)
      : this(name,
          regularity,
          regular,
          index,
          new string[] { legend },
          triggerAction,
          pressedLedStatus,
          releasedLedStatus
        )
  { }
}
