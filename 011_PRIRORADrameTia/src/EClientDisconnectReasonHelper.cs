/*
 * Translates a disconnect reason reported by the client into the matching ConnectionCloseReason
 * through a fixed lookup table. The translation is exposed as an extension method so callers can
 * write reason.ToConnectionCloseReason().
 */
using System.Collections.Generic;

namespace PRIRORA.DrameTia
{
    public static class EClientDisconnectReasonHelper
    {
        /// <summary>
        /// Nine entries, each pairing one client-side reason with the server-side wording of the
        /// same event. The table is built once when the type is first used and is only read
        /// afterwards.
        /// </summary>
        private static readonly Dictionary<EClientDisconnectReason, ConnectionCloseReason>
            s_closeReasonMap = new Dictionary<EClientDisconnectReason, ConnectionCloseReason>
        {
            { EClientDisconnectReason.ECDR_Unknown, ConnectionCloseReason.ClientSaysClosingConnectionForUnknownReason },
            { EClientDisconnectReason.ECDR_ProgramClosing, ConnectionCloseReason.ClientSaysProgramClosing },
            { EClientDisconnectReason.ECDR_ReopeningConnection, ConnectionCloseReason.ClientSaysReopeningConnection },
            { EClientDisconnectReason.ECDR_AskedToCloseByServer, ConnectionCloseReason.ClientSaysClosingBecauseWeAskedThemToClose },
            { EClientDisconnectReason.ECDR_ServerSaidBadCredentials, ConnectionCloseReason.ClientSaysWeSayBadCredentials },
            { EClientDisconnectReason.ECDR_ServerSaidWeAreBanned, ConnectionCloseReason.ClientSaysWeSaysTheyAreBanned },
            { EClientDisconnectReason.ECDR_ServerSaidMaxConnectionsReached, ConnectionCloseReason.ClientSaysWeSayMaxConnectionsReached },
            { EClientDisconnectReason.ECDR_TimedOutOnServerHeartbeat, ConnectionCloseReason.ClientSaysTimedOutOnOurHeartbeat },
            { EClientDisconnectReason.ECDR_ConnectionLost, ConnectionCloseReason.ClientSaysConnectionLost },
        };

        public static ConnectionCloseReason ToConnectionCloseReason(this EClientDisconnectReason disconnectReason)
        {
            // The indexer throws KeyNotFoundException for any EClientDisconnectReason value that
            // has no entry here. A new enum member therefore needs a matching row in the table
            // before it can be converted.
            return s_closeReasonMap[disconnectReason];
        }
    }
}
