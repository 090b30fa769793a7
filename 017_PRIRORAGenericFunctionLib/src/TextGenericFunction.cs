using PRIRORA.NetworkTypes;
using PRIRORA.Utils;

namespace PRIRORA.GenericFunctionLib {
  /// <summary>
  /// Text function that can map an empty request back to its initial value.
  /// </summary>
  public abstract class TextGenericFunction : GenericFunction {

    public TextValueEventArgs CurrentTextValue
      => (TextValueEventArgs)CurrentValue;

    /// <summary>
    /// When true, a null or empty text request is replaced by InitValue.
    /// </summary>
    private readonly bool m_emptyStringResetsToInitName;

    protected TextGenericFunction(TextValueEventArgs initValue, bool emptyStringResetsToInitName = false) 
      : base(initValue) {

      m_emptyStringResetsToInitName = emptyStringResetsToInitName;
    }

    protected override ValueEventArgs RestrictValue(ValueEventArgs requestedVal) {

      // Superclass may want to stop some values from being accepted, so this cannot be skipped
      // to an immediate "SetValueInt(newValue)" at modify time.
      return
        m_emptyStringResetsToInitName
        && requestedVal is TextValueEventArgs requestedTextVal
        && string.IsNullOrEmpty(requestedTextVal.TxtValue)
          ? InitValue
          : requestedVal;
    }

  }
}
