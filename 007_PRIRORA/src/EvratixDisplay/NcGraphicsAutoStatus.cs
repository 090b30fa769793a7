namespace PRIRORA.EvratixDisplay {
/// <summary>
///  NetConfig Graphics Auto Status
/// </summary>
public enum NcGraphicsAutoStatus {
  /// <summary> Blank Auto Status </summary>
  Blank,
  /// <summary> Auto Off Status </summary>
  Off,
  /// <summary> Auto Write Status </summary>
  Write,
  /// <summary> Auto Read Status </summary>
  Read,
  /// <summary> Auto Latch Status </summary>
  Latch,
  /// <summary> Auto Touch Status </summary>
  Touch,
  /// <summary> Auto Trim Write Status </summary>
  TrimWrite,
  /// <summary> Auto Trim Read Status </summary>
  TrimRead,
  /// <summary> Auto Trim Latch Status </summary>
  TrimLatch,
  /// <summary> Auto Trim Touch Status </summary>
  TrimTouch
}
}
