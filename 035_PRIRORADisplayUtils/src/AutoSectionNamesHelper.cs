/*
 * Gives AutoSection values display text through two independent switches, one for a full name and
 * one for a short name. Each switch covers only the sections it lists and falls back to the enum's
 * ToString() for every other value. As a result, a section can have a mapped full name but a plain
 * enum short name, or the reverse.
 */
using PRIRORA.NetworkTypes ;

namespace PRIRORA.DisplayUtils
{
  public static class AutoSectionNamesHelper
  {
    /// <summary>
    /// Full names keep related sections apart: Fader gives "Fader" and Fader2 gives "Fader 2".
    /// Sections with no case here, such as Delay, EQ or Gate, fall through to ToString().
    /// </summary>
    public static string FullDisplayName( this AutoSection autoSection )
    {
      switch ( autoSection )
      {
      case AutoSection.Labels :
        return "Name Eyeconix Colour" ;

      case AutoSection.VcaGrouping :
        return "VCA Grouping" ;

      case AutoSection.FxParams :
        return "FX" ;

      case AutoSection.AllPassFilter :
        return "All Pass Filter" ;

      case AutoSection.DisplaySettings :
        return "Display Settings" ;

      case AutoSection.MuteGroup :
        return "Mute Group Master" ;

      case AutoSection.Fader :
        return "Fader" ;

      case AutoSection.Mute :
        return "Mute" ;

      case AutoSection.DspAuxBusRouting :
        return "Aux" ;

      case AutoSection.DryAuxBusRouting :
        return "Dry Aux" ;

      case AutoSection.DspMasterBusRouting :
        return "Master" ;

      case AutoSection.DryMasterBusRouting :
        return "Dry Master" ;

      case AutoSection.DspStemBusRouting :
        return "Stem" ;

      case AutoSection.DryStemBusRouting :
        return "Dry Stem" ;

      case AutoSection.MixMinusBusRouting :
        return "Mix Minus" ;

      case AutoSection.TrackBusRouting :
        return "Track Bus" ;

      case AutoSection.AutoMix :
        return "Auto Mix" ;

      case AutoSection.Dynamics1 :
        return "Dynamics 1" ;

      case AutoSection.Dynamics2 :
        return "Dynamics 2" ;

      case AutoSection.BusSettings :
        return "Bus Settings" ;

      case AutoSection.Layers :
        return "Layer & Bank" ;

      case AutoSection.Fader2 :
        return "Fader 2" ;

      case AutoSection.FaderRemote :
        return "Fader Remote" ;

      case AutoSection.AUTO_SECTION_EXTERNAL_CONTROL :
        return "External Control" ;

      case AutoSection.Afv :
        return "AFV" ;

      default :
        return autoSection.ToString() ;
      }
    }

    /// <summary>
    /// Short names can merge sections: Fader and Fader2 both give "Fader", and Dynamics1 becomes
    /// "Dyn1". Sections such as Labels or VcaGrouping have no case here, so their short name is the
    /// enum name rather than their full name.
    /// </summary>
    public static string ShortDisplayName( this AutoSection autoSection )
    {
      switch ( autoSection )
      {
      case AutoSection.Dynamics1 :
        return "Dyn1" ;

      case AutoSection.Dynamics2 :
        return "Dyn2" ;

      case AutoSection.Delay :
        return "Delay" ;

      case AutoSection.EQ :
        return "EQ" ;

      case AutoSection.Fader :
      case AutoSection.Fader2 :
        return "Fader" ;

      case AutoSection.Filter :
        return "Filter" ;

      case AutoSection.Input :
        return "Input" ;

      case AutoSection.Mute :
        return "Mute" ;

      case AutoSection.Panning :
        return "Pan" ;

      case AutoSection.AllPassFilter :
        return "Delay" ;

      case AutoSection.Compressor :
        return "Comp" ;

      case AutoSection.Gate :
        return "Gate" ;

      default :
        return autoSection.ToString() ;
      }
    }
  }
}
