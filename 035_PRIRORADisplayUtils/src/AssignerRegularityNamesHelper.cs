/*
 * Turns AssignerRegularity values into display names and back again. Forward lookups try two
 * static tables in turn: first a shorter-name table that covers some channel-type values, then the
 * full-name table. Values that neither table holds fall back to HashName(). The static constructor
 * walks each enum entry that passes AnyValidRegulars, asks the forward lookups for both names and
 * stores them in a reverse dictionary, which GetRegularity then reads. A name that two values
 * share is kept in the reverse dictionary as null, so it is detected as ambiguous instead of
 * resolving to whichever value came last.
 */
using System ;
using System.Collections.Generic ;
using System.Diagnostics ;
using System.Linq ;
using PRIRORA.NetworkTypes ;
using PRIRORA.Severity ;
using PRIRORA.UtilsLib ;

namespace PRIRORA.DisplayUtils
{
  /// <summary>
  /// Helper for generating human-readable names for Regularity values.
  /// 
  /// Intended to be used when generating GUI elements, for example the Found item list
  /// shown in the Reign v1 partial recall GUI.
  /// 
  /// For reliability, convert each Regularity value to its string once at confi load/
  /// GUI build time or similar, as this helper incurs a Dictionary lookup when called.
  /// Use of this helper during real time processing is not recommended (and unlkely
  /// to intersect with any sensible use case)
  /// </summary>
  public static class AssignerRegularityNamesHelper
  {
    /// <summary>
    /// Only written to when a duplicate reverse-lookup name is found outside the Live and Broadcast
    /// families. Its Information level lets those Information events through.
    /// </summary>
    private static readonly SeverityTraceSource s_trace = 
      new SeverityTraceSource( "AssignerRegularityNamesHelper", SourceLevels.Information ) ;

    /// <summary>
    /// Primary name table read by FullDisplayName. Keys must be unique, because the collection
    /// initializer calls Add and a repeated key would throw while the type initializes. Names may
    /// repeat, but a repeated name among values that reach the reverse lookup becomes ambiguous
    /// there.
    /// </summary>
    private static readonly Dictionary<AssignerRegularity, string> s_displayNameByKey =
      new Dictionary<AssignerRegularity, string>()
      {
        { AssignerRegularity.NotSet,                   "Not Set"                 },
        { AssignerRegularity.PerStrip,             "Strip"                   },
        { AssignerRegularity.PerBay,        "Fader Tile"              },
        { AssignerRegularity.PerSurface,        "Control Surface"         },
        { AssignerRegularity.PerConsole,                "Console"                 },
        { AssignerRegularity.PerChan,          "Input Channel"           },   
        { AssignerRegularity.PerDryChan,      "Dry Input Channel"       },
        { AssignerRegularity.PerAux,            "Aux"                     },
        { AssignerRegularity.PerDryAux,        "Dry Aux"                 },
        { AssignerRegularity.PerStem,           "Stem"                    },
        { AssignerRegularity.PerDryStem,       "Dry Stem"                },
        { AssignerRegularity.PerMaster,         "Master"                  },
        { AssignerRegularity.PerDryMaster,     "Dry Master"              },
        { AssignerRegularity.PerRackObject,            "Rack Object"             },
        { AssignerRegularity.PerRackSlot,              "Rack Slot"               },
        { AssignerRegularity.PerRack,                   "Rack"                    },
        { AssignerRegularity.PerSlaveRackMeter,             "Rack Meter"              },
        { AssignerRegularity.PerVca,                    "VCA"                     },
        { AssignerRegularity.PerSoloBus,               "Solo Bus"                },
        { AssignerRegularity.PerSoloChan,           "Solo Channel"            },
        { AssignerRegularity.PerMatrixChan,         "Matrix Channel"          },
        { AssignerRegularity.PerMatrix,                 "Matrix"                  },
        { AssignerRegularity.PerTalkbackChan,       "Talkback Channel"        },
        { AssignerRegularity.PerTrackBus,              "Track Bus"               },
        { AssignerRegularity.PerMixMinus,              "Mix Minus"               },
        { AssignerRegularity.PerAflBus,                    "AFL"                     },
        { AssignerRegularity.PerPflBus,                    "PFL"                     },
        { AssignerRegularity.PerToneBus,               "Tone Bus"                },
        { AssignerRegularity.PerIdentBus,              "Ident Bus"               },
        { AssignerRegularity.PerAutoMixGroup,          "Auto Mix Group"          },
        { AssignerRegularity.PerLocalAutomatedSurface,  "Local Control Surface"   },
        { AssignerRegularity.PerRemoteAutomatedSurface, "Remote Control Surface"  },
        { AssignerRegularity.PerControlledDaw,                    "DAW"                     },
        { AssignerRegularity.PerDawChan,            "DAW Channel"             },
        { AssignerRegularity.PerTalkbackGroup,                "TB Group"                },
        { AssignerRegularity.PerOscControlPath,                "OSC Path"                },
        { AssignerRegularity.PerMonitorSection,        "Monitor Section"         },
        { AssignerRegularity.PerStudioMonitor,         "Studio Monitor"          },
        { AssignerRegularity.PerPrirora12Unit,                  "PRIRORA12"                   },
        { AssignerRegularity.PerPrirora12AnalogueInput,               "Analogue"                },
        { AssignerRegularity.PerPrirora12DigitalInput,                "Digital"                 },
        { AssignerRegularity.PerPrirora12PlaybackReturn,               "Playback"                },
        { AssignerRegularity.PerPrirora12TalkbackChan,               "Talkback"                },
        { AssignerRegularity.PerPrirora12MonitorOut,            "Monitor Bus"             },
        { AssignerRegularity.PerPrirora12LineOut,                   "Line"                    },
        { AssignerRegularity.PerPrirora12HeadphoneOut,              "Headphone"               },
        { AssignerRegularity.PerPrirora12AflBus,         "AFL"                     },

        // OCP channel assigners
        { AssignerRegularity.PerDspChan,      "OCP Input Channel"       },
        { AssignerRegularity.PerDspDryChan,  "OCP Dry Input Channel"   },
        { AssignerRegularity.PerDspAux,        "OCP Aux"                 },
        { AssignerRegularity.PerDspDryAux,    "OCP Dry Aux"             },
        { AssignerRegularity.PerDspStem,       "OCP Stem"                },
        { AssignerRegularity.PerDspDryStem,   "OCP Dry Stem"            },
        { AssignerRegularity.PerDspMaster,     "OCP Master"              },
        { AssignerRegularity.PerDspDryMaster, "OCP Dry Master"          },
        { AssignerRegularity.PerDspSoloChan,       "OCP Solo Channel"        },
        { AssignerRegularity.PerDspMatrixChan,     "OCP Matrix Channel"      },
        { AssignerRegularity.PerDspTalkbackChan,   "OCP Talkback Channel"    },

        { AssignerRegularity.PerDspTrackBus,          "OCP Track Bus"           },
        { AssignerRegularity.PerDspMixMinus,          "OCP Mix Minus"           },
        { AssignerRegularity.PerDspAflBus,                "OCP AFL"                 },
        { AssignerRegularity.PerDspPflBus,                "OCP PFL"                 },
        { AssignerRegularity.PerDspToneBus,           "OCP Tone Bus"            },
        { AssignerRegularity.PerDspIdentBus,          "OCP Ident Bus"           },
      } ;

    /// <summary>
    /// Overrides that ShorterFullDisplayName consults first, for the listed channel-type values
    /// only. Example: PerChan gives "Channel" here and "Input Channel" from the full table, and
    /// both names end up in the reverse lookup pointing at PerChan.
    /// </summary>
    private static readonly Dictionary<AssignerRegularity, string> s_shorterDisplayNameByKey =
      new Dictionary<AssignerRegularity, string>()
      {
        // Channel assigners, etc...
        { AssignerRegularity.PerChan,          "Channel"                 },
        { AssignerRegularity.PerDryChan,      "Dry Channel"             },
        { AssignerRegularity.PerSoloChan,           "Solo Chan"               },
        { AssignerRegularity.PerMatrixChan,         "Matrix Chan"             },
        { AssignerRegularity.PerTalkbackChan,       "Talkback Chan"           },

        { AssignerRegularity.PerDawChan,            "DAW Chan"                },

        { AssignerRegularity.PerDspChan,      "OCP Channel"             },
        { AssignerRegularity.PerDspDryChan,  "OCP Dry Channel"         },
        { AssignerRegularity.PerDspSoloChan,       "OCP Solo Chan"           },
        { AssignerRegularity.PerDspMatrixChan,     "OCP Matrix Chan"         },
        { AssignerRegularity.PerDspTalkbackChan,   "OCP Talkback Chan"       }
      } ;

    /// <summary>
    /// Maps both full and shorter names to their regularity. A null value marks a name claimed by
    /// more than one regularity, and a name with no entry resolves to NotSet in GetRegularity.
    /// </summary>
    private static readonly Dictionary<string, AssignerRegularity?> s_regularityByDisplayName ;

    /// <summary>
    /// C# runs the static field initializers above in textual order before this body, so
    /// FullDisplayName and ShorterFullDisplayName already see populated tables here. The map is
    /// built in a local and only published to the readonly field once it is complete.
    /// </summary>
    static AssignerRegularityNamesHelper()
    {
      Dictionary<string, AssignerRegularity?> regularityByDisplayName = new Dictionary<string, AssignerRegularity?>() ;

      // Distinct: a value with several names is listed once per name.
      foreach ( AssignerRegularity regularity in ( (AssignerRegularity[])Enum.GetValues(typeof( AssignerRegularity )) ).Distinct() )
      {
        // Values failing AnyValidRegulars get no reverse entry, so GetRegularity returns NotSet
        // for their names.
        if ( regularity.AnyValidRegulars() )
        {
          string displayName = regularity.FullDisplayName() ;

          if ( regularityByDisplayName.ContainsKey( displayName ) )
          {
            // The entry is set to null rather than removed, so a third value with the same name
            // still hits ContainsKey and the name stays ambiguous. Example: if A and B both
            // display as "X", the first adds X→A and the second turns it into X→null.
            regularityByDisplayName[displayName] = null ;
            string msg = "AssignerRegularityNamesHelper duplicate name " + displayName +
                         " when building reverse lookup" ;

            // Live and Broadcast builds treat a duplicate as an assertion failure, while other
            // families only log it through the trace source.
            if ( Options.Options.IsLiveFamily || Options.Options.IsBroadcastFamily )
            {
              PriroraAssert.Fail( msg ) ;
            }
            else
            {
              s_trace.TraceEvent( TraceEventType.Information, msg ) ;
            }
          }
          else
          {
            regularityByDisplayName.Add( displayName, regularity ) ;
          }

          string shorterDisplayName = regularity.ShorterFullDisplayName() ;

          // When there is no shorter override, ShorterFullDisplayName returns the full name, and
          // this check stops a value from colliding with itself. Example: PerAux has no shorter
          // entry, yields "Aux" twice, and is registered once. PerChan yields "Input Channel" and
          // "Channel" and gets two keys.
          if ( shorterDisplayName != displayName )
          {
            if ( regularityByDisplayName.ContainsKey( shorterDisplayName ) )
            {
              // Same null-marking rule as for full names. Because the dictionary is shared, a
              // shorter name can also collide with another value's full name.
              regularityByDisplayName[shorterDisplayName] = null ;
              string msg = "AssignerRegularityNamesHelper duplicate name " + shorterDisplayName +
                           " when adding shorter name to reverse lookup" ;

              if ( Options.Options.IsLiveFamily || Options.Options.IsBroadcastFamily )
              {
                PriroraAssert.Fail( msg ) ;
              }
              else
              {
                s_trace.TraceEvent( TraceEventType.Information, msg ) ;
              }
            }
            else
            {
              regularityByDisplayName.Add( shorterDisplayName, regularity ) ;
            }
          }
        }
      }

      s_regularityByDisplayName = regularityByDisplayName ;
    }

    /// <summary>
    /// Generate a human-readable name (based on full descriptive display
    /// name) for a given Regularity value.
    /// 
    /// An attempt to be consistent with what is shown on the control
    /// surface, and agreed Advanced MIDI Remote names elsewhere.
    /// </summary>
    public static string FullDisplayName( this AssignerRegularity regularity )
    {
      // Uses two lookups, ContainsKey and then the indexer. Any value without a table entry is
      // named by HashName().
      if ( ! s_displayNameByKey.ContainsKey( regularity ) )
      {
        return regularity.HashName() ;
      }

      return s_displayNameByKey[regularity] ;
    }

    /// <summary>
    /// Lookup order is the shorter table, then FullDisplayName's full table, then HashName(), so
    /// the shorter table need only list the values whose name differs.
    /// </summary>
    public static string ShorterFullDisplayName( this AssignerRegularity regularity )
    {
      string retVal ;

      if ( s_shorterDisplayNameByKey.TryGetValue( regularity, out retVal ) )
      {
        return retVal ;
      }

      return FullDisplayName( regularity ) ;
    }

    /// <summary>
    /// Reverses both forward lookups using the map built at type initialization. Outside the Live
    /// and Broadcast families, the call itself reports an assertion failure before the lookup.
    /// Example: "Channel" and "Input Channel" both return PerChan, and an unknown name returns
    /// NotSet. A null displayName makes TryGetValue throw ArgumentNullException.
    /// </summary>
    public static AssignerRegularity GetRegularity( this string displayName )
    {
      if ( ! ( Options.Options.IsLiveFamily || Options.Options.IsBroadcastFamily ) )
      {
        PriroraAssert.Fail( "AssignerRegularityNamesHelper.GetRegularity() shouldn't be used." ) ;
      }

      AssignerRegularity? retVal ;

      if ( s_regularityByDisplayName.TryGetValue( displayName, out retVal ) )
      {
        if ( ! retVal.HasValue )
        {
          PriroraAssert.Fail( "AssignerRegularityNamesHelper.GetRegularity() called with displayName " + displayName +
                          " which maps to more than one Regularity." ) ;
        }
      }
      else
      {
        retVal = AssignerRegularity.NotSet ;
      }

      // For an ambiguous name, retVal is null after the assertion, and GetValueOrDefault turns it
      // into the enum's zero value.
      return retVal.GetValueOrDefault() ;
    }
  }
}
