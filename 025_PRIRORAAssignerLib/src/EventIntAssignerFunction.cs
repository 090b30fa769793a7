namespace PRIRORA.AssignerLib;

using System;
using PRIRORA.NetworkTypes;

/// <summary>
/// An integer function that invokes an event when it receives a value from a control.
/// </summary>
public class EventIntAssignerFunction: IntAssignerFunction
{
  /// <summary>
  /// A null initial value passes null to the base instead of a value of zero; min and max default
  /// to the full int range, so no clamping happens unless narrowed.
  /// </summary>
  public EventIntAssignerFunction(
    string name,
    AssignerRegularity regularity,
    int regular,
    int index,
    Action<int> action,
    DisplayAs displayAs = DisplayAs.EditNumeric,
    int? initialValue = null,
    int minValue = int.MinValue,
    int maxValue = int.MaxValue
  )
    : base(
        name,
        regularity,
        regular,
        index,
        displayAs,
        initialValue != null ? new IntValueEventArgs(initialValue.Value) : null,
        minValue,
        maxValue
      )
  {
    m_action = action;

    // Done.
  }

  protected override void IntInput(IntValueEventArgs e)
  {
    // The value arrives already clamped to the range by IntAssignerFunction.Input.
    m_action(e.IntValue);

    // Done.
  }


  private readonly Action<int> m_action;
}
