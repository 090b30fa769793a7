/*
 * Names a BusFeedPoint by returning its ToDescription() text unchanged.
 */
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes ;

namespace PRIRORA.DisplayUtils
{
  public static class BusFeedPointNames
  {
    public static string FullDisplayName( this BusFeedPoint busFeedPoint )
    {
      return busFeedPoint.ToDescription() ;
    }
  }
}
