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
        Monitor
    }
}
