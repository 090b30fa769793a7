namespace PRIRORA.NetworkTypes
{
    /// <summary>
    ///     Progress through the logging-in phase of contact with a remote device.
    /// </summary>
    public enum ClientConnectionStatus
    {
        /// <summary>
        /// UnSet is 0, so a fresh status is never taken for a real login phase.
        /// </summary>
        UnSet,
        JoinedAwaitingPassword,
        AwaitingAuthorisation,
        ConnectedOk,
        Faulted,
        Disconnected
    }
}
