using System ;
using System.Collections.Generic ;
using System.Diagnostics ;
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
    private static readonly SeverityTraceSource s_trace = 
      new SeverityTraceSource( "AssignerRegularityNamesHelper", SourceLevels.Information ) ;

    /// <summary>
    /// Not every label is unique: AFL and AFL_FRONTPANEL are both "AFL". The static constructor
    /// marks such clashes as ambiguous in the reverse lookup.
    /// </summary>
    private static readonly Dictionary<AssignerRegularity, string> s_displayNameByKey =
      new Dictionary<AssignerRegularity, string>()
      {
        { AssignerRegularity.PRIRORA_REGULARITY_NONE,                   "Not Set"                 },
        { AssignerRegularity.PRIRORA_REGULARITY_STRIP_LIST,             "Strip"                   },
        { AssignerRegularity.PRIRORA_REGULARITY_FADER_TILE_LIST,        "Fader Tile"              },
        { AssignerRegularity.PRIRORA_REGULARITY_CONTROL_SURFACE,        "Control Surface"         },
        { AssignerRegularity.PRIRORA_REGULARITY_CONSOLE,                "Console"                 },
        { AssignerRegularity.PRIRORA_REGULARITY_CHANNEL_INPUT,          "Input Channel"           },   
        { AssignerRegularity.PRIRORA_REGULARITY_DRY_CHANNEL_INPUT,      "Dry Input Channel"       },
        { AssignerRegularity.PRIRORA_REGULARITY_CHANNEL_AUX,            "Aux"                     },
        { AssignerRegularity.PRIRORA_REGULARITY_DRY_CHANNEL_AUX,        "Dry Aux"                 },
        { AssignerRegularity.PRIRORA_REGULARITY_CHANNEL_STEM,           "Stem"                    },
        { AssignerRegularity.PRIRORA_REGULARITY_DRY_CHANNEL_STEM,       "Dry Stem"                },
        { AssignerRegularity.PRIRORA_REGULARITY_CHANNEL_MASTER,         "Master"                  },
        { AssignerRegularity.PRIRORA_REGULARITY_DRY_CHANNEL_MASTER,     "Dry Master"              },
        { AssignerRegularity.PRIRORA_REGULARITY_RACK_OBJECT,            "Rack Object"             },
        { AssignerRegularity.PRIRORA_REGULARITY_RACK_SLOT,              "Rack Slot"               },
        { AssignerRegularity.PRIRORA_REGULARITY_RACK,                   "Rack"                    },
        { AssignerRegularity.PRIRORA_REGULARITY_RACK_METER,             "Rack Meter"              },
        { AssignerRegularity.PRIRORA_REGULARITY_VCA,                    "VCA"                     },
        { AssignerRegularity.PRIRORA_REGULARITY_SOLO_BUS,               "Solo Bus"                },
        { AssignerRegularity.PRIRORA_REGULARITY_SOLO_CHANNEL,           "Solo Channel"            },
        { AssignerRegularity.PRIRORA_REGULARITY_MATRIX_CHANNEL,         "Matrix Channel"          },
        { AssignerRegularity.PRIRORA_REGULARITY_MATRIX,                 "Matrix"                  },
        { AssignerRegularity.PRIRORA_REGULARITY_TALKBACK_CHANNEL,       "Talkback Channel"        },
        { AssignerRegularity.PRIRORA_REGULARITY_TRACK_BUS,              "Track Bus"               },
        { AssignerRegularity.PRIRORA_REGULARITY_MIX_MINUS,              "Mix Minus"               },
        { AssignerRegularity.PRIRORA_REGULARITY_AFL,                    "AFL"                     },
        { AssignerRegularity.PRIRORA_REGULARITY_PFL,                    "PFL"                     },
        { AssignerRegularity.PRIRORA_REGULARITY_TONE_BUS,               "Tone Bus"                },
        { AssignerRegularity.PRIRORA_REGULARITY_IDENT_BUS,              "Ident Bus"               },
        { AssignerRegularity.PRIRORA_REGULARITY_AUTOMIX_GROUP,          "Auto Mix Group"          },
        { AssignerRegularity.PRIRORA_REGULARITY_CONTROL_SURFACE_LOCAL,  "Local Control Surface"   },
        { AssignerRegularity.PRIRORA_REGULARITY_CONTROL_SURFACE_REMOTE, "Remote Control Surface"  },
        { AssignerRegularity.PRIRORA_REGULARITY_DAW,                    "DAW"                     },
        { AssignerRegularity.PRIRORA_REGULARITY_DAW_CHANNEL,            "DAW Channel"             },
        { AssignerRegularity.PRIRORA_REGULARITY_TBGROUP,                "TB Group"                },
        { AssignerRegularity.PRIRORA_REGULARITY_OSCPath,                "OSC Path"                },
        { AssignerRegularity.PRIRORA_REGULARITY_MONITOR_SECTION,        "Monitor Section"         },
        { AssignerRegularity.PRIRORA_REGULARITY_STUDIO_MONITOR,         "Studio Monitor"          },
        { AssignerRegularity.PRIRORA_REGULARITY_PRIRORA12,                  "PRIRORA12"                   },
        { AssignerRegularity.PRIRORA_REGULARITY_ANALOGUE,               "Analogue"                },
        { AssignerRegularity.PRIRORA_REGULARITY_DIGITAL,                "Digital"                 },
        { AssignerRegularity.PRIRORA_REGULARITY_PLAYBACK,               "Playback"                },
        { AssignerRegularity.PRIRORA_REGULARITY_TALKBACK,               "Talkback"                },
        { AssignerRegularity.PRIRORA_REGULARITY_MONITOR_BUS,            "Monitor Bus"             },
        { AssignerRegularity.PRIRORA_REGULARITY_LINE,                   "Line"                    },
        { AssignerRegularity.PRIRORA_REGULARITY_HEADPHONE,              "Headphone"               },
        { AssignerRegularity.PRIRORA_REGULARITY_AFL_FRONTPANEL,         "AFL"                     },

        // OCP channel assigners
        { AssignerRegularity.PRIRORA_REGULARITY_CHANNEL_OCP_INPUT,      "OCP Input Channel"       },
        { AssignerRegularity.PRIRORA_REGULARITY_DRY_CHANNEL_OCP_INPUT,  "OCP Dry Input Channel"   },
        { AssignerRegularity.PRIRORA_REGULARITY_CHANNEL_OCP_AUX,        "OCP Aux"                 },
        { AssignerRegularity.PRIRORA_REGULARITY_DRY_CHANNEL_OCP_AUX,    "OCP Dry Aux"             },
        { AssignerRegularity.PRIRORA_REGULARITY_CHANNEL_OCP_STEM,       "OCP Stem"                },
        { AssignerRegularity.PRIRORA_REGULARITY_DRY_CHANNEL_OCP_STEM,   "OCP Dry Stem"            },
        { AssignerRegularity.PRIRORA_REGULARITY_CHANNEL_OCP_MASTER,     "OCP Master"              },
        { AssignerRegularity.PRIRORA_REGULARITY_DRY_CHANNEL_OCP_MASTER, "OCP Dry Master"          },
        { AssignerRegularity.PRIRORA_REGULARITY_SOLO_CHANNEL_OCP,       "OCP Solo Channel"        },
        { AssignerRegularity.PRIRORA_REGULARITY_MATRIX_CHANNEL_OCP,     "OCP Matrix Channel"      },
        { AssignerRegularity.PRIRORA_REGULARITY_TALKBACK_CHANNEL_OCP,   "OCP Talkback Channel"    },

        { AssignerRegularity.PRIRORA_REGULARITY_TRACK_BUS_OCP,          "OCP Track Bus"           },
        { AssignerRegularity.PRIRORA_REGULARITY_MIX_MINUS_OCP,          "OCP Mix Minus"           },
        { AssignerRegularity.PRIRORA_REGULARITY_AFL_OCP,                "OCP AFL"                 },
        { AssignerRegularity.PRIRORA_REGULARITY_PFL_OCP,                "OCP PFL"                 },
        { AssignerRegularity.PRIRORA_REGULARITY_TONE_BUS_OCP,           "OCP Tone Bus"            },
        { AssignerRegularity.PRIRORA_REGULARITY_IDENT_BUS_OCP,          "OCP Ident Bus"           },
      } ;

    /// <summary>
    /// Overrides only for the values that have a shorter name. All other values fall back to the
    /// full display name.
    /// </summary>
    private static readonly Dictionary<AssignerRegularity, string> s_shorterDisplayNameByKey =
      new Dictionary<AssignerRegularity, string>()
      {
        // Channel assigners, etc...
        { AssignerRegularity.PRIRORA_REGULARITY_CHANNEL_INPUT,          "Channel"                 },
        { AssignerRegularity.PRIRORA_REGULARITY_DRY_CHANNEL_INPUT,      "Dry Channel"             },
        { AssignerRegularity.PRIRORA_REGULARITY_SOLO_CHANNEL,           "Solo Chan"               },
        { AssignerRegularity.PRIRORA_REGULARITY_MATRIX_CHANNEL,         "Matrix Chan"             },
        { AssignerRegularity.PRIRORA_REGULARITY_TALKBACK_CHANNEL,       "Talkback Chan"           },

        { AssignerRegularity.PRIRORA_REGULARITY_DAW_CHANNEL,            "DAW Chan"                },

        { AssignerRegularity.PRIRORA_REGULARITY_CHANNEL_OCP_INPUT,      "OCP Channel"             },
        { AssignerRegularity.PRIRORA_REGULARITY_DRY_CHANNEL_OCP_INPUT,  "OCP Dry Channel"         },
        { AssignerRegularity.PRIRORA_REGULARITY_SOLO_CHANNEL_OCP,       "OCP Solo Chan"           },
        { AssignerRegularity.PRIRORA_REGULARITY_MATRIX_CHANNEL_OCP,     "OCP Matrix Chan"         },
        { AssignerRegularity.PRIRORA_REGULARITY_TALKBACK_CHANNEL_OCP,   "OCP Talkback Chan"       }
      } ;

    /// <summary>
    /// A null value marks a name shared by more than one value, so GetRegularity can tell an
    /// ambiguous name apart from a missing one.
    /// </summary>
    private static readonly Dictionary<string, AssignerRegularity?> s_regularityByDisplayName ;

    /// <summary>
    /// Builds the name-to-value lookup from both the full and the shorter names. Values for which
    /// AnyValidRegulars is false are left out.
    /// </summary>
    static AssignerRegularityNamesHelper()
    {
      Dictionary<string, AssignerRegularity?> regularityByDisplayName = new Dictionary<string, AssignerRegularity?>() ;

      foreach ( AssignerRegularity regularity in (AssignerRegularity[])Enum.GetValues(typeof( AssignerRegularity )) )
      {
        if ( regularity.AnyValidRegulars() )
        {
          string displayName = regularity.FullDisplayName() ;

          // On a clash the entry becomes null rather than keeping the first value. Any further
          // value with the same name keeps it null.
          if ( regularityByDisplayName.ContainsKey( displayName ) )
          {
            regularityByDisplayName[displayName] = null ;
            string msg = "AssignerRegularityNamesHelper duplicate name " + displayName +
                         " when building reverse lookup" ;

            // A clash fails an assertion only on the live and broadcast families. On other
            // platforms it is just traced.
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

          // The shorter name is added only when it differs from the full name. This avoids
          // reporting a value as clashing with itself.
          if ( shorterDisplayName != displayName )
          {
            if ( regularityByDisplayName.ContainsKey( shorterDisplayName ) )
            {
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

      // Assigned only after the lookup is complete, so the static field never holds a partly built
      // lookup.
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
      if ( ! s_displayNameByKey.ContainsKey( regularity ) )
      {
        return regularity.ToString() ;
      }

      return s_displayNameByKey[regularity] ;
    }

    /// <summary>
    /// Falls back to FullDisplayName, and in turn to the enum name, so this method never returns
    /// null.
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
    /// Intended only for the live and broadcast families. Elsewhere it asserts, but the lookup
    /// still runs. A name that is not found gives NONE. An ambiguous name asserts and then also
    /// gives NONE, through GetValueOrDefault on the null entry.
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
        retVal = AssignerRegularity.PRIRORA_REGULARITY_NONE ;
      }

      return retVal.GetValueOrDefault() ;
    }
  }
}
