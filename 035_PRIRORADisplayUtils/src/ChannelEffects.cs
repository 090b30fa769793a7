/*
 * Pairs a channel mode with its effects, each given as a rack type, status and integer tuple.
 */
using System
  ; using System.Collections.Generic
  ; using PRIRORA.NetworkTypes ;

namespace PRIRORA.DisplayUtils
{
  public class ChannelEffects
  {
    public ChannelModes ChannelMode           { get ; set ; }
    public IEnumerable < Tuple < EffectsRackType, EffectStatus, int > > Effects { get ; set ; }
  }
}
