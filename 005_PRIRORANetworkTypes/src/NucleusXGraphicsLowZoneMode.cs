namespace PRIRORA.NetworkTypes
{
  using ProtoBuf;

  /// <summary>
  /// choose the mode of the main L500Plus meter channel LEDs
  /// there are no other view option except off
  /// NOTE this might be deprecated and converted to HostStateNvs#led_stop_enabled
  /// </summary>
  public enum NucleusXGraphicsLowZoneMode
  {
    /// <summary>
    /// Off at zero, so the default has no dynamic display.
    /// </summary>
    Off = 0, // Dynamic display off
    Bar,     // Bar graph with mode dynamics (gate, compressor, peq, etc.)
    BarText, // dynamic bar graph no text, main LED only
    Text,    // text labelling only, main LED off
    AutoStatus, // Glance at panel - clear status

    // Names the later parts (007, 041) use; the meter plugin's three modes are new.

    /// <summary> Centred level meter of the meter plugin (LCDLowZoneModeMeterPluginCentred). </summary>
    HuiCenteredLevelMeter = 5,
    /// <summary> Parameter value of the meter plugin (LCDLowZoneModeMeterPluginParamValue). </summary>
    HuiCenteredReadOut = 6,
    /// <summary> One centred text field (LCDLowZoneModeSingleCentredText). </summary>
    SingleFieldCentredText = 7,

    LowZoneOff = Off,
    HuiCenteredBarMode = Bar,
    BarOrText = BarText,
    UserText = Text,
    LowString = Text,
    AutomationIndicatorMode = AutoStatus,
    User1Bar = HuiCenteredLevelMeter,
    User1BarTitleAndValue = HuiCenteredReadOut,
    User1BigChannelString = SingleFieldCentredText,
    };
}
