namespace PRIRORA.NetworkTypes
{
  using System.Runtime.Serialization;
  using ProtoBuf;

  /// <summary>
  /// Display state of a front panel LED
  /// </summary>
  public enum LedStatus
  {
    /// <summary>
    /// Only NotSet carries EnumMember and a prefixed protobuf name; zero means no state has been
    /// set.
    /// </summary>
    [EnumMember]
    [ProtoEnum(Name = "LedStatus_NotSet", Value = 0)]
    NotSet = 0,
    Off = 1,
    On = 2,
    Flash = 3,
    FastFlash = 4,
    Dim = 5,
    Pulse = 6,
    FastPulse = 7,
    Blinking = Flash,
    DIM = Dim,
    Flashing = Pulse,
    LedBlinking = Flash,
    LedOff = Off,
    LedOn = On,
    LedStatusOff = Off,
    LedStatusUndefined = NotSet,
    LightOn = On,
    Lit = On,
    OFF = Off,
    OnDim = Dim,
    OnSteady = On,
    StatusOff = Off,
    StatusOn = On,
    SteadyOn = On,
    // Used by 025
    Solid = On,
    OnHigh = On,
    // Used by 017
    FlashSlow = Flash,
    LedStatusSolid = On,
    // Used by 029 (Blink is Flash; Flashing, above, is Pulse as TileLed sends it)
    BYPASS = Off,
    Colour0 = Off,
    Steady = On,
    Blink = Flash,
    BlinkFast = FastFlash,
    FlashingFast = FastPulse,
  };
}
