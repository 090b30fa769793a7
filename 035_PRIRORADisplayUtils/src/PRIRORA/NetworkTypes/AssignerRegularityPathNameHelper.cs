using System.Collections.Generic ;

namespace PRIRORA.NetworkTypes
{
  /// <summary>
  /// Extension methods that map routing values to the labels used when building path names, with a
  /// long form and a short form.
  /// </summary>
  public static class AssignerRegularityPathNameHelper
  {
    /// <summary>
    /// Long path labels. Rack entries map to an empty string, so a rack element adds no label text.
    /// A leading asterisk marks the dry variant of a channel type.
    /// </summary>
    private static readonly Dictionary<AssignerRegularity, string> s_pathNameLabelsByKey =
      new Dictionary<AssignerRegularity, string>
      {
        // Channel assigners
        { AssignerRegularity.PRIRORA_REGULARITY_CHANNEL_INPUT,       "Ch"        },
        { AssignerRegularity.PRIRORA_REGULARITY_DRY_CHANNEL_INPUT,   "*Ch"       },
        { AssignerRegularity.PRIRORA_REGULARITY_CHANNEL_AUX,         "Aux"       },
        { AssignerRegularity.PRIRORA_REGULARITY_DRY_CHANNEL_AUX,     "*Aux"      },
        { AssignerRegularity.PRIRORA_REGULARITY_CHANNEL_STEM,        "Stem"      },
        { AssignerRegularity.PRIRORA_REGULARITY_DRY_CHANNEL_STEM,    "*Stem"     },
        { AssignerRegularity.PRIRORA_REGULARITY_CHANNEL_MASTER,      "Master"    },
        { AssignerRegularity.PRIRORA_REGULARITY_DRY_CHANNEL_MASTER,  "*Master"   },

        // Specific VCAs
        { AssignerRegularity.PRIRORA_REGULARITY_VCA,                 "VCA"       },

        // Special channels (solo/TB/matrix etc.)
        { AssignerRegularity.PRIRORA_REGULARITY_SOLO_CHANNEL,        "Solo Channel"  },
        { AssignerRegularity.PRIRORA_REGULARITY_MATRIX_CHANNEL,      "Matrix"        },
        { AssignerRegularity.PRIRORA_REGULARITY_TALKBACK_CHANNEL,    "TB"            },

        // Off-console routing targets
        { AssignerRegularity.PRIRORA_REGULARITY_TRACK_BUS,                  "Track Bus"  },
        { AssignerRegularity.PRIRORA_REGULARITY_MIX_MINUS,                  "Mix Minus"  },
        { AssignerRegularity.PRIRORA_REGULARITY_AFL,                        "AFL"        },
        { AssignerRegularity.PRIRORA_REGULARITY_PFL,                        "PFL"        },
        { AssignerRegularity.PRIRORA_REGULARITY_TONE_BUS,                   "Tone Bus"   },
        { AssignerRegularity.PRIRORA_REGULARITY_IDENT_BUS,                  "Ident Bus"  },

        // Messages and other random things...
        { AssignerRegularity.PRIRORA_REGULARITY_OSCPath,                    "OSC"        },

        // Rack
        { AssignerRegularity.PRIRORA_REGULARITY_RACK_OBJECT,                ""           },
        { AssignerRegularity.PRIRORA_REGULARITY_RACK_OBJECT_OCP,            ""           },
        { AssignerRegularity.PRIRORA_REGULARITY_RACK_SLOT,                  ""           }
      } ;

    /// <summary>
    /// Short path labels that parallel the long table. The short labels are not all unique:
    /// CHANNEL_MASTER and MATRIX_CHANNEL both map to "m", so a short label cannot be turned back
    /// into a single value.
    /// </summary>
    private static readonly Dictionary<AssignerRegularity, string> s_pathNameShortLabelsByKey =
      new Dictionary<AssignerRegularity, string>
      {
        // Channel assigners
        { AssignerRegularity.PRIRORA_REGULARITY_CHANNEL_INPUT,       "c"         },
        { AssignerRegularity.PRIRORA_REGULARITY_DRY_CHANNEL_INPUT,   "*c"        },
        { AssignerRegularity.PRIRORA_REGULARITY_CHANNEL_AUX,         "a"         },
        { AssignerRegularity.PRIRORA_REGULARITY_DRY_CHANNEL_AUX,     "*a"        },
        { AssignerRegularity.PRIRORA_REGULARITY_CHANNEL_STEM,        "s"         },
        { AssignerRegularity.PRIRORA_REGULARITY_DRY_CHANNEL_STEM,    "*s"        },
        { AssignerRegularity.PRIRORA_REGULARITY_CHANNEL_MASTER,      "m"         },
        { AssignerRegularity.PRIRORA_REGULARITY_DRY_CHANNEL_MASTER,  "*m"        },

        // Specific VCAs
        { AssignerRegularity.PRIRORA_REGULARITY_VCA,                 "v"         },

        // Special channels (solo/TB/matrix etc.)
        { AssignerRegularity.PRIRORA_REGULARITY_SOLO_CHANNEL,        "sc"        },
        { AssignerRegularity.PRIRORA_REGULARITY_MATRIX_CHANNEL,      "m"         },
        { AssignerRegularity.PRIRORA_REGULARITY_TALKBACK_CHANNEL,    "t"         },

        // Off-console routing targets
        { AssignerRegularity.PRIRORA_REGULARITY_TRACK_BUS,           "tb"        },
        { AssignerRegularity.PRIRORA_REGULARITY_MIX_MINUS,           "mm"        },
        { AssignerRegularity.PRIRORA_REGULARITY_AFL,                 "af"        },
        { AssignerRegularity.PRIRORA_REGULARITY_PFL,                 "pf"        },
        { AssignerRegularity.PRIRORA_REGULARITY_TONE_BUS,            "tn"        },
        { AssignerRegularity.PRIRORA_REGULARITY_IDENT_BUS,           "id"        },

        // Messages and other random things...
        { AssignerRegularity.PRIRORA_REGULARITY_OSCPath,             "oc"        },

        // Rack
        { AssignerRegularity.PRIRORA_REGULARITY_RACK_OBJECT,         ""          },
        { AssignerRegularity.PRIRORA_REGULARITY_RACK_OBJECT_OCP,     ""          },
        { AssignerRegularity.PRIRORA_REGULARITY_RACK_SLOT,           ""          }
      } ;

    /// <summary>
    /// Values missing from the table fall back to the enum name, so this method never returns null.
    /// A rack value still returns its empty string, because that entry is present.
    /// </summary>
    public static string PathNameLabel( this AssignerRegularity regularity )
    {
      if ( ! s_pathNameLabelsByKey.ContainsKey( regularity ) )
      {
        return regularity.ToString() ;
      }

      return s_pathNameLabelsByKey[regularity] ;
    }

    /// <summary>
    /// Uses the same fallback as PathNameLabel, but reads the short table.
    /// </summary>
    public static string PathNameShortLabel( this AssignerRegularity regularity )
    {
      if ( ! s_pathNameShortLabelsByKey.ContainsKey( regularity ) )
      {
        return regularity.ToString() ;
      }

      return s_pathNameShortLabelsByKey[regularity] ;
    }
  }
}
