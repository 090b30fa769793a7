namespace PRIRORA.EvratixDisplay{
/// <summary>
/// NetConfig UC1 Graphics Routing Layout mode
/// </summary>
public enum NcUc1GraphicsRoutingLayoutSubMode:byte{
  /// <summary> Idle </summary>
  IDLE                    = 0x00,
  /// <summary> Channel Readout Expose </summary>
  CHAN_READOUT_EXPOSE     = 0x01
}
}
