namespace PRIRORA.EvratixDisplay {
/// <summary>
///  NetConfig UF8 Graphics layout modes
/// </summary>
public enum NcUf8GraphicsLayoutMode {
  /// <summary> Bitmap Layout </summary>
  Bitmap,
  /// <summary> HUI Passthrough Layout </summary>
  Hui,
  /// <summary> MCU Passthrough Layout </summary>
  Mcu,
  /// <summary> Plugin Sends Message </summary>
  Plugin,
  /// <summary> Message Layout </summary>
  Message = 0x80,
  /// <summary> ScreenSaver Layout </summary>
  ScreenSaver = 0x81,
}
}
