/*
 * Finds the nearest cue before or after a position, passing over cues marked Skip unless
 * SkipBypass is set. Null means no cue remains in that direction.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils
{
  public static class CueNavigatorValueEventArgsHelper
  {
    public static CueValueEventArgs GetPreviousCue( CueNavigatorValueEventArgs cueData, int posn )
    {
      // posn itself is excluded: from 3 the loop checks 2, then 1, then 0.
      while ( posn > 0 )
      {
        posn-- ;
        if ( ! cueData.CueList[posn].Skip || cueData.SkipBypass )
        {
          return cueData.CueList[posn] ;
        }
      }

      return null ;
    }

    public static CueValueEventArgs GetNextCue( CueNavigatorValueEventArgs cueData, int posn )
    {
      while ( posn < cueData.CueList.Count - 1 )
      {
        posn++ ;
        if ( ! cueData.CueList[posn].Skip || cueData.SkipBypass )
        {
          return cueData.CueList[posn] ;
        }
      }

      return null ;
    }
  }
}
