namespace PRIRORA.AssignerLib;

using System;
using PRIRORA.NetworkTypes;

/// <summary>
/// An enum function that invokes an event when it receives a value from a control.
/// </summary>
/// <typeparam name="TEnum">The enum type to input.</typeparam>
public class EventEnumAssignerFunction<TEnum>: EnumAssignerFunction<TEnum>
  where TEnum: struct
{
  /// <summary>
  /// Valid entries are left at their default, so this function starts with no restricted entry list
  /// until UpdateValidEnumEntriesAndValue is called.
  /// </summary>
  public EventEnumAssignerFunction(
    string name,
    AssignerRegularity regularity,
    int regular,
    int index,
    TEnum initialValue,
    Action<TEnum> action
  )
    : base(name, regularity, regular, index, initialValue)
  {
    m_action = action;

    // Done.
  }

  protected internal override void Input(ValueEventArgs e)
  {
    // Input of any other type is dropped silently, with no trace.
    if (e is EnumValueEventArgs<TEnum> enumEvent)
      m_action(enumEvent.EnumValue);

    // Done.
  }


  private readonly Action<TEnum> m_action;
}
