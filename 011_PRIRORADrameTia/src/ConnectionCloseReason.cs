namespace PRIRORA.DrameTia
{
  // N.B. DON'T EDIT except to add more messages at the END.
  // This needs to be matched exactly in the both server and client code
  public enum ConnectionCloseReason
  {
    /// <summary>
    /// Values are exchanged with the other side as numbers, so only append new reasons at the end.
    /// </summary>
    Unknown = 0,
    WeAreShuttingDown,
    WeFailedToReadFromConnectionWhenOpening,
    WeFailedToReadFromConnection,
    WeFailedToSendToConnection,
    WeTimedOutOnClientHeartbeat,
    WeHaveStoppedOurReceiveThread,
    ClientSaysClosingConnectionForUnknownReason,
    ClientSaysProgramClosing,
    ClientSaysReopeningConnection,
    ClientSaysClosingBecauseWeAskedThemToClose,
    ClientSaysWeSayBadCredentials,
    ClientSaysWeSaysTheyAreBanned,
    ClientSaysWeSayMaxConnectionsReached,
    ClientSaysTimedOutOnOurHeartbeat,
    ClientSaysConnectionLost
  };
}
