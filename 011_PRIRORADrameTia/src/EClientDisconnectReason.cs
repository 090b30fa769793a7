namespace PRIRORA.DrameTia
{
  // Sent from client to advise it's closing connection.
  // DO NOT EDIT EXCEPT TO ADD MORE ITEMS
  public enum EClientDisconnectReason
  {
    ECDR_Unknown = 0,
    ECDR_ProgramClosing = 1,
    ECDR_ReopeningConnection, // Perhaps the prompt was lost and we are reopening
    ECDR_AskedToCloseByServer, // We were asked to close down by the Server
    ECDR_ServerSaidBadCredentials, // The Server told us we were sending bad credentials
    ECDR_ServerSaidWeAreBanned, // The Server told us we are banned
    ECDR_ServerSaidMaxConnectionsReached, // The Server told us we have attempted to connect too many times
    ECDR_TimedOutOnServerHeartbeat,
    ECDR_ConnectionLost
  }
}
