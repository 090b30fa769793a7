/*
 * Converts sync sources to short display strings and back through two dictionaries; the reverse
 * one is built from the forward one when the class initialises. HasInputs returns true for a fixed
 * set of five sources.
 */
using System.Collections.Generic;
using System.Linq;

using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils.DisplayStrings
{
    public static class SyncSourceHelpers
    {
        /// <summary>
        /// Display strings must stay unique, because the reverse table is built with ToDictionary,
        /// which throws on a repeated key. Sources missing from this table display as an empty
        /// string.
        /// </summary>
        private static readonly Dictionary<SyncSource, string> s_displayStringBySyncSource =
            new Dictionary<SyncSource, string>
            {
                { SyncSource.Internal     , "Int"         },
                { SyncSource.Word         , "Word"        },
                { SyncSource.Aes          , "AES"         },
                { SyncSource.VideoPal          , "PAL"         },
                { SyncSource.VideoNtsc         , "NTSC"        },
                { SyncSource.Madi         , "MADI"        },
                { SyncSource.Ocp          , "OCP"         },
                { SyncSource.Blacklight   , "BLII/X-Light"},
                { SyncSource.Dante, "Dante Expander"},
                { SyncSource.MadiOnBlacklight     , "BLII MADI"   },
                { SyncSource.Video        , "Video"       },
                { SyncSource.Adat         , "ADAT"        },
            };

        /// <summary>
        /// Declaration order matters here: static fields initialise in textual order, so the
        /// forward table already exists when this runs.
        /// </summary>
        private static readonly Dictionary<string, SyncSource> s_syncSourceByDisplayString =
            s_displayStringBySyncSource.ToDictionary(pair => pair.Value, pair => pair.Key);

        public static string ToDisplayString(this SyncSource syncSource)
        {
            if (s_displayStringBySyncSource.ContainsKey(syncSource) == false)
            {
                return string.Empty;
            }

            return s_displayStringBySyncSource[syncSource];
        }

        /// <summary>
        /// Matching is exact and case-sensitive. On failure, result is set to Internal and false is
        /// returned, so callers must check the return before using result.
        /// </summary>
        public static bool ToSyncSource(this string displayString, out SyncSource result)
        {
            if (s_syncSourceByDisplayString.ContainsKey(displayString) == false)
            {
                result = SyncSource.Internal;
                return false;
            }

            result = s_syncSourceByDisplayString[displayString];
            return true;
        }

        public static bool HasInputs(this SyncSource syncSource)
        {
            switch (syncSource)
            {
                case SyncSource.Madi:
                case SyncSource.Ocp:
                case SyncSource.Blacklight:
                case SyncSource.MadiOnBlacklight:
                case SyncSource.Video:
                    return true;
            }

            return false;
        }
    }
}
