using System;

namespace PRIRORA.EvratixDisplay {
/// <summary>
/// NetConfig UC1 Graphics Object
/// </summary>
public enum NcUc1GraphicsObject : byte {
  /// <summary> Set the layout mode </summary>
  GOBJ_LAYOUT_MODE            = 0x00,
  /// <summary> Set the top info bar string </summary>
  GOBJ_TOP_STRING             = 0x01,
  /// <summary> Set the channel menu data </summary>
  GOBJ_CHAN_MENU_DATA         = 0x02,
  /// <summary> Set the channel menu control value </summary>
  GOBJ_CHAN_CTRL_VAL          = 0x03,
  /// <summary> Set the bus compressor menu data (Obsolete in v1.3.4+) </summary>
  GOBJ_COMP_MENU_DATA         = 0x04,
  /// <summary> Set the bus compressor menu control value </summary>
  GOBJ_COMP_CTRL_VAL          = 0x05,
  /// <summary> Set the full menu data </summary>
  GOBJ_FULL_MENU_DATA         = 0x06,
  /// <summary> Set the routing info bar string </summary>
  GOBJ_RTN_STRING             = 0x07,
  /// <summary> Set the "scroll bar" position in the routing </summary>
  GOBJ_SCROLLBAR_POS          = 0x08,
  /// <summary> Set the confirm flag within presets </summary>
  GOBJ_CONFIRM_FLAG           = 0x09,
  /// <summary> Set the route order data </summary>
  GOBJ_ROUTING_ORDER          = 0x0a,
  /// <summary> Set the transport key state </summary>
  GOBJ_TRSPT_KEY_STATE        = 0x0b,
  /// <summary> XFun: Led palette definition </summary>
  GOBJ_EXTF_LED_PALETTE       = 0x0c,
  /// <summary> XFun: Led array state definition </summary>
  GOBJ_EXTF_LED_ARRAY         = 0x0d,
  /// <summary> XFun: Level string </summary>
  GOBJ_EXTF_LVL_STR           = 0x0e,
  /// <summary> XFun: Units string </summary>
  GOBJ_EXTF_UNITS_STR         = 0x0f,
  /// <summary> XFun: Chan type string </summary>
  GOBJ_CHAN_TYPE_STR          = 0x10
}
}
