/*
 * Lists the features that access-control arguments refer to, one member per feature. Each member
 * has an XmlEnumAttribute, so XmlSerializer writes and reads the given Name string instead of the
 * member name. Values run from 0 for TemplateManagerMode up by one in declaration order, ending at
 * 24 for EventFileManager. Inserting a member shifts every later number, which matters wherever
 * the value is stored as an integer but not in XML, which goes by name.
 */
using System.Xml.Serialization;

namespace PRIRORA.NetworkTypes.AccessControlArgs
{
    public enum AccessControlledFeature
    {
        [XmlEnum(Name = "TemplateManagerMode")]
        TemplateManagerMode = 0,
        [XmlEnum(Name = "RoutingPhysicalView")]
        RoutingPhysicalView,
        [XmlEnum(Name = "RoutingAccess")]
        RoutingAccess,
        [XmlEnum(Name = "SystemTime")]
        SystemTime,
        [XmlEnum(Name = "OptionsNetworkIpSetup")]
        OptionsNetworkIpSetup,
        [XmlEnum(Name = "RemoteWithoutDiscoverySettings")]
        RemoteWithoutDiscoverySettings,
        [XmlEnum(Name = "ConsoleConfiguration")]
        ConsoleConfiguration,
        [XmlEnum(Name = "IoManagement")]
        IoManagement,
        [XmlEnum(Name = "ConfigLoadExport")]
        ConfigLoadExport,
        [XmlEnum(Name = "OptionsPa")]
        OptionsPa,
        [XmlEnum(Name = "ServicePages")]
        ServicePages,
        [XmlEnum(Name = "EventManager")]
        EventManager,
        [XmlEnum(Name = "MeterBridgeConfig")]
        MeterBridgeConfig,
        [XmlEnum(Name = "MonitorSetup")]
        MonitorSetup,
        [XmlEnum(Name = "LoadWithoutExternalRoutes")]
        LoadWithoutExternalRoutes,
        /// <summary>
        /// PatchRouting is written to XML as "LoadRecallableRouting". Renaming the member leaves
        /// stored XML readable, but changing this Name string stops XmlSerializer from reading
        /// documents that hold the old text.
        /// </summary>
        [XmlEnum(Name = "LoadRecallableRouting")]
        PatchRouting,
        [XmlEnum(Name = "OptionsDormantSurfaceModeConfig")]
        OptionsDormantSurfaceModeConfig,
        [XmlEnum(Name = "OptionsDanteDomainManagerConfig")]
        OptionsDanteDomainManagerConfig,
        [XmlEnum(Name = "LoadWithOwnershipOverride")]
        LoadWithOwnershipOverride,
        [XmlEnum(Name = "IoSetup")]
        IoSetup,
        [XmlEnum(Name = "PowerOff")]
        PowerOff,
        [XmlEnum(Name = "OptionsHcCardConfig")]
        OptionsHcCardConfig,
        [XmlEnum(Name = "SystemSampleRate")]
        SystemSampleRate,
        [XmlEnum(Name = "SystemModelId")]
        SystemModelId,
        [XmlEnum(Name = "EventFileManager")]
        EventFileManager,
    }
}
