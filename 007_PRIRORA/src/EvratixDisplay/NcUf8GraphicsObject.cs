namespace PRIRORA.EvratixDisplay {
/// <summary>
/// Underlying type is byte, so every id must fit 0x00–0xff; the value is presumably sent as a
/// single byte. Ids run 0x00–0x17 with no gaps. GOBJ_METER_DATA's note about "item 19" matches
/// GOBJ_AUTO_STATUS = 0x13 (decimal 19), not GOBJ_DB_LABEL_ON at 0x12. Renumbering an entry would
/// change what any existing caller sends for that object. Ids 0x00 and 0x04 mean different objects
/// here than the same numbers in NcUc1GraphicsObject, so the two enums must not be mixed for one
/// device type.
/// </summary>
public enum NcUf8GraphicsObject : byte {
  /// <summary> Set the layout mode </summary>
  GOBJ_LAYOUT_MODE            = 0x00,
  
  /// <summary> Set the top info bar mode </summary>
  GOBJ_TOP_MODE               = 0x01,
  
  /// <summary> Set the pre post fader info in the info bar </summary>
  GOBJ_TOP_PRE_POST           = 0x02,
  
  /// <summary> Set the mute state </summary>
  GOBJ_TOP_MUTE               = 0x03,
  
  /// <summary> Set the info bar "ref" string </summary>
  GOBJ_TOP_STRING             = 0x04,
  
  /// <summary> Set the left-hand "slot selector" string </summary>
  GOBJ_TOP_STR_SEL            = 0x05,
  
  /// <summary> Set the active state of the mid zone meter </summary>
  GOBJ_MID_ZONE_ACTIVE        = 0x06,
  
  /// <summary> Set the status of the "REC" status </summary>
  GOBJ_REC                    = 0x07,
  
  /// <summary> Set the state of the "auto status" indicator </summary>
  GOBJ_AUTO_MODE              = 0x08,
  
  /// <summary> Set the meter data (points to fader meter if item 19 set) </summary>
  GOBJ_METER_DATA             = 0x09,
  
  /// <summary> Set the meter "peak" value</summary>
  GOBJ_METER_PEAK             = 0x0a,
  
  /// <summary> Set the low zone track name string</summary>
  GOBJ_TRK_NAME               = 0x0b,
  
  /// <summary> Set the fader dB value </summary>
  GOBJ_FADER_DB               = 0x0c,
  
  /// <summary> Set the "low zone" mode </summary>
  GOBJ_LOW_ZONE_MODE          = 0x0d,
  
  /// <summary> Set the "low zone" data</summary>
  GOBJ_LOW_STR                = 0x0e,
  
  /// <summary> Set values in the "low bar" </summary>
  GOBJ_LOWBAR_DATA            = 0x0f,
  
  /// <summary> Set visibility of top zone </summary>
  GOBJ_TOP_ZONE_ON            = 0x10,
  
  /// <summary> Set visibility of mid zone </summary>
  GOBJ_MID_ZONE_ON            = 0x11,
  
  /// <summary> Set if the dB text is drawn on the GOBJ_METER_DATA </summary>
  GOBJ_DB_LABEL_ON            = 0x12,
  
  /// <summary> Set the "auto_status" (new mk3) </summary>
  GOBJ_AUTO_STATUS            = 0x13,
  
  /// <summary> Set the string for strip selector [X - Y] </summary>
  GOBJ_CHAN_SLOT_STR          = 0x14,

  /// <summary> Set the "compression gain" bitfield data </summary>
  GOBJ_COMP_METER_DATA        = 0x15,
  
  /// <summary> Set the "gate" bitfield data </summary>
  GOBJ_GATE_METER_DATA         = 0x16,

  /// <summary> Set the string for the low-zone for comp type </summary>
  GOBJ_CHAN_TYPE_STR         = 0x17
}
}
