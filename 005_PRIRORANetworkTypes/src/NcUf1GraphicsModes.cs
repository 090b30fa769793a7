namespace PRIRORA.NetworkTypes
{
  // Used by 041: the UF1 screen modes its tile groups send to the UF1 displays, beside the UF8's
  // NcGraphicsTopMode and sub modes. Members are the names the callers use, numbered in order.

  /// <summary>
  /// What the mid zone of the UF1 large screen shows.
  /// </summary>
  public enum NcUf1MidZoneMode
  {
    /// <summary> Nothing in the mid zone (also the meter plugin's NONE). </summary>
    Off = 0,
    Select,
    Normal,
    ChannelExpanded,
    NC_UF1_MIDZONE_MODE_SPECTRUM_ANALYSER,
    NC_UF1_MIDZONE_MODE_DIGITAL_PPM_MONO,
    NC_UF1_MIDZONE_MODE_DIGITAL_PPM_STEREO,
    NC_UF1_MIDZONE_MODE_DIGITAL_PEAK_BAR_MONO,
    NC_UF1_MIDZONE_MODE_DIGITAL_PEAK_BAR_STEREO,
    NC_UF1_MIDZONE_MODE_DIGITAL_K6_MONO,
    NC_UF1_MIDZONE_MODE_DIGITAL_K6_STEREO,
    NC_UF1_MIDZONE_MODE_DIGITAL_K20_MONO,
    NC_UF1_MIDZONE_MODE_DIGITAL_K20_STEREO,
    NC_UF1_MIDZONE_MODE_OVERVIEW_LOUDNESS_MONO,
    NC_UF1_MIDZONE_MODE_OVERVIEW_LOUDNESS_STEREO,
    NC_UF1_MIDZONE_MODE_OVERVIEW_LOUDNESS_HISTORY_BAR_MONO,
    NC_UF1_MIDZONE_MODE_OVERVIEW_LOUDNESS_HISTORY_BAR_STEREO,
    NC_UF1_MIDZONE_MODE_OVERVIEW_LOUDNESS_HISTORY_GRAPH_MONO,
    NC_UF1_MIDZONE_MODE_OVERVIEW_LOUDNESS_HISTORY_GRAPH_STEREO,
    NC_UF1_MIDZONE_MODE_ANALOG_GONIOMETER_MONO,
    NC_UF1_MIDZONE_MODE_ANALOG_GONIOMETER_STEREO,
    NC_UF1_MIDZONE_MODE_ANALOG_VU_MONO,
    NC_UF1_MIDZONE_MODE_ANALOG_VU_STEREO,

    NC_UF1_MIDZONE_MODE_NONE = Off,
  }

  /// <summary>
  /// How the low bars of the UF1 strips are coloured.
  /// </summary>
  public enum NcUf1LowbarColourMode
  {
    NormalMode = 0,
    MuteMode,
    PrePostMode,
  }

  /// <summary>
  /// The colour of the low zone of the UF1 small screens.
  /// </summary>
  public enum NcUf1SmallLcdLowZoneColour
  {
    Default = 0,
    TurnKnobColourByMode,
  }

  /// <summary>
  /// The layout of the UF1 large screen in meter plugin mode: none, the preset browser, or the
  /// meter view shown.
  /// </summary>
  public enum NcGraphicsMeterPluginLayoutSubMode
  {
    None = 0,
    Presets,
    NC_GRAPHICS_METER_PLUGIN_LAYOUT_SUB_MODE_OVERVIEW,
    NC_GRAPHICS_METER_PLUGIN_LAYOUT_SUB_MODE_ANALOGUE,
    NC_GRAPHICS_METER_PLUGIN_LAYOUT_SUB_MODE_LEVEL,
    NC_GRAPHICS_METER_PLUGIN_LAYOUT_SUB_MODE_LOUDNESS,
    NC_GRAPHICS_METER_PLUGIN_LAYOUT_SUB_MODE_CNC_BASIC_DSD,
  }
}
