namespace PRIRORA.EvratixDisplay {
/// <summary>
///  NetConfig UC1 Graphics layout modes
/// </summary>
public enum NcUc1GraphicsLayoutMode {
  /// <summary> Intro Layout </summary>
  Intro,
  /// <summary> Main Layout </summary>
  Main,
  /// <summary> Full Menu Layout </summary>
  FullMenu,
  /// <summary> Preset Layout </summary>
  PresetMode,
  /// <summary> Routing Layout </summary>
  Routing,
  /// <summary> Transport Layout </summary>
  TransportMode,
  /// <summary> Extended Functions Display (XFun) - INCLUDING 4 BUTTONS + LED LIGHTS </summary>
  ExtendedFunctionsMode,
  /// <summary> Message Layout </summary>
  Message = 0x80,
  /// <summary> ScreenSaver Layout </summary>
  ScreenSaver = 0x81,
}
}
