namespace PRIRORA.AssignerLib;

using System.Collections.Generic;
using PRIRORA.NetworkTypes;

/// <summary>
/// Display only a control that display nothing but can display a list of around 15 Leds in two rows.
/// The displayed light pattern represents the adapter connection status information.
/// </summary>
public class ReadOnlyAdapterConnectionStatusListAssignerFunction: AssignerFunction
{
  /// <summary>
  /// Display-only: input validity is NoMapping, and the status list reaches displays only through
  /// SendValue.
  /// </summary>
  public ReadOnlyAdapterConnectionStatusListAssignerFunction(
      FunctionId functionId,
      AdaptersConnectionStatusListValueEventArgs initialValue = null,
      string[] legends = null
    )
    : base(functionId,
        DisplayAs.Launcher,
        initialValue,
        InputValidity.NoMapping,
        OutputValidity.NotMapped,
        DisplayUnits.NoUnits,
        LedColourType.Unlit,
        true
      )
  {
    // Legends are optional; null adds none.
    if (legends != null)
      AddLegends(legends);
  }

  /// <summary>
  /// Convenience form that builds the FunctionId from its parts.
  /// </summary>
  public ReadOnlyAdapterConnectionStatusListAssignerFunction(
      string name,
      AssignerRegularity regularity,
      int regular,
      int index,
      AdaptersConnectionStatusListValueEventArgs initialValue = null,
      string[] legends = null
    )
     : this(
           new FunctionId(name, regularity, regular, index),
           initialValue,
           legends
       )
  { }

  /// <summary>
  /// No input is processed; this control has no input mapping.
  /// </summary>
  protected internal override void Input(ValueEventArgs e)
  {
    // no input processing
  }


  /// <summary>
  /// The list is wrapped, not copied, so the caller should not change it after sending.
  /// </summary>
  public void SendValue(List<AdapterConnectionStatusLedValueEventArgs> newConnectionStatusList)
    => SendToDisplays(new AdaptersConnectionStatusListValueEventArgs(newConnectionStatusList));

}
