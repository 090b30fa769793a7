/*
 * Turns a tablet connection status into display text. Three statuses get fixed phrases, and every
 * other value falls back to its enum name through ToString.
 */
namespace PRIRORA.NetworkTypes.TabletBridge
{
    public static class TabletConnectionStatusHelper
    {
        public static string Description(this TabletConnectionStatus status)
        {
            switch (status)
            {
                case TabletConnectionStatus.AwaitingAuthorisation:
                    return "Awaiting authorisation";
                case TabletConnectionStatus.JoinedAwaitingPassword:
                    return "Awaiting password from user";
                case TabletConnectionStatus.UnSet:
                    return "Unknown";
                default:
                    return status.ToString();
            }
        }
    }
}
