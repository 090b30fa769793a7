/*
 * Catalogues the licensable features. Two tables give each feature a description and a starting
 * validity, and two lists choose which features the live and broadcast product families offer. The
 * family flags in Options pick the list, which is turned into a fresh dictionary by looking each
 * feature up in one of the tables. A separate flag enum for the first licence format is mapped to
 * the current enum in both directions through one dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Options;

namespace PRIRORA.NetworkTypes.LicenceManagerArgs
{
    // Common class for distinct licence features
    public sealed class LicenceFeatures
    {
        /// <summary>
        /// Members are numbered implicitly from 0, so appending keeps existing values, while
        /// inserting or reordering changes the number of every later member.
        /// </summary>
        public enum LicensedFeature
        {
            None,
            DynamicAutomation,
            ShureStageboxControl,
            BackupModeCapable,
            WindowsEmbeddedVersion10,

            // Live products
            L100PlusCapacity,
            L200PlusCapacity,
            L350PlusCapacity,
            L550PlusCapacity,
            RedNetMP8RStageboxControl,
            TProcessingPack1,
            TProcessingPack2,
            TProcessingPack3,
            TProcessingPack4,
            TProcessingPack5,
            ShureWirelessControl,
            PreviewModeCapable,
            AllowedDevicesList
        }

        /// <summary>
        /// Each member is a single bit; a combination of bits is not a key of the conversion table
        /// and converts to None.
        /// </summary>
        [Flags]
        public enum V1LicensedFeature
        {
            None = 0x00,
            DynamicAutomation = 0x01,
            ShureStageboxControl = 0x02,
            BackupModeCapable = 0x04,
            WindowsEmbeddedVersion10 = 0x08
        }

        /// <summary>
        /// Every family list is looked up in this table, so a feature added to a list without an
        /// entry here makes the list methods throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<LicensedFeature, string> s_allLicensableFeaturesDescription = new Dictionary<LicensedFeature, string>
        {
            {LicensedFeature.DynamicAutomation, "Dynamic Automation"},
            {LicensedFeature.ShureStageboxControl, "Shure Stagebox Control"},
            {LicensedFeature.BackupModeCapable, "Backup Mode Capable"},
            {LicensedFeature.WindowsEmbeddedVersion10, "Embedded OS Licence"},

            // Live products
            {LicensedFeature.L100PlusCapacity, "L100 Plus"},
            {LicensedFeature.L200PlusCapacity, "L200 Plus"},
            {LicensedFeature.L350PlusCapacity, "L350 Plus"},
            {LicensedFeature.L550PlusCapacity, "L550 Plus"},
            {LicensedFeature.RedNetMP8RStageboxControl, "RedNet Stagebox Control"},
            {LicensedFeature.TProcessingPack1, "Processing Pack 1 - 140"},
            {LicensedFeature.TProcessingPack2, "Processing Pack 2 - 256"},
            {LicensedFeature.TProcessingPack3, "Processing Pack 3 - 420"},
            {LicensedFeature.TProcessingPack4, "Processing Pack 4 - 600"},
            {LicensedFeature.TProcessingPack5, "Processing Pack 5 - 800"},
            {LicensedFeature.ShureWirelessControl, "Shure Wireless Control"},
            {LicensedFeature.PreviewModeCapable, "Preview Mode Capable"},
            {LicensedFeature.AllowedDevicesList, "Allowed Devices List"}
        };

        /// <summary>
        /// Every feature starts as not valid, and the same rule about matching entries applies
        /// here.
        /// </summary>
        private static readonly Dictionary<LicensedFeature, bool> s_allLicensableFeaturesInitialValidity = new Dictionary<LicensedFeature, bool>
        {
            {LicensedFeature.DynamicAutomation, false},
            {LicensedFeature.ShureStageboxControl, false},
            {LicensedFeature.BackupModeCapable, false},
            {LicensedFeature.WindowsEmbeddedVersion10, false},

            // Live products
            {LicensedFeature.L100PlusCapacity, false},
            {LicensedFeature.L200PlusCapacity, false},
            {LicensedFeature.L350PlusCapacity, false},
            {LicensedFeature.L550PlusCapacity, false},
            {LicensedFeature.RedNetMP8RStageboxControl, false},
            {LicensedFeature.TProcessingPack1, false},
            {LicensedFeature.TProcessingPack2, false},
            {LicensedFeature.TProcessingPack3, false},
            {LicensedFeature.TProcessingPack4, false},
            {LicensedFeature.TProcessingPack5, false},
            {LicensedFeature.ShureWirelessControl, false},
            {LicensedFeature.PreviewModeCapable, false},
            {LicensedFeature.AllowedDevicesList, false}
        };
        /// <summary>
        /// ToDictionary throws on a repeated key, so neither list may contain a feature twice;
        /// three features appear in both lists.
        /// </summary>
        private static readonly List<LicensedFeature> s_liveLicensedFeatures = new List<LicensedFeature>()
        {
            LicensedFeature.ShureStageboxControl,

            // Live products
            LicensedFeature.L100PlusCapacity,
            LicensedFeature.L200PlusCapacity,
            LicensedFeature.L350PlusCapacity,
            LicensedFeature.L550PlusCapacity,
            LicensedFeature.ShureWirelessControl,
            LicensedFeature.PreviewModeCapable,
            LicensedFeature.AllowedDevicesList,
        };

        /// <summary>
        /// The processing packs and the operating system licence appear only here, while the
        /// capacity tiers and the allowed devices list appear only in the live list.
        /// </summary>
        private static readonly List<LicensedFeature> s_broadcastLicensedFeatures = new List<LicensedFeature>()
        {
            LicensedFeature.DynamicAutomation,
            LicensedFeature.ShureStageboxControl,
            LicensedFeature.BackupModeCapable,
            LicensedFeature.WindowsEmbeddedVersion10,
            LicensedFeature.RedNetMP8RStageboxControl,
            LicensedFeature.TProcessingPack1,
            LicensedFeature.TProcessingPack2,
            LicensedFeature.TProcessingPack3,
            LicensedFeature.TProcessingPack4,
            LicensedFeature.TProcessingPack5,
            LicensedFeature.ShureWirelessControl,
            LicensedFeature.PreviewModeCapable
        };

        /// <summary>
        /// The mapping is one-to-one, so GetV1LicensedFeatureFromV2Feature can search it by value;
        /// only these five current features have a first-format equivalent.
        /// </summary>
        private static readonly IDictionary<V1LicensedFeature, LicensedFeature> s_v1ToV2FeatureEquivalents = new Dictionary<V1LicensedFeature, LicensedFeature>
        {
            {V1LicensedFeature.None, LicensedFeature.None},
            {V1LicensedFeature.DynamicAutomation, LicensedFeature.DynamicAutomation},
            {V1LicensedFeature.ShureStageboxControl, LicensedFeature.ShureStageboxControl},
            {V1LicensedFeature.BackupModeCapable, LicensedFeature.BackupModeCapable},
            {V1LicensedFeature.WindowsEmbeddedVersion10, LicensedFeature.WindowsEmbeddedVersion10}
        };

        public static IReadOnlyDictionary<LicensedFeature, string> GetProductFeatureList()
        {
            // The live family is checked first; with neither family set the result is empty.
            if (Options.Options.IsLiveFamily)
            {
                return GetLiveProductFeatureList();
            }

            if (Options.Options.IsBroadcastFamily)
            {
                return GetBroadcastProductFeatureList();
            }

            return new Dictionary<LicensedFeature, string>();
        }

        public static IReadOnlyDictionary<LicensedFeature, string> GetBroadcastProductFeatureList()
        {
            // Builds a new dictionary on every call, so changes to the result do not touch the
            // static tables.
            return s_broadcastLicensedFeatures.ToDictionary(broadcastLicensedFeature => broadcastLicensedFeature, broadcastLicensedFeature => s_allLicensableFeaturesDescription[broadcastLicensedFeature]);
        }

        public static IReadOnlyDictionary<LicensedFeature, string> GetLiveProductFeatureList()
        {
            return s_liveLicensedFeatures.ToDictionary(liveLicensedFeature => liveLicensedFeature, liveLicensedFeature => s_allLicensableFeaturesDescription[liveLicensedFeature]);
        }

        /// <summary>
        /// Uses the same family order as GetProductFeatureList, but the values come from the
        /// validity table, so every entry starts false.
        /// </summary>
        public static IReadOnlyDictionary<LicensedFeature, bool> GetLicensableFeatures()
        {
            if (Options.Options.IsLiveFamily)
            {
                return s_liveLicensedFeatures.ToDictionary(liveLicensedFeature => liveLicensedFeature, liveLicensedFeature => s_allLicensableFeaturesInitialValidity[liveLicensedFeature]);
            }

            if (Options.Options.IsBroadcastFamily)
            {
                return s_broadcastLicensedFeatures.ToDictionary(broadcastLicensedFeature => broadcastLicensedFeature, broadcastLicensedFeature => s_allLicensableFeaturesInitialValidity[broadcastLicensedFeature]);
            }

            return new Dictionary<LicensedFeature, bool>();
        }

        public static LicensedFeature ConvertV1Feature(V1LicensedFeature v1Feature)
        {
            // Example: DynamicAutomation | BackupModeCapable (0x05) is not a key, so it gives
            // None, as does any undefined value.
            if (!s_v1ToV2FeatureEquivalents.TryGetValue(v1Feature, out var v2Feature))
            {
                return LicensedFeature.None;
            }

            return v2Feature;
        }

        public static V1LicensedFeature GetV1LicensedFeatureFromV2Feature(LicensedFeature v2Feature)
        {
            // Searches the table by value; TProcessingPack1, for instance, has no match, so
            // DefaultIfEmpty supplies None.
            return s_v1ToV2FeatureEquivalents.Where(v1ToV2FeatureEquivalent => v1ToV2FeatureEquivalent.Value == v2Feature).Select(v1ToV2FeatureEquivalent => v1ToV2FeatureEquivalent.Key)
                .DefaultIfEmpty(V1LicensedFeature.None).FirstOrDefault();
        }
    }

    public static class LicensedFeatureExtension
    {
        public static bool IsOperatingSystemLicence(this LicenceFeatures.LicensedFeature feature)
        {
            // Only the embedded-system entry counts as an operating system licence.
            return feature == LicenceFeatures.LicensedFeature.WindowsEmbeddedVersion10;
        }
    }
}
