namespace PRIRORA.AssignerLib;

using System.Collections.Generic;
using PRIRORA.NetworkTypes;

/// <summary>
/// Display only a control that display nothing but can display a list of around 15 Leds in two rows.
/// The user setup each Led within a row with orange, red or green colours. For instance, if the function
/// provides the number `0b00 11 10 01` then the 15 Leds will be: orange, orange, red, orange, red, green, green
/// </summary>
public class ReadonlyIntListAssignerFunction: DisableableAssignerFunction
{
  /// <summary>
  /// A null initial list is replaced by the shared empty list, so the displays never receive a null
  /// list.
  /// </summary>
  public ReadonlyIntListAssignerFunction(
      string name,
      AssignerRegularity regularity,
      int regular,
      int index,
      List<int> initialValue,
      LedColourType baseColour = LedColourType.Unlit,
      string[] legends = null
    )
     : base(name,
         regularity,
         regular,
         index,
         DisplayAs.KnobList,
         initialValue != null
             ? new IntListValueEventArgs(initialValue)
             : s_emptyListValue
,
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
  /// Shared by every instance and every null send; it must not be changed after creation.
  /// </summary>
  static readonly IntListValueEventArgs s_emptyListValue = new IntListValueEventArgs(new List<int>());


  /// <summary>
  /// Read-only; input is dropped.
  /// </summary>
  protected internal override void Input(ValueEventArgs e)
  {
    // this constructor cannot be modified to call SetInputValidity() hence the list could accept inputs
    // the constructor argument inputValid above has been hard-coded to NoMapped

    // do nothing
  }


  /// <summary>
  /// A null list sends the shared empty list, so displays clear instead of getting null.
  /// </summary>
  public void SendValue(List<int> newValue) => SendToDisplays(newValue != null ? new IntListValueEventArgs(newValue) : s_emptyListValue);
}
