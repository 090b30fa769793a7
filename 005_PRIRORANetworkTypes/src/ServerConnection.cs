namespace PRIRORA.NetworkTypes
{
  /// <summary>
  /// Commands sent to a server connection
  /// </summary>
  public enum ServerConnectionCommand
  {
    /// <summary>
    /// Explicit values fix the command numbers sent to a connection.
    /// </summary>
    Disconnect = 0,
    Connect = 1,
    UpdateSurfaceId = 2
  }

  /// <summary>
  /// State of a connection to a server
  /// </summary>
  public enum ServerConnectionStatus
  {
    /// <summary>
    /// Zero is Disconnected, so an unset status is not connected.
    /// </summary>
    Disconnected = 0,
    InvalidOrError = 1,
    ConnectedNegotiating = 2,
    ConnectedSuccessfully = 3,
    ConnectedRequiresPassword = 4,
    Full = 5,
    RejectedConnection = 6,
    IncompatibleVersions = 7,
    DoesNotRecogniseUs = 8
  }

  /// <summary>
  /// Commands controlling connectivity to local or remote servers
  /// </summary>
  public enum ServerConnectivityCommand
  {
    /// <summary>
    /// Explicit values; zero disconnects.
    /// </summary>
    Disconnect = 0,
    ConnectToRemote = 1,
    ConnectToLocal = 2,
    ClearOfflineServer = 3,
    SetRemotePassword = 4
  }

  /// <summary>
  /// Whether a server has been discovered on the network
  /// </summary>
  public enum ServerDiscoveryStatus
  {
    /// <summary>
    /// Offline at zero, so undiscovered is the default.
    /// </summary>
    Offline = 0,
    Discovered = 1
  }
}
