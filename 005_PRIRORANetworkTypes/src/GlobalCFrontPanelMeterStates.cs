namespace PRIRORA.NetworkTypes
{
  using System.ComponentModel;

  /// <summary>
  /// Switch states for overload displayon output meters
  /// </summary>
  public enum MeterOverloadDisplayMode
  {
    /// <summary>
    /// Zero is off, so an unset value shows no overload.
    /// </summary>
    NoOverloadDisplay = 0,
    OverloadDisplay = 1,
    // Used by 029
    PeakTilDismissed = OverloadDisplay,
  };

  /// <summary>
  /// Set overpsampling mode on the front panel
  /// shortterminology
  /// </summary>
  public enum MeterDomain : short
  {
    /// <summary>
    /// The underlying type is short, so values must fit in 16 bits; numbering is implicit from Dsp
    /// as 0.
    /// </summary>
    [Description("Dsp Meters")]
    Dsp,
    [Description("Dante Meters")]
    Dante,
    [Description("Daw Control Meters")]
    Daw,
    [Description("Plugin Meters")]
    Plugin,
    [Description("USB Audio Device Meters")]
    UsbAudioDevice,
    DAW = Daw,
    DspMeterDomain = Dsp,
    MeterDomainPlugin = Plugin,
    MtrDmnPlugin = Plugin,
    UsbAudio = UsbAudioDevice,
  };

}
