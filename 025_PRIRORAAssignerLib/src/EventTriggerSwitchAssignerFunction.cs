namespace PRIRORA.AssignerLib;

using System;
using PRIRORA.NetworkTypes;

/// <summary>
/// An AssignerLib function for hardware controls that trigger a function that takes no
/// argument, with configurable display colour when pressed or released.
/// </summary>
public class EventTriggerSwitchAssignerFunction: TriggerSwitchAssignerFunction
{
  /// <summary>
  /// An AssignerLib function for hardware controls that trigger a function that takes no
  /// argument, with configurable display colour when pressed or released.
  /// </summary>
  /// <param name="name">The function name, mainly for diagnostics and gui use.</param>
  /// <param name="regularity">Local or Global function master.</param>
  /// <param name="regular">The collation index for regular, and regular pairs functions.</param>
  /// <param name="index">The index for group and index pairs functions.</param>
  /// <param name="legends">The legend (button display colour) to show when pressed. Leave null for no legend (but see also baseColour in this case).</param>
  /// <param name="triggerAction"></param>
  /// <param name="pressedLedStatus">The LedStatus value sent via PressedEvent()</param>
  /// <param name="releasedLedStatus">The LedStatus value sent via ReleasedEvent()</param>
  /// <param name="initialLedStatus">The initial LedStatus, only used at start-up before adapter control sends message to set it.</param>
  /// <param name="baseColour">The colour to show in Release state (row of leds off), only displayed if there is no legend.</param>
  public EventTriggerSwitchAssignerFunction(
    string name,
    AssignerRegularity regularity,
    int regular,
    int index,
    string[] legends,
    Action triggerAction,
    LedStatus? pressedLedStatus = null,
    LedStatus? releasedLedStatus = null,
    LedStatus? initialLedStatus = null,
    LedColourType baseColour = LedColourType.Unlit)
      : this(
          new FunctionId(name, regularity, regular, index),
          legends,
          triggerAction,
          pressedLedStatus,
          releasedLedStatus,
          initialLedStatus,
          baseColour
        )
  { }

  /// <summary>
  /// Legends go through AddLegends, not the base's last argument, which is always null here.
  /// </summary>
  public EventTriggerSwitchAssignerFunction(
      FunctionId functionId,
      string[] legends,
      Action triggerAction,
      LedStatus? pressedLedStatus = null,
      LedStatus? releasedLedStatus = null,
      LedStatus? initialLedStatus = null,
      LedColourType baseColour = LedColourType.Unlit)
    : base(
        functionId,
        pressedLedStatus,
        releasedLedStatus,
        initialLedStatus,
        baseColour,
        null
      )
  {
    // Called without a null check, unlike the other switch types, so null legends are passed
    // straight through.
    AddLegends(legends);

    // Stored after the base constructor runs, so a trigger during base construction would find it
    // unset.
    m_triggerAction = triggerAction;

    // Done.
  }


  /// <summary>
  /// Called with no arguments; the pressed and released LED states are handled by the base class.
  /// </summary>
  protected override void TriggerInput() => m_triggerAction();


  private readonly Action m_triggerAction;
}
