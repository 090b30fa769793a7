namespace PRIRORA.NetworkTypes
{
  using System.ComponentModel;
  using PRIRORA.UtilsLib;


  /// <summary>
  /// Sample rates need these three as well
  /// </summary>
  public enum SampleRate
  {
    /// <summary>
    /// NoSampleRate is 0 and rates are not in numeric order; Rate48000 is 1 and Rate32000 is 3, so
    /// order must not be changed to sort by rate.
    /// </summary>
    [Description("n/a")]
    NoSampleRate,
    /// <summary>
    /// ShortDescription gives the compact label beside the full one.
    /// </summary>
    [Description("48 kHz")]
    [ShortDescription("48k")]
    Rate48000,
    [Description("96 kHz")]
    [ShortDescription("96k")]
    Rate96000,
    [Description("32 kHz")]
    [ShortDescription("32k")]
    Rate32000,
    [Description("38.4 kHz")]
    [ShortDescription("38k4")]
    Rate38400,
    [Description("44.1 kHz")]
    [ShortDescription("44k1")]
    Rate44100,
    [Description("64 kHz")]
    [ShortDescription("64k")]
    Rate64000,
    [Description("88.2 kHz")]
    [ShortDescription("88k2")]
    Rate88200,
    [Description("176.4 kHz")]
    [ShortDescription("176k")]
    Rate176400,
    [Description("192 kHz")]
    [ShortDescription("192k")]
    Rate192000,
    [Description("n/a")] NotSet = NoSampleRate,
    [Description("48 kHz")] [ShortDescription("48k")] SR_48000 = Rate48000,
    [Description("n/a")] Unknown = NoSampleRate,
  };

  /// <summary>
  /// Source fed to the loopback input
  /// </summary>
  public enum LoopbackSource
  {
    /// <summary>
    /// Only Unknown and Off carry prefixed protobuf names, which keep them apart from the same
    /// names in other enums.
    /// </summary>
    [Description("Unknown Loopback Source")]
    [ProtoBuf.ProtoEnum(Name = "LoopbackSource_Unknown")]
    Unknown = 0,
    [Description("Loopback Off")]
    [ProtoBuf.ProtoEnum(Name = "LoopbackSource_Off")]
    Off = 1,
    [Description("Playback 1-2")]
    Playback_1_2 = 2,
    [Description("Playback 3-4")]
    Playback_3_4 = 3,
    [Description("Playback 5-6")]
    Playback_5_6 = 4,
    [Description("Playback 7-8")]
    Playback_7_8 = 5,
    [Description("HP A")]
    HeadPhoneA = 6,
    [Description("HP B")]
    HeadPhoneB = 7,
    [Description("Line 3-4")]
    Line_3_4 = 8,
    [Description("Monitor Bus")]
    MonitorBus = 9,

    // Names the later parts (032, 033) use; the four output bus loopbacks are new.

    /// <summary> Output bus 1/2 looped back (032 Prirora12LoopbackSourceHelpers). </summary>
    [Description("Output Bus 1-2")]
    OutputBusMain = 10,
    /// <summary> Output bus 3/4 looped back. </summary>
    [Description("Output Bus 3-4")]
    OutputBus3_4 = 11,
    /// <summary> Output bus 5/6 looped back. </summary>
    [Description("Output Bus 5-6")]
    OutputBus5_6 = 12,
    /// <summary> Output bus 7/8 looped back. </summary>
    [Description("Output Bus 7-8")]
    OutputBus7_8 = 13,

    [Description("Loopback Off")] DefaultPrirora12 = Off,
    [Description("Output Bus 1-2")] RoomMonitorsEnd = OutputBusMain,
    [Description("Output Bus 3-4")] MonitorLineInputs = OutputBus3_4,
    [Description("Output Bus 5-6")] MonitorFeedLineInputsPreFader = OutputBus5_6,
    [Description("Output Bus 7-8")] MonitorFeedEngineeringInputsPreFader = OutputBus7_8,
    [Description("Playback 1-2")] ExternalInputsDefaultPrirora12 = Playback_1_2,
  };
  

  /// <summary>
  /// Loudness metering may differ with audio bit rates
  /// This enum applies to loudness meter mode only
  /// Lables included as item descriptions
  /// </summary>
  public enum LoudnessMeterMode
  {
    /// <summary>
    /// Groups of four per standard: relative +9, relative +18, absolute +9, absolute +18, so
    /// AtscPlus9Relative is 4 and User is 12.
    /// </summary>
    [Description("EBU LU +9")]
    EbuPlus9Relative = 0,
    [Description("EBU LU +18")]
    EbuPlus18Relative,
    [Description("EBU LUFS +9")]
    EbuPlus9Absolute,
    [Description("EBU LUFS +18")]
    EbuPlus18Absolute,

    [Description("ATSC A/85 LK +9")]
    AtscPlus9Relative,
    [Description("ATSC A/85 LK +18")]
    AtscPlus18Relative,
    [Description("ATSC A/85 LKFS +9")]
    AtscPlus9Absolute,
    [Description("ATSC A/85 LKFS +18")]
    AtscPlus18Absolute,

    [Description("ARIB TR-B32 LK +9")]
    AribPlus9Relative,
    [Description("ARIB TR-B32 LK +18")]
    AribPlus18Relative,
    [Description("ARIB TR-B32 LKFS +9")]
    AribPlus9Absolute,
    [Description("ARIB TR-B32 LKFS +18")]
    AribPlus18Absolute,

    [Description("User")]
    User
  }
  
  /// <summary>
  /// max show none/Max of +9/+18 LU
  /// </summary>
  public enum LoudnessMeterScaleMax
  {
    /// <summary>
    /// Implicit numbering: Plus9 is 0 and Plus18 is 1.
    /// </summary>
    [Description("+9")]
    Plus9,
    [Description("+18")]
    Plus18
  }

  /// <summary>
  /// Display loudness units as a difference from fixed value
  /// or as an absolute value
  /// </summary>
  public enum LoudnessDisplayMode
  {
    /// <summary>
    /// Absolute is the default at zero.
    /// </summary>
    Absolute = 0,
    Relative
  }

  /// <summary>
  /// Absolute or standardised output metering.
  /// Until a litt later, Mono Out - and possibly now
  /// Main out metering changes with sample rate
  /// switching to higher freq causes out to drop
  /// </summary>
  public enum OutputBalanceMode
  {
    /// <summary>
    /// Explicit values keep the balance modes fixed.
    /// </summary>
    BalancedMono = 0,
    UnbalancedMono = 1,
    UnbalancedMultiLeg = 2,

    // Names the later parts (032, 033) use; balanced stereo is new.

    /// <summary> Balanced stereo output (033 ConfigurableOutputModeSection). </summary>
    BalancedStereo = 3,

    Unbalanced = UnbalancedMultiLeg,
    Stereo = BalancedStereo,
  };

  /// <summary>
  /// What are we using the loudness units for
  /// </summary>
  public enum LoudnessUnitsStyle
  {
    [Description("U")]
    U = 0,
    [Description("K")]
    K
  }

  /// <summary>
  /// RMS Gate input - typically RMS output level on its side chain
  /// </summary>
  public enum RackGateLevelMode
  {
    Peak = 0,
    RMS = 1
  }

  /// <summary>
  /// we select this from the surround solo source
   /// Escher point enums are  start at 64
  /// but are reduced to  0(default) -1-2-3-4-5 for this selection, take care
  /// NOTE no value for multiband PeakHold
  /// </summary>
  public enum MultiBandCompSoloSource
  {
    /// <summary>
    /// Values run from 0 to 3 here.
    /// </summary>
    PreFilter = 0,
    Low,
    Mid,
    High
  };

  /// <summary>
  /// dynamics mode add 1
  /// </summary>
  public enum MultiTapDelayFilterType
  {
    Off = 0,
    LowPass,
    HighPass,
    BandPass
  };

  /// <summary>
  /// Delay link mode setting on LCDs
  /// </summary>
  public enum RealValueLinkingMode
  {
    [Description("Relative")]
    Relative = 0,
    [Description("Absolute")]
    Absolute,

    // Names the later parts (017) use.

    /// <summary> Scaled value outside the travel (017 KnobGenericAssignerFunction). </summary>
    [Description("Untravelled Scaled")]
    UntravelledScaled = 2,
  };

  /// <summary>
  /// Source can be an insert, main out or any bus
  /// Default of 4 means feed dependes on the selected busfeed point
  /// (eg as of March 2014 S500 has two options - pre linear gain or post)
  /// </summary>
  public enum PathMainSoloFeedPoint
  {
    /// <summary>
    /// NoFeed is 0; UseBusDefault is 4, the default feed.
    /// </summary>
    [Description("None")]
    NoFeed = 0,
    [Description("Pre Fader")]
    PreFader,
    [Description("Post All")]
    PostAll,
    [Description("Pre Tone/TB")]
    PreToneTbInject,
    // Use the Mono monitor path busFeedMode
    [Description("Bus Default")]
    UseBusDefault,
    [Description("Bus Default")] Default = UseBusDefault,
    [Description("None")] NotSet = NoFeed,
    [Description("Post All")] Post = PostAll,
    [Description("Pre Fader")] Pre = PreFader,
  };

  /// <summary>
  /// enum for upstream D1145 expander metering types
  /// philosophies of peak or mixercell (escher) RMS detection!
  /// being a dot net wrapper over C/C++ using a value of 0 helps 
  /// stick with value semantics. no need for a '+1'
  /// </summary>
  public enum PrimarySourceExpanderDetectorMode
  {
    /// <summary>
    /// Zero-based values are used as they stand.
    /// </summary>
    [Description("Peak")]
    Peak = 0,
    [Description("RMS")]
    Rms
  };

  /// <summary>
  /// enum for upstream D1145 expander metering peak hold times
  /// being a dot net wrapper over C/C++ using a value of 0 helps 
  /// to make our API more pink with its adherence to value semantics. 
  /// Once again just use simpleminded values and have the startup UI use enum semantics....
  /// </summary>
  public enum PrimarySourceExpanderTimeConstant
  {
    /// <summary>
    /// Zero is the slowest time constant; speed rises with the value up to Fastest at 4.
    /// </summary>
    [Description("Slowest")]
    Slowest = 0,
    [Description("Slow")]
    Slow,
    [Description("Medium")]
    Medium,
    [Description("Fast")]
    Fast,
    [Description("Fastest")]
    Fastest
  };

  /// <summary>
  /// 3rd Octave metering scale with frequency
  /// </summary>
  public enum RtaSpeed
  {
    Slow = 0,
    Fast,
    Impulse
  };

   /// <summary>
  /// Reverb type annotation - must adapt sent indexfrom GUI to DSp index
  /// </summary>
  public enum ReverbHallERType
  {
    /// <summary>
    /// These indices are what the GUI sends.
    /// </summary>
    RecordingRoom = 0,
    Stadium,
    Cathedral,
    Tight,
    Ambience
  }

  /// <summary>
  /// For phase scope LEQ intergration period
  /// </summary>
  public enum PhaseScopeLeqIntegration
  {
    /// <summary>
    /// Implicit numbering from zero; Infinite is 6.
    /// </summary>
    [Description("1 sec")]
    OneSec = 0,
    [Description("2 sec")]
    TwoSec,
    [Description("10 sec")]
    TenSec,
    [Description("30 sec")]
    ThirtySec,
    [Description("1 min")]
    OneMin,
    [Description("2 min")]
    TwoMin,
    [Description("Infinite")]
    Infinite
  }

  /// <summary>
  /// PHase scope meter type
  /// </summary>
  public enum PhaseScopeMeterType
  {
    [Description("Peak")]
    Peak = 0,
    [Description("RMS")]
    RMS
  }

  /// <summary>
  /// Phase scope durartion - note that the none means a static level right meter
  /// </summary>
  public enum PhaseScopePeakHoldTime
  {
    /// <summary>
    /// None is last at 3 and means a static level meter, not a zero hold time.
    /// </summary>
    [Description("3 sec")]
    ThreeSec = 0,
    [Description("10 sec")]
    TenSec,
    [Description("Infinite")]
    Infinite,
    [Description("None")]
    None
  }

  /// <summary>
  /// Standard Protect Filter mode with partial as expliocit option
  /// </summary>
  public enum ProtectFilterMode
  {
    /// <summary>
    /// Full is the default at zero.
    /// </summary>
    Full = 0,
    Partial
  }
}
