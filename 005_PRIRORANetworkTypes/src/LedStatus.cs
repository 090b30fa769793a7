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
    LightOn = Off,
    Lit = On,
    OFF = Off,
    OnDim = Dim,
    OnSteady = On,
    StatusOff = Off,
    StatusOn = On,
    SteadyOn = On,

    // Names the later parts (007 to 045) use for the written states. In 029 Blink is Flash and
    // Flashing is Pulse (TileLed sends them as flash and pulse), so Flashing names Pulse.

    AllDark = Off,
    Dark = Off,
    Unlit = Off,
    BYPASS = Off,
    Colour0 = Off,
    AlwaysOn = On,
    OnDefault = On,
    Steady = On,
    Solid = On,
    LedStatusSolid = On,
    Illuminated = On,
    FullOn = On,
    OneLit = On,
    LED_ON_BRIGHT = On,
    OnHigh = On,
    Overprint = On,
    NoFlash = On,
    Blink = Flash,
    FlashSlow = Flash,
    FlashingOn = Flash,
    BlinkFast = FastFlash,
    FlashingFast = FastPulse,
    AlternateUsable = Dim,
  };
}
