namespace PRIRORA.NetworkTypes
{
    /// <summary>
    ///     Commands that are issued by the configuration manager to guide/control the connection process.
    /// </summary>
    public enum ClientConnectionCommand
    {
        /// <summary>
        /// None is 0, the default when no command has been issued.
        /// </summary>
        None,
        Disconnect,
        Accept
    }
}
