/*
 * Describes ChannelModes values by format name and leg count, and filters which modes the product
 * offers. GetFormatId names the surround formats, and GetNumLegs takes their component count or a
 * fixed count for the plain multi-leg modes. The static constructor uses both to build a reverse
 * table from (format name, leg count) back to the mode. The same pass keeps only the modes whose
 * top- and side-speaker attributes the product options allow, and GetChannelMode and
 * ValidChannelModes read the results.
 */
using System
  ; using System.Collections.Generic
  ; using System.Diagnostics
  ; using System.Linq
  ; using PRIRORA.NetworkTypes
  ; using PRIRORA.Severity
  ; using PRIRORA.UtilsLib ;

namespace PRIRORA.DisplayUtils
{
  /// <summary>
  /// Marks a ChannelModes entry as needing top speakers. Constructing the attribute with false
  /// counts the same as leaving it off.
  /// </summary>
  [AttributeUsage( AttributeTargets.Field )]
  public sealed class HasTopSpeakersAttribute : Attribute
  {
    public HasTopSpeakersAttribute( bool hasTopSpeakers = true )
    {
      this.HasTopSpeakers = hasTopSpeakers ;
    }

    public bool HasTopSpeakers { get ; }
  }

  [AttributeUsage( AttributeTargets.Field )]
  public sealed class HasSideSpeakersAttribute : Attribute
  {
    public HasSideSpeakersAttribute( bool hasSideSpeakers = true )
    {
      this.HasSideSpeakers = hasSideSpeakers ;
    }

    public bool HasSideSpeakers { get ; }
  }

  public static class ChannelModesUtilities
  {
    private static readonly SeverityTraceSource s_trace ;

    /// <summary>
    /// s_trace is assigned first because GetNumLegs, called in the loop below, traces unknown modes
    /// through it.
    /// </summary>
    static ChannelModesUtilities()
    {
      s_trace = new SeverityTraceSource( "ChannelModesUtilities" ) ;
      s_channelModesReverseLookup = new Dictionary < Tuple < string, int >, ChannelModes >() ;
      s_validChannelModes = new List<ChannelModes>() ;

      // Only entries that carry the attribute with a true flag are collected; a null value means
      // the entry has no attribute.
      HashSet<ChannelModes> channelModesWithTopSpeakers =
        new HashSet<ChannelModes>
          ( AttributeHelpers.GetFromEnumEntries<ChannelModes, HasTopSpeakersAttribute>()
                            .Where( curKeyValuePair => curKeyValuePair.Value != null )
                            .Where( curKeyValuePair => curKeyValuePair.Value.HasTopSpeakers )
                            .Select( curKeyValuePair => curKeyValuePair.Key ) ) ;

      HashSet<ChannelModes> channelModesWithSideSpeakers =
        new HashSet<ChannelModes>
          ( AttributeHelpers.GetFromEnumEntries<ChannelModes, HasSideSpeakersAttribute>()
                            .Where( curKeyValuePair => curKeyValuePair.Value != null )
                            .Where( curKeyValuePair => curKeyValuePair.Value.HasSideSpeakers )
                            .Select( curKeyValuePair => curKeyValuePair.Key ) ) ;

      foreach ( ChannelModes curChannelMode in ( ChannelModes[] ) Enum.GetValues( typeof( ChannelModes ) ) )
      {
        FormatId formatId   = GetFormatId( curChannelMode ) ;
        string   formatName = formatId != null ? formatId.Name : string.Empty ;
        int      numLegs    = GetNumLegs( curChannelMode ) ;

        // Add throws on a repeated key, so every enum value must give a distinct (name, legs) pair
        // or type initialization fails. Example: SevenOne gives ("7.1", 8) and FiveOneTwo gives
        // ("5.1.2", 8), which differ by name. EightWide has no FormatId, so its key is an empty
        // name with 8.
        s_channelModesReverseLookup.Add( new Tuple<string, int>(formatName, numLegs), curChannelMode ) ;

        // A mode is offered unless it needs top or side speakers that the options do not support.
        // Modes with neither attribute are always offered.
        if ( ! channelModesWithTopSpeakers.Contains( curChannelMode ) || Options.Options.SupportsTopSpeakers )
        {
          if ( ! channelModesWithSideSpeakers.Contains( curChannelMode ) || Options.Options.SupportsSideSpeakers )
          {
            s_validChannelModes.Add( curChannelMode ) ;
          }
        }
      }
    }

    private static readonly List < ChannelModes >                          s_validChannelModes ;
    private static readonly Dictionary < Tuple < string, int >, ChannelModes > s_channelModesReverseLookup ;

    public static IReadOnlyList < ChannelModes > ValidChannelModes => s_validChannelModes ;

    /// <summary>
    /// Returns a new FormatId on each call. It returns null for modes that are not named surround
    /// formats, and GetNumLegs then handles those itself.
    /// </summary>
    public static FormatId GetFormatId( ChannelModes channelMode )
    {
      switch ( channelMode )
      {
        case ChannelModes.Mono            : return new FormatId( "Mono",   1 ) ;
        case ChannelModes.Stereo          : return new FormatId( "Stereo", 2 ) ;
        case ChannelModes.LCR             : return new FormatId( "LCR",    3 ) ;
        case ChannelModes.FourNought      : return new FormatId( "4.0",    4 ) ;
        case ChannelModes.FiveOne         : return new FormatId( "5.1",    6 ) ;
        case ChannelModes.SevenOne        : return new FormatId( "7.1",    8 ) ;
        case ChannelModes.FiveOneTwo      : return new FormatId( "5.1.2",  8 ) ;
        case ChannelModes.FiveOneFour     : return new FormatId( "5.1.4", 10 ) ;
        case ChannelModes.SevenOneTwo     : return new FormatId( "7.1.2", 10 ) ;
        case ChannelModes.SevenOneFour    : return new FormatId( "7.1.4", 12 ) ;
        case ChannelModes.FourZeroFour    : return new FormatId( "4.0.4",  8 ) ;
        default                           : return null ;
      }
    }

    /// <summary>
    /// Unknown modes log an error and count as zero legs, the same as None.
    /// </summary>
    public static int GetNumLegs( ChannelModes channelMode )
    {
      FormatId channelModeFormatId = GetFormatId( channelMode ) ;

      if ( channelModeFormatId != null )
      {
        return channelModeFormatId.NumComponents ;
      }

      switch ( channelMode )
      {
        case ChannelModes.None          : return 0 ;
        case ChannelModes.FourWide      : return 4 ;
        case ChannelModes.EightWide     : return 8 ;
        case ChannelModes.TwelveWide    : return 12 ;
        case ChannelModes.SixteenWide   : return 16 ;
        case ChannelModes.TwentyfourWide: return 24 ;
        case ChannelModes.ThirtyTwoWide : return 32 ;
        default :
          s_trace.TraceEvent( TraceEventType.Error, 0, "GetNumLegs() passed unknown ChannelModes entry {0}",
                              channelMode ) ;
          return 0 ;
      }
    }

    public static string GetChannelModeDescription( ChannelModes mode )
    {
      return mode.ToDescription() ;
    }

    /// <summary>
    /// A null formatName is treated as empty, matching the keys of the unnamed wide modes.
    /// Examples: (null, 16) gives SixteenWide and ("5.1", 6) gives FiveOne. A miss logs an error
    /// and returns None.
    /// </summary>
    public static ChannelModes GetChannelMode( string formatName, int numLegs )
    {
      ChannelModes retVal ;

      if ( ! s_channelModesReverseLookup.TryGetValue( new Tuple<string, int>(formatName ?? String.Empty, numLegs), out retVal ) )
      {
        retVal = ChannelModes.None ;
        s_trace.TraceEvent( TraceEventType.Error, 0, "Failed to find ChannelModes for \"{0}\", {1}",
                            formatName, numLegs ) ;
      }

      return retVal ;
    }
  }
}
