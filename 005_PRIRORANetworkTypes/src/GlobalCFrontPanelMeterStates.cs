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

    // Names the later parts (029, 041) use. 041 combines OverloadFlag with the new auto-reset flag.

    /// <summary> Flag: a peak overload resets itself; callers combine it with OverloadFlag. </summary>
    AutoResetPeakOverloadFlag = 2,

    None = NoOverloadDisplay,
    OverloadFlag = OverloadDisplay,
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
    [Description("Daw Control Meters")] DAW = Daw,
    [Description("Dsp Meters")] DspMeterDomain = Dsp,
    [Description("Plugin Meters")] MeterDomainPlugin = Plugin,
    [Description("Plugin Meters")] MtrDmnPlugin = Plugin,
    [Description("USB Audio Device Meters")] UsbAudio = UsbAudioDevice,

    // Names the later parts (022, 028, 033) use for the written domains.

    [Description("Plugin Meters")] ControlRoomPlugin = Plugin,
    [Description("USB Audio Device Meters")] UsbAudioInputDevice = UsbAudioDevice,
    // The PRIRORA12 path meters (033), whose slots the PRIRORA12 meter table fills (028).
    [Description("USB Audio Device Meters")] ControlRoom = UsbAudioDevice,
    [Description("Daw Control Meters")] Device = Daw,
  };

}
