/*
 * Turns presses of a toggle switch into calls to an action supplied by the caller, and shows an
 * LED status as the starting display value. Every constructor chains into the most general one,
 * which fixes DisplayAs.Switch and stores the action. Input forwards only SwitchValueEventArgs,
 * passing the function itself so the action can reply to displays.
 */
namespace PRIRORA.AssignerLib;

using System;
using PRIRORA.NetworkTypes;

/// <summary>
/// An AssignService function that is a toggling Switch with a Led that illuminates according to its state.
/// </summary>
public class EventSwitchAssignerFunction: DisableableAssignerFunction
{
  /// <summary>
  /// The status is passed as the initial LED state, with no legends.
  /// </summary>
  public EventSwitchAssignerFunction(
    string name,
    AssignerRegularity regularity,
    int regular,
    int index,
    LedStatus status,
    Action<EventSwitchAssignerFunction, SwitchValueEventArgs> inputAction
  )
    : this(name, regularity, regular, index, null, inputAction, status)
  {}

  /// <summary>
  /// With no legends given, the initial status falls back to its default of LedStatus.Off.
  /// </summary>
  public EventSwitchAssignerFunction(
      string name,
      AssignerRegularity regularity,
      int regular,
      int index,
      Action<EventSwitchAssignerFunction, SwitchValueEventArgs> inputAction
    )
     : this(name, regularity, regular, index, null, inputAction)
  {}

  /// <summary>
  /// The lambda drops the sender argument, so one-argument actions use the same stored two-argument
  /// form.
  /// </summary>
  public EventSwitchAssignerFunction(
      string name,
      AssignerRegularity regularity,
      int regular,
      int index,
      string[] legends,
      Action<SwitchValueEventArgs> inputAction,
      LedStatus? initialStatus = LedStatus.Off,
      LedColourType baseColour = LedColourType.Unlit
    )
     : this(name,
         regularity,
         regular,
         index,
         legends,
         (_, switchArgs) => inputAction(switchArgs),
         initialStatus,
         baseColour
       )
  {}

  /// <summary>
  /// A null initialStatus gives a null initial value through the null-conditional call.
  /// </summary>
  public EventSwitchAssignerFunction(
      string name,
      AssignerRegularity regularity,
      int regular,
      int index,
      string[] legends,
      Action<EventSwitchAssignerFunction, SwitchValueEventArgs> inputAction,
      LedStatus? initialStatus = LedStatus.Off,
      LedColourType baseColour = LedColourType.Unlit
    )
    : base(name,
        regularity,
        regular,
        index,
        DisplayAs.Switch,
        initialStatus?.ToLedValueEventArgs(),
        InputValidity.NotMapped,
        OutputValidity.NotMapped,
        DisplayUnits.NoUnits,
        baseColour
      )
  {
    if (legends != null)
      AddLegends(legends);

    InputAction = inputAction;

    // Done.
  }

  private Action<EventSwitchAssignerFunction, SwitchValueEventArgs> InputAction { get; }

  protected internal override void Input(ValueEventArgs e)
  {
    // Any other argument type is ignored, with nothing logged.
    if (e is SwitchValueEventArgs switchArgs)
      InputAction(this, switchArgs);
  }

}
