namespace PRIRORA.EvratixDisplay {
/// <summary>
///  Display error messages
/// </summary>
public static class LgxErrorMessages {
  /// <summary> Invalid Command </summary>
  public const byte INVALID_COMMAND = 1;
  /// <summary> Command FIFO Full </summary>
  public const byte COMMAND_FIFO_FULL = 2;
  /// <summary> Invalid Display Address </summary>
  public const byte INVALID_DISPLAY_ADDRESS = 3;
  /// <summary> Invalid BMP Cache Address </summary>
  public const byte INVALID_BMP_CACHE_ADDRESS = 4;
}
}
