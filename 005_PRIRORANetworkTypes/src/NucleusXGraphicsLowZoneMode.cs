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
    // Used by 007
    LowString = Text,
  };
}
