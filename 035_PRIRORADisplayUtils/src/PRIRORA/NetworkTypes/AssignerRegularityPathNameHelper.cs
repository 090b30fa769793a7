/*
 * Gives AssignerRegularity values path-name labels from two parallel tables, one long and one of
 * one or two letters. Dry channel types carry a leading asterisk: for example, PerDryAux is "*Aux"
 * in long form and "*a" in short form. Each lookup falls back to the enum's ToString() for values
 * its table lacks, so an unlisted value such as PerBay is labelled with its enum name in both
 * forms.
 */
using System.Collections.Generic ;

namespace PRIRORA.NetworkTypes
{
  public static class AssignerRegularityPathNameHelper
  {
    /// <summary>
    /// Keys must be unique, or the initializer throws during type initialization. The rack entries
    /// are listed so those values get their table label rather than the enum-name fallback.
    /// </summary>
    private static readonly Dictionary<AssignerRegularity, string> s_pathNameLabelsByKey =
      new Dictionary<AssignerRegularity, string>
      {
        // Channel assigners
        { AssignerRegularity.PerChan,       "Ch"        },
        { AssignerRegularity.PerDryChan,   "*Ch"       },
        { AssignerRegularity.PerAux,         "Aux"       },
        { AssignerRegularity.PerDryAux,     "*Aux"      },
        { AssignerRegularity.PerStem,        "Stem"      },
        { AssignerRegularity.PerDryStem,    "*Stem"     },
        { AssignerRegularity.PerMaster,      "Master"    },
        { AssignerRegularity.PerDryMaster,  "*Master"   },

        // Specific VCAs
        { AssignerRegularity.PerVca,                 "VCA"       },

        // Special channels (solo/TB/matrix etc.)
        { AssignerRegularity.PerSoloChan,        "Solo Channel"  },
        { AssignerRegularity.PerMatrixChan,      "Matrix"        },
        { AssignerRegularity.PerTalkbackChan,    "TB"            },

        // Off-console routing targets
        { AssignerRegularity.PerTrackBus,                  "Track Bus"  },
        { AssignerRegularity.PerMixMinus,                  "Mix Minus"  },
        { AssignerRegularity.PerAflBus,                        "AFL"        },
        { AssignerRegularity.PerPflBus,                        "PFL"        },
        { AssignerRegularity.PerToneBus,                   "Tone Bus"   },
        { AssignerRegularity.PerIdentBus,                  "Ident Bus"  },

        // Messages and other random things...
        { AssignerRegularity.PerOscControlPath,                    "OSC"        },

        // Rack
        { AssignerRegularity.PerRackObject,                ""           },
        { AssignerRegularity.PerDspRackObject,            ""           },
        { AssignerRegularity.PerRackSlot,                  ""           }
      } ;

    /// <summary>
    /// Covers the same keys as the long table. A value listed in only one of the two tables would
    /// get a table label in one form and its enum name in the other.
    /// </summary>
    private static readonly Dictionary<AssignerRegularity, string> s_pathNameShortLabelsByKey =
      new Dictionary<AssignerRegularity, string>
      {
        // Channel assigners
        { AssignerRegularity.PerChan,       "c"         },
        { AssignerRegularity.PerDryChan,   "*c"        },
        { AssignerRegularity.PerAux,         "a"         },
        { AssignerRegularity.PerDryAux,     "*a"        },
        { AssignerRegularity.PerStem,        "s"         },
        { AssignerRegularity.PerDryStem,    "*s"        },
        { AssignerRegularity.PerMaster,      "m"         },
        { AssignerRegularity.PerDryMaster,  "*m"        },

        // Specific VCAs
        { AssignerRegularity.PerVca,                 "v"         },

        // Special channels (solo/TB/matrix etc.)
        { AssignerRegularity.PerSoloChan,        "sc"        },
        { AssignerRegularity.PerMatrixChan,      "m"         },
        { AssignerRegularity.PerTalkbackChan,    "t"         },

        // Off-console routing targets
        { AssignerRegularity.PerTrackBus,           "tb"        },
        { AssignerRegularity.PerMixMinus,           "mm"        },
        { AssignerRegularity.PerAflBus,                 "af"        },
        { AssignerRegularity.PerPflBus,                 "pf"        },
        { AssignerRegularity.PerToneBus,            "tn"        },
        { AssignerRegularity.PerIdentBus,           "id"        },

        // Messages and other random things...
        { AssignerRegularity.PerOscControlPath,             "oc"        },

        // Rack
        { AssignerRegularity.PerRackObject,         ""          },
        { AssignerRegularity.PerDspRackObject,     ""          },
        { AssignerRegularity.PerRackSlot,           ""          }
      } ;

    /// <summary>
    /// Uses ContainsKey and then the indexer. Example: PerSoloChan gives "Solo Channel", while an
    /// unlisted value such as PerStrip gives its enum name.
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
    /// Same fallback as PathNameLabel, but against the short table: PerTrackBus gives "tb", and
    /// PerConsole gives its enum name.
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
