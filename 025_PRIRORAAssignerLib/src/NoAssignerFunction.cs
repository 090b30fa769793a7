namespace PRIRORA.AssignerLib;

using PRIRORA.NetworkTypes;

/// <summary>
/// When a value is assigned to an input, it is actually setting it to NoAssignerFunction with no change of value.
/// </summary>
internal class NoAssignerFunction: AssignerFunction
{
  #region Internal methods

  /// <summary>
  /// The constructor. No id.
  /// </summary>
  internal NoAssignerFunction()
    : base(CommonFunctionIds.NoFunctionId,
        DisplayAs.NoText,
        null,
        InputValidity.NoMapping,
        OutputValidity.NoMapping,
        DisplayUnits.NoUnits,
        LedColourType.Unlit,
        true
      )
  {

    // Done
  }

  /// <summary>
  /// Input is ignored; the NoMapping validity means controls with no function produce nothing.
  /// </summary>
  protected internal override void Input(ValueEventArgs e)
  {
    // Nothing, nowhere, no id.
  }

  /// <summary>
  /// Overridden CollatePrepareData to produce an empty prepare message.
  /// </summary>
  protected override void CollatePrepareData()
  {
    // just call the base function. See PrepareEventArgs constructor for no prepare data being supplied.
    base.CollatePrepareData();

    // Must run after the base collation, which would otherwise leave its touch state in the
    // prepare data.
    AssignerFunction.ResetTouch(PrepareData);
  }

  #endregion Internal methods.


}
