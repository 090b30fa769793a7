namespace PRIRORA.TalbeVik
{
    /// <summary> The software platform. May be useful, may go away. </summary>
    public enum SoftwarePlatform
    {
        Unset,
        Windows,
        WindowsEmbedded,
        MacOS,
        Linux,
        Test
    }

    /// <summary>
    /// Macos versions. Added to as required.
    /// </summary>
    public enum MacOsVersion
    {
        Unset,
        Unknown,
        HighSierra,
        Mojave,
        Catalina,
        BigSur,
        Monterey
    }
}
