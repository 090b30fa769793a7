using PRIRORA.NetworkTypes ;

namespace PRIRORA.DisplayUtils
{
  public static class AutoSectionNamesHelper
  {
    /// <summary>
    /// Values with no case here return the enum name.
    /// </summary>
    public static string FullDisplayName( this AutoSection autoSection )
    {
      switch ( autoSection )
      {
      case AutoSection.AUTO_SECTION_NAME_COLOUR :
        return "Name Eyeconix Colour" ;

      case AutoSection.AUTO_SECTION_VCA :
        return "VCA Grouping" ;

      case AutoSection.AUTO_SECTION_FX :
        return "FX" ;

      case AutoSection.AUTO_SECTION_DELAY2 :
        return "All Pass Filter" ;

      case AutoSection.AUTO_SECTION_DISPLAY :
        return "Display Settings" ;

      case AutoSection.AUTO_SECTION_MUTE_GROUP :
        return "Mute Group Master" ;

      case AutoSection.AUTO_SECTION_FADER :
        return "Fader" ;

      case AutoSection.AUTO_SECTION_MUTE :
        return "Mute" ;

      case AutoSection.AUTO_SECTION_AUX :
        return "Aux" ;

      case AutoSection.AUTO_SECTION_DRY_AUX :
        return "Dry Aux" ;

      case AutoSection.AUTO_SECTION_MASTER :
        return "Master" ;

      case AutoSection.AUTO_SECTION_DRY_MASTER :
        return "Dry Master" ;

      case AutoSection.AUTO_SECTION_STEM :
        return "Stem" ;

      case AutoSection.AUTO_SECTION_DRY_STEM :
        return "Dry Stem" ;

      case AutoSection.AUTO_SECTION_MIX_MINUS :
        return "Mix Minus" ;

      case AutoSection.AUTO_SECTION_TRACK_BUS :
        return "Track Bus" ;

      case AutoSection.AUTO_SECTION_AUTOMIX :
        return "Auto Mix" ;

      case AutoSection.AUTO_SECTION_DYN :
        return "Dynamics 1" ;

      case AutoSection.AUTO_SECTION_DYN2 :
        return "Dynamics 2" ;

      case AutoSection.AUTO_SECTION_BUS_SETTINGS :
        return "Bus Settings" ;

      case AutoSection.AUTO_SECTION_LAYER_BANK :
        return "Layer & Bank" ;

      case AutoSection.AUTO_SECTION_FADER2 :
        return "Fader 2" ;

      case AutoSection.AUTO_SECTION_FADER_REMOTE :
        return "Fader Remote" ;

      case AutoSection.AUTO_SECTION_EXTERNAL_CONTROL :
        return "External Control" ;

      case AutoSection.AUTO_SECTION_AFV :
        return "AFV" ;

      default :
        return autoSection.ToString() ;
      }
    }

    /// <summary>
    /// FADER and FADER2 share "Fader", and DELAY2 and DELAY3 share "Delay", so short names cannot
    /// be mapped back to a single value.
    /// </summary>
    public static string ShortDisplayName( this AutoSection autoSection )
    {
      switch ( autoSection )
      {
      case AutoSection.AUTO_SECTION_DYN :
        return "Dyn1" ;

      case AutoSection.AUTO_SECTION_DYN2 :
        return "Dyn2" ;

      case AutoSection.AUTO_SECTION_DELAY3 :
        return "Delay" ;

      case AutoSection.AUTO_SECTION_EQ :
        return "EQ" ;

      case AutoSection.AUTO_SECTION_FADER :
      case AutoSection.AUTO_SECTION_FADER2 :
        return "Fader" ;

      case AutoSection.AUTO_SECTION_FILTER :
        return "Filter" ;

      case AutoSection.AUTO_SECTION_INPUT :
        return "Input" ;

      case AutoSection.AUTO_SECTION_MUTE :
        return "Mute" ;

      case AutoSection.AUTO_SECTION_PAN :
        return "Pan" ;

      case AutoSection.AUTO_SECTION_DELAY2 :
        return "Delay" ;

      case AutoSection.AUTO_SECTION_DYN_COMP :
        return "Comp" ;

      case AutoSection.AUTO_SECTION_DYN_GATE :
        return "Gate" ;

      default :
        return autoSection.ToString() ;
      }
    }
  }
}
