namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Sorts stored settings into eight categories numbered 0 to 7 by position, with many aliases
    /// sharing those numbers.
    /// </summary>
    public enum FileStorageCategory
    {
        /// <summary>
        /// Misc is 0 and the default, and Unknown, NoCategory and the other general aliases share
        /// it, so ToString on 0 may return any of them; AltOutput and FunctionFactoryDefault share
        /// Output's 6.
        /// </summary>
        Misc,
        Panning,
        Formatting,
        Fader,
        Solo,
        BusRouting,
        Output,
        Monitor,

        // Names the later parts (013 to 041) use. Each is the written category of the kind of
        // setting it stores; general-purpose names are Misc.

        AltOutput = Output,
        FunctionFactoryDefault = Output,
        FunctionMmixDefault = Output,
        FollowMainMix = Monitor,
        MonitorEnBoard = Monitor,
        MonoOutputState = Formatting,
        NormalControl = Formatting,
        Standard = Solo,
        Routing = BusRouting,
        FunctionDefault = Misc,
        CentreSection = Misc,
        NoCategory = Misc,
        OnDemand = Misc,
        ConfigFile = Misc,
        Settings = Misc,
        StateClassSpecific = Misc,
        SettingsNotInherited = Misc,
        Passive = Misc,
        NotInFile = Misc,
        Config = Misc,
        MementoFileDppArea = Misc,
        User = Misc,
        NotUserEditable = Misc,
        PerUser = Misc,
        Unknown = Misc,
        GlobalStore = Misc,
        Console = Misc,
        RegularityFolder = Misc,
        StateGeneric = Misc,
    }
}
