namespace PRIRORA.TalbeVik
{
    /// <summary> Tempest hardware platform. </summary>
    public enum HardwarePlatform
    {
        /// <summary>
        /// Unset is first, so it is the default value of the enum.
        /// </summary>
        Unset,
        TempestConsole,
        TempestMeterBridge,
        PC
    }
}
