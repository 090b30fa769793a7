namespace PRIRORA.DawControl
{
    /// <summary>
    /// Keeps the connection with the DAW on one port alive: the handshake or heartbeat of the
    /// protocol. The protocol handler passes on what it receives for the connection.
    /// </summary>
    public abstract class DawControlProtocolConnectionManager
    {
        /// <summary>
        /// The interface that owns this manager and its protocol handler.
        /// </summary>
        public IDawControlInterface Controller { get; protected set; }

        /// <summary>
        /// Begins the handshake or heartbeat once the port is ready.
        /// </summary>
        public abstract void StartConnectionHandshaking();

        public abstract bool ShouldProcessHandshakeMessages { get; set; }

        /// <summary>
        /// A heartbeat from the DAW (HUI); protocols without one ignore it.
        /// </summary>
        public virtual void ReceivedActiveSense()
        {
        }

        /// <summary>
        /// A connection system exclusive message from the DAW (MCU); protocols without one ignore
        /// it.
        /// </summary>
        public virtual void ReceivedSysExConnectionMessage(byte[] data)
        {
        }
    }
}
