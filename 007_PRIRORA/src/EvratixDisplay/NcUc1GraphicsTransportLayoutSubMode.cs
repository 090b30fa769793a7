namespace PRIRORA.EvratixDisplay {
/// <summary>
/// NetConfig UC1 Graphics Transport Layout SubMode
/// </summary>
public enum NcUc1GraphicsTransportLayoutSubMode {
  /// <summary> Idle </summary>
  Idle,
  /// <summary> Channel Menu Expand Upper </summary>
  ChannelMenuExpandUpper,
}
}
