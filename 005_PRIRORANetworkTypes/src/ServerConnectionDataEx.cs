using System.Linq;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Extension class for <see cref="ServerConnectionData" />.
    /// </summary>
    public static class ServerConnectionDataEx
    {
        /// <summary>
        /// Represents the <see cref="ServerConnectionStatus" /> as a descriptive
        /// <see cref="string" />.
        /// </summary>
        /// <param name="status">The status.</param>
        /// <returns></returns>
        /// <remarks>
        /// This classification of server status is taken from CI integration:
        /// Os/PBAPI/GuiConnection2.py
        /// </remarks>
        public static string ServerStatusDescription(this ServerConnectionStatus status)
        {
            // Disconnected is shown as "Discovered" and DoesNotRecogniseUs as a discovery wait.
            // Any status not listed falls back to its enum name.
            switch (status)
            {
                case ServerConnectionStatus.ConnectedRequiresPassword:
                    return "Password required";
                case ServerConnectionStatus.InvalidOrError:
                    return "Connection Error";
                case ServerConnectionStatus.ConnectedNegotiating:
                    return "Waiting for server response";
                case ServerConnectionStatus.ConnectedSuccessfully:
                    return "Connected OK";
                case ServerConnectionStatus.RejectedConnection:
                    return "Rejected by server";
                case ServerConnectionStatus.Disconnected:
                    return "Discovered";
                case ServerConnectionStatus.Full:
                    return "Full";
                case ServerConnectionStatus.IncompatibleVersions:
                    return "Incompatible Versions";
                case ServerConnectionStatus.DoesNotRecogniseUs:
                    return "Waiting for discovery...";
                default:
                    return status.ToString();
            }
        }

        /// <summary>
        /// Just converts to string
        /// </summary>
        /// <param name="cmd">The cmd.</param>
        /// <returns></returns>
        public static string ServerCommandDescription(this ServerConnectionCommand cmd)
        {
            return cmd.ToString();
        }

        /// <summary>
        /// Determines whether the <see cref="ServerConnectionStatus"/>
        /// is any kind of connected.
        /// </summary>
        /// <param name="status">The <see cref="ServerConnectionStatus"/> instance to test for CONNECTED-ness.</param>
        /// <returns></returns>
        public static bool IsConnected(this ServerConnectionStatus status)
        {
            // Exactly these three statuses count as connected; Rejected, Full,
            // IncompatibleVersions, InvalidOrError and Disconnected do not.
            return (status == ServerConnectionStatus.ConnectedSuccessfully
                    || status == ServerConnectionStatus.ConnectedNegotiating
                    || status == ServerConnectionStatus.ConnectedRequiresPassword);
        }
    }
}
