namespace PRIRORA.EvratixDisplay {
/// <summary>
///  NetConfig Graphics Auto mode used to set the auto mode of the metering
/// </summary>
public enum NcGraphicsAutoMode {
  /// <summary> Auto meters are off </summary>
  Off,
  /// <summary> Auto status for a Write event </summary>
  Write,
  /// <summary> Auto status for a Read event </summary>
  Read,
  /// <summary> Auto status for a Trim event </summary>
  Trim,
}
}
