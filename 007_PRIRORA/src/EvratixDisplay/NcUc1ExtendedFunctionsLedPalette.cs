namespace PRIRORA.EvratixDisplay {
/// <summary>
/// NetConfig UC1 Extended Functions LED Palette
/// </summary>
public enum NcUc1ExtendedFunctionsLedPalette : byte {
  /// <summary> Off </summary>
  OFF = 0,
  /// <summary> Dim </summary>
  DIM = 1,
  /// <summary> On </summary>
  ON  = 2
}
}
