namespace PRIRORA.AssignerLib;

using System.Linq;
using PRIRORA.NetworkTypes;

/// <summary>
/// Holds an "enum" int value for Assignment to Hardware Controls.
/// </summary>
/// <typeparam name="TEnum"></typeparam>
public abstract class EnumAssignerFunction<TEnum>: DisableableAssignerFunction
  where TEnum: struct
{
  // Lifecycle methods.

  protected EnumAssignerFunction(
    string name,
    AssignerRegularity regularity,
    int regular,
    int index,
    TEnum initialValue,
    TEnum[] validEntries = null
  )
    : base(
        name,
        regularity,
        regular,
        index,
        DisplayAs.HexList,
        new EnumValueEventArgs<TEnum>(initialValue),
        InputValidity.NotMapped
      )
  {
    // A null list is stored as is and later copied into the prepare data unchanged, so "no valid
    // entries given" reaches the displays as null rather than an empty array.
    m_validEntries = validEntries;

    // Done.
  }

  // overridden base-class methods

  protected override void CollatePrepareData()
  {
    // Reuses prepare data a base or earlier call already created, so only the valid entries are
    // overwritten here before the base collates the rest.
    PrepareData ??= new EnumPrepareEventArgs<TEnum>();

    (PrepareData as EnumPrepareEventArgs<TEnum>).ValidEnumEntries = m_validEntries;

    // Invoke base-class method
    base.CollatePrepareData();

    // Done.
  }

  // Public methods

  public void SendEnumValueToDisplays(TEnum valueToSend)
  {
    // Each call wraps the value in a new event args object, so callers never share one instance
    // with the displays.
    SendToDisplays(new EnumValueEventArgs<TEnum>(valueToSend));
  }


  /// <summary>
  /// Updates the valid enum entries for this function and sends those values to the Standard Displays. This method
  //  will also update the display value if the new list contains the current display value, otherwise no display
  //  update will occur.
  /// </summary>
  /// <param name="newValidEntries">The entries to be made valid.</param>
  /// <param name="newDisplayValue">Optional parameter, if not null and the value is contained in the newValidEntries then it is sent to the displays. If the object is null, no display value is sent.</param>
  public void UpdateValidEnumEntriesAndValue(TEnum[] newValidEntries, TEnum? newDisplayValue)
  {
    // Evaluated against the new list before it replaces the old one; a missing display value
    // counts as valid, and a null list makes any given value invalid.
    bool displayValueIsValidEntry = (!newDisplayValue.HasValue) || (newValidEntries?.Contains(newDisplayValue.Value) == true);

    m_validEntries = newValidEntries;

    // Range data is re-sent first without a value, so displays never receive a value that fell
    // outside the new list.
    PrepareAgainNoDisplay(); // yes, no point sending original values which are now presumably out of bounds.

    // Only a supplied value that is in the new list is sent; otherwise displays keep whatever they
    // last showed.
    if (newDisplayValue.HasValue && displayValueIsValidEntry)
      SendEnumValueToDisplays(newDisplayValue.Value);

    // done.
  }

  // Instance variables

  private TEnum[] m_validEntries;
}
