namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// How an application is connected to the network
    /// </summary>
    public enum AppNetworkMode
    {
        /// <summary>
        /// Running locally
        /// </summary>
        Local,

        /// <summary>
        /// Running remotely
        /// </summary>
        Remote,

        /// <summary>
        /// Running stand-alone
        /// </summary>
        StandAlone,
    }
}
