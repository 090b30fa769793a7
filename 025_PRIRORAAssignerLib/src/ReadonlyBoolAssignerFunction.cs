namespace PRIRORA.AssignerLib;

using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

/// <summary>
/// Read-only bool function: input validity is fixed at NoMapping and values go out only through
/// SendValue.
/// </summary>
public class ReadonlyBoolAssignerFunction: DisableableAssignerFunction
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
  public ReadonlyBoolAssignerFunction(
    string name,
    AssignerRegularity regularity,
    int regular = 0,
    int index = 0,
    BoolValueEventArgs initialValue = null,
    string[] legends = null)
      : base(name,
          regularity,
          regular,
          index,
          DisplayAs.HiddenLaunch,
          initialValue,
          InputValidity.NoMapping,
          OutputValidity.NotMapped
        )
  {
    // Legends are optional; null adds none.
    if (legends != null)
      AddLegends(legends);
  }


  /// <summary>
  /// Any input reaching here fails the assertion, since input validity is always NoMapping.
  /// </summary>
  protected internal override void Input(ValueEventArgs e)
  {
    // This constructor cannot be modified to call SetInputValidity() hence the list could accept inputs. The constructor argument inputValid above
    // has been hard-coded to NoMapped and we assert here if we have that situation!
    PriroraAssert.Assert(false, "ReadonlyBoolAssignerFunction received unexpected input.");
  }


  /// <summary>
  /// Send a bool value to displays - often, which will know what bits of text to indent.
  /// </summary>
  /// <param name="state"></param>
  public void SendValue(bool state)
  {
    // Sends one of the two static instances rather than allocating a new one each call.
    SendToDisplays(state ? BoolValueEventArgs.True : BoolValueEventArgs.False);
  }
}
