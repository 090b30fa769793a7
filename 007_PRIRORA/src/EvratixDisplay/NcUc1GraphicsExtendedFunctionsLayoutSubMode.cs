namespace PRIRORA.EvratixDisplay {
/// <summary>
/// NetConfig UC1 Graphics Extended Functions Layout SubMode
/// </summary>
public enum NcUc1GraphicsExtendedFunctionsLayoutSubMode : byte {
  /// <summary> Idle </summary>
  IDLE                    = 0x00,
  /// <summary> Channel Menu Expand Upper </summary>
  CHANNEL_MENU_EXPAND_UPPER  = 0x01,
  /// <summary> Channel Readout Expose </summary>
  CHAN_READOUT_EXPOSE     = 0x02
}
}
