/*
 * Labels AES output pair rates as "Default", "x1", "x2" or "x4". Any value outside those four
 * cases throws ArgumentOutOfRangeException instead of falling back.
 */
using PRIRORA.NetworkTypes.IODevice ;

namespace PRIRORA.DisplayUtils
{
  public static class AesOutputPairRateNames
  {
    public static string FullDisplayName( this AesOutputPairSettings.Rate rate )
    {
      switch ( rate )
      {
      case AesOutputPairSettings.Rate.Default : return "Default" ;
      case AesOutputPairSettings.Rate.X1      : return "x1" ;
      case AesOutputPairSettings.Rate.X2      : return "x2" ;
      case AesOutputPairSettings.Rate.X4      : return "x4" ;
      default :
        throw new System.ArgumentOutOfRangeException( nameof( rate ) ) ;
      }
    }
  }
}
