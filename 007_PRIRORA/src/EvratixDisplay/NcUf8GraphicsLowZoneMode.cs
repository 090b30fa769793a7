namespace PRIRORA.EvratixDisplay {
/// <summary>
/// NetConfig UF8 Graphics Low Zone Mode
/// </summary>
public enum NcUf8GraphicsLowZoneMode{
  /// <summary> Off </summary>
  Off,
  /// <summary> Pinpoint Bar </summary>
  PinpointBar, 
  /// <summary> Solid Bar </summary>
  SolidBar,
  /// <summary> Bar Text </summary>
  BarText,
  /// <summary> Segmented Bar Bitfield </summary>
  SegmentedBarBitfield,
  /// <summary> Solid Bar Bitfield </summary>
  SolidBarBitfield,
  /// <summary> Text </summary>
  Text,
  /// <summary> Auto Status </summary>
  AutoStatus,
  /// <summary> Solid Bar Centre VU Meter </summary>
  SolidBarCentre,
  /// <summary> Solid Bar Spread VU Meter</summary>
  SolidBarSpread
}
}
