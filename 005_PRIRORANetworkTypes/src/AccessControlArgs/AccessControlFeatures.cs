using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.AccessControlArgs
{
    /// <summary>
    /// All the Constants and lists used for the access control levels.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Maintainability Rules Allowed.")]
    [SuppressMessage("ReSharper", "InconsistentNaming", Justification = "Naming convention don't follow the C# standards")]
    public sealed class AccessControlFeatures
    {
        /// <summary>
        /// The name of the admin access control level
        /// </summary>
        public const string Admin = "Admin";

        /// <summary>
        /// The name of the default access control level
        /// </summary>
        public const string Default = "Default";

        /// <summary>
        /// The name of the Senior Operator access control level
        /// </summary>
        public const string SeniorOperator = "Senior Operator";

        /// <summary>
        /// The name of the Operator access control level
        /// </summary>
        public const string Operator = "Operator";

        /// <summary>
        /// This is the system defined unique identifier for the Admin access control level
        /// </summary>
        public static Guid AdminId { get; } = new Guid("{ 0xbea1966b, 0x158f, 0x479d, { 0xa4, 0x3b, 0xdb, 0x8d, 0x35, 0x91, 0xe1, 0x17 } }");

        /// <summary>
        /// This is the system defined unique identifier for the Default access control level
        /// </summary>
        public static Guid DefaultId { get; } = new Guid("{ 0xfe36f32d, 0x98be, 0x4141, { 0x8f, 0xef, 0xcc, 0x66, 0x49, 0x1, 0xbd, 0xde } }");

        /// <summary>
        /// The string name of all features
        /// </summary>
        private static readonly IDictionary<AccessControlledFeature, string> s_allAccessControllableFeatures =
            new Dictionary<AccessControlledFeature, string>
            {
                {AccessControlledFeature.ConfigLoadExport, "Config Import/Export"},
                {AccessControlledFeature.ConsoleConfiguration, "Console Configuration"},
                {AccessControlledFeature.EventManager, "Event Manager"},
                {AccessControlledFeature.IoManagement, "IO Management"},
                {AccessControlledFeature.IoSetup, "IO Setup"},
                {AccessControlledFeature.LoadWithoutExternalRoutes, "Load Without External Routes"},
                {AccessControlledFeature.LoadWithOwnershipOverride, "Load With Ownership Override"},
                {AccessControlledFeature.MeterBridgeConfig, "Meter Bridge Config"},
                {AccessControlledFeature.MonitorSetup, "Monitoring"},
                {AccessControlledFeature.OptionsDanteDomainManagerConfig, "Options - Dante Domain Manager Config"},
                {AccessControlledFeature.OptionsDormantSurfaceModeConfig, "Options - Dormant Surface Mode Config"},
                {AccessControlledFeature.OptionsHcCardConfig, "Options - HC Card Config"},
                {AccessControlledFeature.OptionsNetworkIpSetup, "Service - Network IP Setup"},
                {AccessControlledFeature.OptionsPa, "Options - PA"},
                {AccessControlledFeature.PatchRouting, "Patch Manager"},
                {AccessControlledFeature.PowerOff, "Power Off"},
                {AccessControlledFeature.RemoteWithoutDiscoverySettings, "Options - Remote without discovery settings"},
                {AccessControlledFeature.RoutingAccess, "Routing Access"},
                {AccessControlledFeature.RoutingPhysicalView, "Routing Physical View"},
                {AccessControlledFeature.ServicePages, "Service Pages"},
                {AccessControlledFeature.SystemTime, "System Time Update"},
                {AccessControlledFeature.SystemModelId, "System - Console Model"},
                {AccessControlledFeature.SystemSampleRate, "System - Sample Rate"},
                {AccessControlledFeature.TemplateManagerMode, "Template Manager Mode"},
                {AccessControlledFeature.EventFileManager, "Event File Manager"}
            };

        /// <summary>
        /// Hardcoded order of features to be displayed in the Access Control List tables
        /// </summary>
        private static readonly AccessControlledFeature[] s_featureOrder =
        {
            AccessControlledFeature.TemplateManagerMode,
            AccessControlledFeature.RoutingPhysicalView,
            AccessControlledFeature.RoutingAccess,
            AccessControlledFeature.SystemTime,
            AccessControlledFeature.OptionsNetworkIpSetup,
            AccessControlledFeature.RemoteWithoutDiscoverySettings,
            AccessControlledFeature.OptionsDormantSurfaceModeConfig,
            AccessControlledFeature.OptionsHcCardConfig,
            AccessControlledFeature.ConsoleConfiguration,
            AccessControlledFeature.IoSetup,
            AccessControlledFeature.IoManagement,
            AccessControlledFeature.ConfigLoadExport,
            AccessControlledFeature.OptionsPa,
            AccessControlledFeature.ServicePages,
            AccessControlledFeature.PowerOff,
            AccessControlledFeature.EventManager,
            AccessControlledFeature.EventFileManager,
            AccessControlledFeature.MeterBridgeConfig,
            AccessControlledFeature.MonitorSetup,
            AccessControlledFeature.LoadWithoutExternalRoutes,
            AccessControlledFeature.LoadWithOwnershipOverride,
            AccessControlledFeature.PatchRouting,
            AccessControlledFeature.OptionsDanteDomainManagerConfig,
            AccessControlledFeature.SystemModelId,
            AccessControlledFeature.SystemSampleRate
        };

        /// <summary>
        /// The dictionary of feature levels for the Senior Operator access control level
        /// </summary>
        private static readonly Dictionary<AccessControlledFeature, bool> s_seniorOperatorLevelFeatures =
            new Dictionary<AccessControlledFeature, bool>()
            {
                {AccessControlledFeature.TemplateManagerMode, false},
                {AccessControlledFeature.RoutingPhysicalView, false},
                {AccessControlledFeature.RoutingAccess, true},
                {AccessControlledFeature.SystemTime, false},
                {AccessControlledFeature.OptionsNetworkIpSetup, false},
                {AccessControlledFeature.RemoteWithoutDiscoverySettings, false},
                {AccessControlledFeature.OptionsDormantSurfaceModeConfig, false},
                {AccessControlledFeature.ConsoleConfiguration, true},
                {AccessControlledFeature.IoManagement, false},
                {AccessControlledFeature.ConfigLoadExport, false},
                {AccessControlledFeature.OptionsPa, false},
                {AccessControlledFeature.ServicePages, false},
                {AccessControlledFeature.EventManager, false},
                {AccessControlledFeature.EventFileManager, false},
                {AccessControlledFeature.MeterBridgeConfig, false},
                {AccessControlledFeature.MonitorSetup, false},
                {AccessControlledFeature.LoadWithoutExternalRoutes, true},
                {AccessControlledFeature.LoadWithOwnershipOverride, true},
                {AccessControlledFeature.PatchRouting, false},
                {AccessControlledFeature.OptionsDanteDomainManagerConfig, false},
                {AccessControlledFeature.IoSetup, false},
                {AccessControlledFeature.PowerOff, false},
                {AccessControlledFeature.OptionsHcCardConfig, false},
                {AccessControlledFeature.SystemModelId, false},
                {AccessControlledFeature.SystemSampleRate, false}
            };

        /// <summary>
        /// The dictionary with every feature disabled
        /// </summary>
        private static readonly Dictionary<AccessControlledFeature, bool> s_allAccessControlFeaturesDisabled = new Dictionary<AccessControlledFeature, bool>();

        /// <summary>
        /// The dictionary of feature levels for the Admin access control level
        /// </summary>
        private static readonly Dictionary<AccessControlledFeature, bool> s_adminLevelFeatures = new Dictionary<AccessControlledFeature, bool>();

        /// <summary>
        /// The dictionary of feature levels for the Default access control level
        /// </summary>
        private static readonly Dictionary<AccessControlledFeature, bool> s_defaultLevelFeatures;

        /// <summary>
        /// The dictionary of feature levels for the Operator access control level
        /// </summary>
        private static readonly Dictionary<AccessControlledFeature, bool> s_operatorLevelFeatures;

        /// <summary>
        /// Every enum value is added, so the admin and all-disabled tables cover features that have
        /// no display name or no place in the display order.
        /// </summary>
        static AccessControlFeatures()
        {
            foreach (var element in Enum.GetValues(typeof(AccessControlledFeature)))
            {
                // Add throws if one enum value appears twice, which two names sharing one number
                // would cause.
                s_allAccessControlFeaturesDisabled.Add((AccessControlledFeature)element, false);
                s_adminLevelFeatures.Add((AccessControlledFeature)element, true);
            }

            // Default shares the admin instance, so a change made through one is seen through the
            // other.
            s_defaultLevelFeatures = s_adminLevelFeatures;
            // Operator shares the all-disabled instance, which is also returned for unknown names
            // and by AllAccessLevelFeatures.
            s_operatorLevelFeatures = s_allAccessControlFeaturesDisabled;
        }

        /// <summary>
        /// Parameterless constructor
        /// </summary>
        public AccessControlFeatures()
        {
        }

        /// <summary>
        /// Takes an access level name, this is not the user defined name, but rather the unique name,
        /// and returns the feature collection for it.
        /// </summary>
        public static IDictionary<AccessControlledFeature, bool> GetAccessLevelFeatures(string accessName)
        {
            // The match uses the fixed level names, with case; any other name, null included, gets
            // every feature disabled.
            switch (accessName)
            {
                case Admin:
                    // The shared static table is returned, not a copy, so a caller that writes to
                    // it changes the result for every later caller.
                    return s_adminLevelFeatures;
                case Default:
                    return s_defaultLevelFeatures;
                case SeniorOperator:
                    return s_seniorOperatorLevelFeatures;
                case Operator:
                    return s_operatorLevelFeatures;
                default:
                    return s_allAccessControlFeaturesDisabled;
            }
        }

        /// <summary>
        /// Returns a dictionary of all the AccessLevelFeatures. Used by the ACL screen
        /// to initialize the collection per AccessLevelDescriptor
        /// </summary>
        public static IDictionary<AccessControlledFeature, bool> AllAccessLevelFeatures => s_allAccessControlFeaturesDisabled;

        /// <summary>
        /// This method is for use only when pairing apps. It returns each access controlled
        /// feature and it corresponding string display name.
        /// </summary>
        public static IDictionary<AccessControlledFeature, string> GetProductFeatureList()
        {
            // Each feature in the display order must have a display name, or the lookup throws;
            // features left out of that order are never listed.
            return s_featureOrder.ToDictionary(feature => feature, feature => s_allAccessControllableFeatures[feature]);
        }

        /// <summary>
        /// This method takes a feature string and returns the equivalent AccessControlledFeature
        /// for iteration/comparison purposes.
        /// </summary>
        public static bool GetAccessControlledFeature(string feature, out AccessControlledFeature accessControlledFeature)
        {
            // The out value is only meaningful when true is returned; on false it holds this
            // placeholder.
            accessControlledFeature = AccessControlledFeature.ConfigLoadExport;

            // A new dictionary is built on every call, so this search costs a build plus a linear
            // scan.
            foreach (KeyValuePair<AccessControlledFeature, string> item in GetProductFeatureList())
            {
                // Comparison is ordinal and case-sensitive; a null argument never matches.
                if (item.Value.Equals(feature, StringComparison.Ordinal))
                {
                    accessControlledFeature = item.Key;
                    return true;
                }
            }

            return false;
        }
    }
}
