namespace PRIRORA.DawControl
{
    /// <summary>
    /// Port channels with a fixed use.
    /// </summary>
    public static class DawControlChannel
    {
        /// <summary>
        /// The connection handshake belongs to the port, not to a strip; it is sent as channel 0.
        /// </summary>
        public const int Handshaking = 0;
    }
}
