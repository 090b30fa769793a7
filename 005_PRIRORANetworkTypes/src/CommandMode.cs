namespace PRIRORA.NetworkTypes
{
    /// <summary>
    ///     The command mode that is currently active
    /// </summary>
    public enum CommandMode
    {
        /// <summary>
        /// Idle is 0, the default when no command runs.
        /// </summary>
        Idle,
        BusyLoadingOrClearing,
        BusySaving,
        BusyShuttingDown
    }
}
