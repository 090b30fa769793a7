namespace PRIRORA.AssignerLib;

using System;
using PRIRORA.NetworkTypes;

/// <summary>
/// An assigner function switch which has pressed and released behaviour. Toggles to on whilst pressed and to off whilst released.
/// </summary>
public class ParamEventTriggerSwitchAssignerFunction<T>: TriggerSwitchAssignerFunction
{
  /// <summary>
  /// Constructor.
  /// </summary>
  /// <param name="name"></param>
  /// <param name="regularity"></param>
  /// <param name="regular"></param>
  /// <param name="index"></param>
  /// <param name="legends"></param>
  /// <param name="triggerAction"></param>
  /// <param name="triggerValue"></param>
  public ParamEventTriggerSwitchAssignerFunction(
    string name,
    AssignerRegularity regularity,
    int regular,
    int index,
    string[] legends,
    Action<T> triggerAction,
    T triggerValue)
      : base(name,
          regularity,
          regular,
          index,
          LedStatus.On,
          LedStatus.Off,
          LedStatus.Off,
          LedColourType.Unlit,
          null
        )
  {
    // AddLegends is called directly, as in EventTriggerSwitchAssignerFunction, so null is not
    // checked here.
    AddLegends(legends);

    m_triggerAction = triggerAction;
    // The same value is passed on every trigger; it is fixed for the whole lifetime of the
    // function.
    m_triggerValue = triggerValue;

    // Done.
  }


  /// <summary>
  /// Runs the action with the stored value; LED states are always On when pressed and Off
  /// otherwise.
  /// </summary>
  protected override void TriggerInput() => m_triggerAction(m_triggerValue);


  // Instance variables.

  private readonly Action<T> m_triggerAction;
  /// <summary>
  /// A reference type is held by reference, so changes to it show up in later triggers.
  /// </summary>
  private readonly T m_triggerValue;
}
