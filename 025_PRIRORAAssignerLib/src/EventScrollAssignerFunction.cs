/*
 * Exposes a scroll control's input as a .NET event. Input hands each ScrollValueEventArgs to
 * Scrolled subscribers and logs a warning for any other argument type. The name-based constructor
 * wraps its four identifying values in a FunctionId and chains to the FunctionId constructor,
 * which passes the display settings to the base and adds legends when they are given.
 * CollatePrepareData makes sure the prepare data is a ScrollPrepareEventArgs before the base
 * collates it.
 */
namespace PRIRORA.AssignerLib;

using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

/// <summary>
/// An integer function that invokes an event when it receives a value from a control.
/// </summary>
public class EventScrollAssignerFunction: AssignerFunction
{
  // Events

  public event EventHandler<ScrollValueEventArgs> Scrolled;

  // Lifecycle methods

  public EventScrollAssignerFunction(
      string name,
      AssignerRegularity regularity,
      int regular,
      int index,
      DisplayAs displayAs,
      string[] legends,
      ValueEventArgs initialValue = null,
      InputValidity inputValid = InputValidity.NotMapped,
      OutputValidity outputValid = OutputValidity.NotMapped,
      DisplayUnits displayUnits = DisplayUnits.NoUnits,
      LedColourType baseColour = LedColourType.Unlit
    )
   : this(new FunctionId(
       name,
       regularity,
       regular,
       index
      ),
      displayAs,
      legends,
      initialValue,
      inputValid,
      outputValid,
      displayUnits,
      baseColour
    )
  {}

  public EventScrollAssignerFunction(
      FunctionId functionId,
      DisplayAs displayAs,
      string[] legends,
      ValueEventArgs initialValue = null,
      InputValidity inputValid = InputValidity.NotMapped,
      OutputValidity outputValid = OutputValidity.NotMapped,
      DisplayUnits displayUnits = DisplayUnits.NoUnits,
      LedColourType baseColour = LedColourType.Unlit
    )
    : base(functionId,
        displayAs,
        initialValue,
        inputValid,
        outputValid,
        displayUnits,
        baseColour,
        true
      )
  {
    // Legends are optional, so a null array skips AddLegends.
    if (legends != null)
      AddLegends(legends);
  }


  // Overridden base-class methods


  protected internal override void Input(ValueEventArgs e)
  {
    // only accept the correct type
    if (e is ScrollValueEventArgs scrollEvent)
    {
      // The null-conditional invoke means a scroll that arrives with no subscribers is dropped
      // without notice.
      Scrolled?.Invoke(this, scrollEvent);
    }
    else
      s_trace.TraceEvent(
        TraceEventType.Warning,
        0,
        $"Input: Function \"{Id}\" expected ScrollValueEventArgs but got {e?.GetType()}"
      );
  }


  protected override void CollatePrepareData()
  {
    // A null PrepareData, or one of another type, is replaced with a new ScrollPrepareEventArgs.
    // An existing scroll instance is reused, so anything already set on it is kept.
    if (PrepareData is not ScrollPrepareEventArgs scrollPrepData)
    {
      scrollPrepData = new();
      PrepareData = scrollPrepData;
    }

    // This call comes after the replacement, so the base works on the ScrollPrepareEventArgs
    // rather than on whatever was stored before.
    base.CollatePrepareData();
  }


  // Instance variables

  private static readonly SeverityTraceSource s_trace = new("EventScrollAssignerFunction", SourceLevels.Information);

}
