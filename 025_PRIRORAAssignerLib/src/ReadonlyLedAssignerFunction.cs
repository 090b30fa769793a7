namespace PRIRORA.AssignerLib;

using PRIRORA.NetworkTypes;

/// <summary>
/// Read-only LED function with a switch display; the other constructors all end in the first one.
/// </summary>
public class ReadonlyLedAssignerFunction: DisableableAssignerFunction
{
  /// <summary>
  /// Constructor.
  /// </summary>
  /// <param name="functionId"></param>
  /// <param name="initialValue"></param>
  /// <param name="legends"></param>
  /// <param name="baseColour"></param>
  public ReadonlyLedAssignerFunction(
      FunctionId functionId,
      LedValueEventArgs initialValue,
      string[] legends = null,
      LedColourType baseColour = LedColourType.Unlit)
     : base(functionId,
          DisplayAs.Switch,
          initialValue,
          InputValidity.NoMapping,
          OutputValidity.NotMapped,
          DisplayUnits.NoUnits,
          baseColour
        )
  {
    // Legends are optional; null adds none.
    if (legends != null)
      AddLegends(legends);
  }

  /// <summary>
  /// Constructor.
  /// </summary>
  /// <param name="functionId"></param>
  /// <param name="initialValue"></param>
  /// <param name="legends"></param>
  /// <param name="baseColour"></param>
  public ReadonlyLedAssignerFunction(
      FunctionId functionId,
      LedStatus initialValue = LedStatus.Off,
      string[] legends = null,
      LedColourType baseColour = LedColourType.Unlit)
      : this(
          functionId,
          initialValue.ToLedValueEventArgs(),
          legends,
          baseColour
        )
  { }

  /// <summary>
  /// Constructor.
  /// </summary>
  /// <param name="name"></param>
  /// <param name="regularity"></param>
  /// <param name="regular"></param>
  /// <param name="index"></param>
  /// <param name="initialValue"></param>
  /// <param name="legends"></param>
  /// <param name="baseColour"></param>
  public ReadonlyLedAssignerFunction(
      string name,
      AssignerRegularity regularity,
      int regular,
      int index,
      LedValueEventArgs initialValue,
      string[] legends = null,
      LedColourType baseColour = LedColourType.Unlit)
      : this(
          new FunctionId(name, regularity, regular, index),
          initialValue,
          legends,
          baseColour
        )
  { }

  /// <summary>
  /// Constructor.
  /// </summary>
  /// <param name="name"></param>
  /// <param name="regularity"></param>
  /// <param name="regular"></param>
  /// <param name="index"></param>
  /// <param name="initialValue"></param>
  /// <param name="legends"></param>
  /// <param name="baseColour"></param>
  public ReadonlyLedAssignerFunction(
      string name,
      AssignerRegularity regularity,
      int regular,
      int index = 0,
      LedStatus initialValue = LedStatus.Off,
      string[] legends = null,
      LedColourType baseColour = LedColourType.Unlit)
      : this(
          new FunctionId(name, regularity, regular, index),
          initialValue,
          legends,
          baseColour
        )
  { }



  /// <summary>
  /// Input validity is NoMapping, so any input is ignored.
  /// </summary>
  protected internal override void Input(ValueEventArgs e)
  {
    // this constructor cannot be modified to call SetInputValidity() hence the list could accept inputs
    // the constructor argument inputValid above has been hard-coded to NoMapped

    // do nothing
  }


  /// <summary>
  /// Send a LedStatus value to displays. This is a shortcut for displaying a switch.
  /// </summary>
  /// <param name="ledStatus"></param>
  public void SendLedStatusToDisplays(LedStatus ledStatus)
    => SendToDisplays(ledStatus.ToLedValueEventArgs());


  /// <summary>
  /// Send a detailed LedValueEventArgs value to displays. This could be used to set the numerical power of one or more leds (scale is Off to Flashing0320, with Flashing160320 not recommended).
  /// It can also be used to change the default colour of the control (the independent light of a switch, for instance).
  /// </summary>
  /// <param name="ledValue"></param>
  public void SendLedValueToDisplays(LedValueEventArgs ledValue)
    => SendToDisplays(ledValue);
}
