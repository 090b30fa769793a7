namespace PRIRORA.EvratixDisplay {
/// <summary>
///  NetConfig Graphics fonts
/// </summary>
public enum NcGraphicsFont : byte {
  /// <summary> Serif Bold 14 font </summary>
  SERIF_BOLD_14 = 1,
  /// <summary> DejaVu Sans Bold 16 font </summary>
  DEJAVU_SANS_BOLD_16 = 2,
  /// <summary> DejaVu Sans Bold 14 font </summary>
  DEJAVU_SANS_BOLD_14 = 3,
  /// <summary> DejaVu Sans Bold 10 font </summary>
  DEJAVU_SANS_BOLD_10 = 4
}
}
