using ProtoBuf;

namespace PRIRORA.NetworkTypes.TabletBridge
{
    public enum TabletConnectionCommand
    {
        /// <summary>
        /// Values are explicit so that reordering members keeps their numbers.
        /// </summary>
        None = 0, // Do nothing
        Disconnect = 1, // Disconnect the current controller
        Accept = 2 // Accept the current connection request
    }

    /// <summary>
    /// Faulted pairs with an error string that explains the reason.
    /// </summary>
    public enum TabletConnectionStatus
    {
        UnSet = 0, // No connection
        JoinedAwaitingPassword = 1, // We're in the process of sending a password
        AwaitingAuthorisation = 2, // Wait for Authorisation of the tablet request
        ConnectedOk = 3, // Tablet is connected as the controller
        Faulted = 4, // Faulted due to some reason - see ErrorString
        Disconnected = 5 // Device is disconnected
    }
}
