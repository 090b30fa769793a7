namespace PRIRORA.EvratixDisplay {
/// <summary>
///   NetConfig Graphics Messages
/// </summary>
public static class NcGraphicsMessages {
 
  /// <summary> Connection to Init displays </summary>
  public const byte INIT_DISPLAYS                     = 0;

  /// <summary> Display Address </summary>
  public const byte DISPLAY_ADDRESS                   = 1;

  /// <summary> Set colour16 bit depth </summary>
  public const byte SET_COLOUR_16BIT_DEPTH            = 11;
  
  /// <summary> Draw box (Static depth) </summary>
  public const byte DRAW_BOX_SD                       = 13;
  
  /// <summary> Draw text (Static depth) </summary>
  public const byte DRAW_TEXT_SD                      = 15;
  
  /// <summary> Draw bitmap 5:6:5RGB (Static depth) </summary>
  public const byte DRAW_BITMAP_16BIT_SD              = 17;
  
  /// <summary> Set graphic object </summary>
  public const byte SET_GRAPHIC_OBJECT_PARAMETERS     = 18;
  
  /// <summary> Update graphic object value </summary>
  public const byte UPDATE_GRAPHIC_OBJECT_VALUES      = 19;

}
}
