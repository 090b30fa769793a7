namespace PRIRORA.AssignerLib;

using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

/// <summary>
/// Holds an int value for Assignment to Hardware Controls.
/// </summary>
public abstract class IntAssignerFunction: DisableableAssignerFunction
{
  // Lifecycle methods.

  protected IntAssignerFunction(
      string name,
      AssignerRegularity regularity,
      int regular,
      int index,
      DisplayAs displayAs = DisplayAs.EditNumeric,
      IntValueEventArgs initVal = null,
      int min = int.MinValue,
      int max = int.MaxValue,
      InputValidity inputValid = InputValidity.NotMapped,
      OutputValidity outputValid = OutputValidity.NotMapped)
    : base(name, regularity, regular, index, displayAs, initVal, inputValid, outputValid)
  {
    // No check that min is less than or equal to max; with min above max, Input always yields max
    // for out-of-range values.
    m_rangeMin = min;
    m_rangeMax = max;
  }


  /// <summary>
  /// Range changes are sent as prepare data only; the current value is not re-clamped or re-sent.
  /// </summary>
  public void SetRange(int min, int max)
  {
    m_rangeMin = min;
    m_rangeMax = max;
    PrepareAgain();
    // Note: this method doesn't send anything to displays as we don't know
    // what logic has changed the range or what current value should be.
  }


  /// <summary>
  /// Sealed so that every int input is clamped here before derived classes see it.
  /// </summary>
  protected internal sealed override /* implementing, derived classes must implement IntInput() */ void Input(ValueEventArgs e)
  {
    // Input() cannot be overriden, let me enforce the range limits
    // so that derived classes don't have to.
    if (e is IntValueEventArgs intEventArgs)
    {
      // Worked example: range 0 to 10, input 15 gives 10, input -3 gives 0, input 7 stays 7.
      int actualValue = intEventArgs.IntValue;
      int boundedValue;

      if (actualValue < m_rangeMin)
        boundedValue = m_rangeMin;
      else if (actualValue > m_rangeMax)
        boundedValue = m_rangeMax;
      else
        boundedValue = actualValue;

      // A new args object is passed, so derived classes never see the original unclamped value.
      IntInput(new IntValueEventArgs(boundedValue));
    }
    else if (e is TouchValueEventArgs)
    {
      // Nothing. Let the base-class deal with TouchValueEventArgs.
    }
    else
    {
      // Invalid argument type. Log an error.
      s_trace.TraceEvent(TraceEventType.Error, 0, "{0} Input received value of unsupported type {1}.", Id, e.GetType());
    }
  }


  /// <summary>
  /// Derived classes receive only values within the current range.
  /// </summary>
  protected abstract void IntInput(IntValueEventArgs e);


  protected override void CollatePrepareData()
  {
    // Create prepare args if none.
    PrepareData ??= new IntPrepareEventArgs();

    IntPrepareEventArgs intPrepData = PrepareData as IntPrepareEventArgs;
    // Fails if some other class already set PrepareData to a different type.
    PriroraAssert.Assert(intPrepData != null);

    // Set our property
    intPrepData.TravelMin = m_rangeMin;
    // The range goes out as travel limits, so displays show the same bounds that Input enforces.
    intPrepData.TravelMax = m_rangeMax;

    // Invoke base-class method
    base.CollatePrepareData();

    // Done.
  }

  /// <summary>
  /// Not clamped; values sent to displays may lie outside the input range.
  /// </summary>
  public void SendIntValue(int intValue)
    => SendToDisplays(new IntValueEventArgs(intValue));


  // Instance variables
  private int m_rangeMin;
  /// <summary>
  /// Defaults to int.MaxValue, so with no range given the clamping has no effect.
  /// </summary>
  private int m_rangeMax;

  /// <summary>
  /// trace Id.
  /// </summary>
  private static readonly SeverityTraceSource s_trace = new("IntAssignerFunction");
}
