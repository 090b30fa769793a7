namespace PRIRORA.TalbeVik
{
    /// <summary> The software platform. May be useful, may go away. </summary>
    public enum SoftwarePlatform
    {
        /// <summary>
        /// Unset is first, so it is the default value of the enum.
        /// </summary>
        Unset,
        Windows,
        WindowsEmbedded,
        MacOS,
        Linux,
        Test,
        // Used by 036
        /// <summary> The DAW computer's build of the DAW-side functions (036 DawControlSharedFunctions); never this console's. </summary>
        Daw
    }

    /// <summary>
    /// Macos versions. Added to as required.
    /// </summary>
    public enum MacOsVersion
    {
        /// <summary>
        /// Unset is first and is the default; Unknown is a separate value.
        /// </summary>
        Unset,
        Unknown,
        HighSierra,
        Mojave,
        Catalina,
        BigSur,
        Monterey
    }
}
