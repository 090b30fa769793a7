namespace PRIRORA.AssignerLib;

using PRIRORA.NetworkTypes;

/// <summary>
/// Read-only enum function; it never passes valid entries to the base, so the list stays null until
/// UpdateValidEnumEntriesAndValue is called.
/// </summary>
public class ReadonlyEnumAssignerFunction<TEnum>: EnumAssignerFunction<TEnum>
  where TEnum: struct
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

  public ReadonlyEnumAssignerFunction(
    string name,
    AssignerRegularity regularity,
    int regular,
    int index = 0,
    TEnum initialValue = default,
    string[] legends = null)
      : base(name, regularity, regular, index, initialValue)
  {
    // Legends are added before input validity is changed; both happen after the base constructor
    // has run.
    if (legends != null)
      AddLegends(legends);

    // Modify input validity to NoMapping as this is a read-only assigner function
    SetInputValidity(InputValidity.NoMapping, true);
  }

  /// <summary>
  /// Input is ignored rather than asserted, unlike ReadonlyBoolAssignerFunction.
  /// </summary>
  protected internal override void Input(ValueEventArgs e)
  {
    // Nothing to do, input validity is set appropriately at construction
  }

}
