using System;

namespace PRIRORA.EvratixDisplay {
/// <summary>
/// NetConfig UC1 Extended Functions LED Array Brightness
/// </summary>
public enum NcUc1ExtendedFunctionsLedArrayLedBrightness : byte {
  /// <summary> Led Off </summary>
  OFF     = 0,
  /// <summary> Led Low Dim </summary>
  LO_DIM  = 1,
  /// <summary> Led High Dim </summary>
  HI_DIM  = 2,
  /// <summary> Led On </summary>
  ON      = 3
}
}
