namespace PRIRORA.AssignerLib;

using PRIRORA.NetworkTypes;

/// <summary>
/// Read-only int function: there is no range and input is always ignored.
/// </summary>
public class ReadonlyIntAssignerFunction: DisableableAssignerFunction
{
  /// <summary>
  /// Constructor.
  /// </summary>
  /// <param name="name"></param>
  /// <param name="regularity"></param>
  /// <param name="regular"></param>
  /// <param name="index"></param>
  /// <param name="initialValue"></param>
  /// <param name="legends"></param>
  public ReadonlyIntAssignerFunction(
    string name,
    AssignerRegularity regularity,
    int regular,
    int index = 0,
    int initialValue = 0,
    LedColourType baseColour = LedColourType.Unlit,
    string[] legends = null)
      : base(name,
          regularity,
          regular,
          index,
          DisplayAs.EditNumeric,
          new IntValueEventArgs(initialValue),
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
  /// Input validity is passed as NoMapping, so any input that does arrive is dropped.
  /// </summary>
  protected internal override void Input(ValueEventArgs e)
  {
    // this constructor cannot be modified to call SetInputValidity() hence the list could accept inputs
    // the constructor argument inputValid above has been hard-coded to NoMapped

    // do nothing
  }


  /// <summary>
  /// Send an int value to displays.
  /// </summary>
  /// <param name="newValue"></param>
  public void SendValue(int newValue)
  {
    // No range is applied; any int is sent unchanged.
    SendToDisplays(new IntValueEventArgs(newValue));
  }
}
