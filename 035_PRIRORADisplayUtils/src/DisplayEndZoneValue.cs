/*
 * Tells whether a real value sits beyond the midpoint between a scaled limit and the wider travel
 * limit. Any other argument types give false.
 */
using PRIRORA.NetworkTypes ;

namespace PRIRORA.DisplayUtils
{
  public static class DisplayEndZoneValue
  {
    public static bool ValueIsInAnEndZone( PrepareEventArgs prepareArgs, ValueEventArgs valueArgs )
    {
      bool retVal = false ;
      RealPrepareEventArgs realPrepareArgs = prepareArgs as RealPrepareEventArgs ;

      if ( realPrepareArgs != null )
      {
        RealValueEventArgs realValueArgs = valueArgs as RealValueEventArgs ;

        if ( realValueArgs != null )
        {
          // Example: TravelMin -10 and ScaledMin 0 put the threshold at -5, so -6 is in the end
          // zone and -4 is not. A side with no extra travel beyond its scaled limit is not
          // checked.
          if ( realPrepareArgs.TravelMin < realPrepareArgs.ScaledMin
               && realValueArgs.RealValue < ( realPrepareArgs.ScaledMin + realPrepareArgs.TravelMin ) / 2.0 )
          {
            retVal = true ;
          }
          else if ( realPrepareArgs.TravelMax > realPrepareArgs.ScaledMax
                    && realValueArgs.RealValue > ( realPrepareArgs.ScaledMax + realPrepareArgs.TravelMax ) / 2.0 )
          {
            retVal = true ;
          }
        }
      }

      return retVal ;
    }
  }
}
