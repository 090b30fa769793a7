namespace PRIRORA.DawControl
{
    using System;

    #region Usings

    #endregion

    /// <summary>
    /// Handles a HUI controller including HUI controller connections.
    /// </summary>
    public class HuiInterface : IDawControlInterface, IDisposable
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the DAW protocol handler for the current controller protocol.
        /// </summary>
        public DawProtocolHandler DawProtocolHandler { get; set; }

        /// <summary>
        /// Gets or sets the DAW controller protocol connection manager.
        /// </summary>
        public DawControlProtocolConnectionManager DawControlProtocolConnectionManager { get; set; }

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="HuiInterface"/> class.
        /// </summary>
        /// <param name="isMaster">True if this is a Master HUI controller.</param>
        /// <param name="useHandshaking">
        /// True if this is a DAW plug-in controller and handshaking is to be used.
        /// </param>
        public HuiInterface(bool isMaster, bool useHandshaking)
        {
            // The protocol handler and the connection manager both receive this interface, so each
            // can reach the other through it.
            DawProtocolHandler = new HuiProtocolHandler(this, isMaster);
            // Handshake processing is turned on only when handshaking was requested.
            DawControlProtocolConnectionManager = new HuiConnectionManager(this) { ShouldProcessHandshakeMessages = useHandshaking };
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases the resources used by this DAW control interface.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Release unmanaged resources.</summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                (DawControlProtocolConnectionManager as IDisposable)?.Dispose();
            }
        }

        #endregion
    }
}
