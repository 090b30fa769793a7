/*
 * Labels AES output pair clock selections: Internal gives "Internal" and FromRx gives "Input". Any
 * other value throws ArgumentOutOfRangeException.
 */
using PRIRORA.NetworkTypes.IODevice ;

namespace PRIRORA.DisplayUtils
{
  public static class AesOutputPairClockSelectionNames
  {
    public static string FullDisplayName( this AesOutputPairSettings.ClockSelection clockSelection )
    {
      switch ( clockSelection )
      {
      case AesOutputPairSettings.ClockSelection.Internal : return "Internal" ;
      case AesOutputPairSettings.ClockSelection.FromRx    : return "Input" ;
      default :
        throw new System.ArgumentOutOfRangeException( nameof( clockSelection ) ) ;
      }
    }
  }
}
