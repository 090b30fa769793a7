namespace PRIRORA.NetworkTypes
{
  /// <summary>
  /// Audio Processing Elements - in Audio Server these 
  /// are the enabled elements of a channel path
  /// these are the flow block types (EGraphElementType)
  /// Used for determining the interface we need to pass to the port
  /// </summary>
  public enum ProcessingOrderElement
  {
    /// <summary>
    /// Explicit values; zero is Invalid, so an unset element never reads as a real block.
    /// </summary>
    Invalid = 0,
    Input = 1,
    MultiInput = 2,
    BusSummer = 3,
    EQ = 4,
    Comp = 5,
    Gate = 6,
    Fader = 7,
    Filter = 8,
    AllPass = 9,
    Delay = 10,
    InsertA = 11,
    InsertB = 12,
    TalkbackInject = 13,
    BusTrim = 14,
    MatrixSummer = 15,
    Dynamics1 = 16,
    Dynamics2 = 17,
    Fader2 = 18,
    ToneIdTbInject = 19,
    PreToneIdTb = 20,
    EmptyPath = 21,
    // The new-fangled version of the bus trim
    // ported path elements need this
    SimpleBusTrim = 22 
  };

  /// <summary>
  /// return type
  /// </summary>
  public enum InputValidity : byte
  {
    /// <summary>
    /// Byte-sized; zero means validity is not yet known, not invalid.
    /// </summary>
    InputValidUnknown = 0,
    InputInvalid = 1,
    InputValid = 2,
    Invalid = InputInvalid,
    VALID = InputValid,
    Valid = InputValid,
    AlwaysValid = InputValid,
    InputOk = InputValid,
    IsValid = InputValid,
    NotValid = InputInvalid,
    ValueInvalid = InputInvalid,
    ValueValid = InputValid,
    // Used by 025
    ArbitraryNumber = InputValid,
    NotMapped = InputValid,
    NoMapping = InputInvalid,
    Deny = InputInvalid,
    Disabled = InputInvalid,
    Ignored = InputInvalid,
    Inactive = InputInvalid,
    InputOnly = InputValid,
    On = InputValid,
    // Used by 017: Required/Unrequired name whether the control accepts input.
    Required = InputValid,
    Unrequired = InputInvalid,
    InputValidityAny = InputValid,
    // Used by 031: a read-only function takes no input.
    ReadOnly = InputInvalid,
    // Used by 029
    PrepareRequired = InputValid,
    Unprepared = InputInvalid,
  };

  /// <summary>
  /// return type
  /// </summary>
  public enum OutputValidity : byte
  {
    OutputValidUnknown = 0,
    OutputInvalid = 1,
    OutputValid = 2,
    INVALID = OutputInvalid,
    Invalid = OutputInvalid,
    Valid = OutputValid,
    AlwaysValid = OutputValid,
    IsValid = OutputValid,
    NotValid = OutputInvalid,
    OutputNotValid = OutputInvalid,
    OutputOk = OutputValid,
    UNKNOWN = OutputValidUnknown,
    ValidValue = OutputValid,
    ValueInvalid = OutputInvalid,
    ValueValid = OutputValid,
    // Used by 025
    Positive = OutputValid,
    NotMapped = OutputValid,
    NoMapping = OutputInvalid,
    Allow = OutputValid,
    Deny = OutputInvalid,
    Ignored = OutputInvalid,
    Inactive = OutputInvalid,
    On = OutputValid,
    OutputOnly = OutputValid,
    ValidGreen = OutputValid,
    Repeat = 3,
    // Used by 045: the value is shown but not set from a control.
    ReadOnly = 4,
    // Used by 017
    OutputValidityAny = OutputValid,
    // Used by 007 and 029
    True = OutputValid,
    PrepareRequired = OutputValid,
    Unprepared = OutputInvalid,
  };

}
