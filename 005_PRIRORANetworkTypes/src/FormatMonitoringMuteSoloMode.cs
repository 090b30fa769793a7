namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Selects Mute (0) or Solo (1) for format monitoring.
    /// </summary>
    public enum FormatMonitoringMuteSoloMode
    {
        Mute = 0,
        Solo = 1
    }
}
