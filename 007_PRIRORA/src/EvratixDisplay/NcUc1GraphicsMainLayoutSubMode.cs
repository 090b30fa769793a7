namespace PRIRORA.EvratixDisplay {
/// <summary>
/// NetConfig UC1 Graphics Main Layout SubMode
/// </summary>
public enum NcUc1GraphicsMainLayoutSubMode {
  /// <summary> Idle </summary>
  Idle,
  /// <summary> Channel Menu Expand Upper </summary>
  ChannelMenuExpandUpper,
  /// <summary> Bus Compressor Menu Expand Lower </summary>
  BusCompMenuExpandLower
}
}
