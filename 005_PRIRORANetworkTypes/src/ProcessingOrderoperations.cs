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

    // Names the later parts (010 to 045) use for the three states: those that take input are
    // InputValid, those that refuse it InputInvalid.

    ArbitraryNumber = InputValid,
    Required = InputValid,
    InputConnected = InputValid,
    InRange = InputValid,
    Accept = InputValid,
    Validate = InputValid,
    Control = InputValid,
    ControlSwitch = InputValid,
    ValidForStringListOrSingleString = InputValid,
    ActivateOnly = InputValid,
    ValueOnly = InputValid,
    AllValidValues = InputValid,
    InputValid_SwitchEvent = InputValid,
    InputValidityCanBeNoneAndInputValueChangesAreReported = InputValid,
    Absolute = InputValid,
    Both = InputValid,
    SelectedPluginIndex = InputValid,
    IntStringTileTestMode = InputValid,
    ReqMajor = InputValid,
    On = InputValid,
    InputOnly = InputValid,
    Get = InputValid,
    Always = InputValid,
    ReceiveOnly = InputValid,
    ContinuousValue = InputValid,
    PrepareRequired = InputValid,
    // 025's functions take input unmapped by default; 017's placeholder accepts any input.
    NotMapped = InputValid,
    InputValidityAny = InputValid,
    // 038's SAVE key when there is nothing to save: it still takes input (a prepare with an unknown
    // validity is refused by AssignerFunction.CheckPrepare).
    ValidNoHardwareFeedback = InputValid,
    Disabled = InputInvalid,
    Disable = InputInvalid,
    NoMapping = InputInvalid,
    Ignored = InputInvalid,
    Ignore = InputInvalid,
    Unrequired = InputInvalid,
    Inactive = InputInvalid,
    InputDisconnected = InputInvalid,
    OutOfRange = InputInvalid,
    None = InputInvalid,
    Display = InputInvalid,
    ReadOnly = InputInvalid,
    Immutable = InputInvalid,
    GainNotAdjustable = InputInvalid,
    Deny = InputInvalid,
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

    // Names the later parts (007 to 045) use: those that show a value are OutputValid, those that
    // show none OutputInvalid. Repeat and ReadOnly are new states that callers test for.

    /// <summary> A repeat of the last output (025 RealToDeltaSwitch turns only other outputs into steps). </summary>
    Repeat = 3,
    /// <summary> The value is shown but not set from a control (045 list view models, 041 LCD switch adaptor, 031 directory contents). </summary>
    ReadOnly = 4,

    Always = OutputValid,
    Allow = OutputValid,
    On = OutputValid,
    OutputOnly = OutputValid,
    Positive = OutputValid,
    OriginatingDisplayOnly = OutputValid,
    Display = OutputValid,
    Control = OutputValid,
    SameAsChildrenOrSelfId = OutputValid,
    SendToAllInClass = OutputValid,
    True = OutputValid,
    SelectedPluginIndex = OutputValid,
    Validate = OutputValid,
    NoInternalEcho = OutputValid,
    ValueOnly = OutputValid,
    OutputValidityCanBeNone = OutputValid,
    OutputValid_Led = OutputValid,
    AllValidValues = OutputValid,
    OutputConnected = OutputValid,
    ContinuousValue = OutputValid,
    Discrete = OutputValid,
    ReqMajor = OutputValid,
    ValidGreen = OutputValid,
    EnumTileTestMode = OutputValid,
    PrepareRequired = OutputValid,
    Absolute = OutputValid,
    GainNotAdjustable = OutputValid,
    ReadPlaceholder = OutputValid,
    // 025's functions show their output unmapped by default; 017's placeholder allows any output.
    NotMapped = OutputValid,
    OutputValidityAny = OutputValid,
    NoOutput = OutputInvalid,
    Unprepared = OutputInvalid,
    OutputDisconnected = OutputInvalid,
    LineDoesNotHaveOutput = OutputInvalid,
    Inactive = OutputInvalid,
    Deny = OutputInvalid,
    NoMapping = OutputInvalid,
    Ignored = OutputInvalid,
    Immutable = OutputInvalid,
  };

}
