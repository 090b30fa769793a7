namespace PRIRORA.NetworkTypes
{
    public enum FileStorageCategory
    {
        /// <summary>
        /// Misc is 0, the default category.
        /// </summary>
        Misc,
        Panning,
        Formatting,
        Fader,
        Solo,
        BusRouting,
        Output,
        Monitor,
        // Used by 017: the default category parameters' names in other versions.
        Passive = Misc,
        RegularityFolder = Misc,
        // Used by 031: configuration settings.
        Config,
        // Used by 022
        GlobalStore = Misc,
        Console = Misc,
    }
}
