namespace PRIRORA.DrameTia
{
  // N.B. DON'T EDIT except to add more messages at the END.
  // This needs to be matched exactly in the both server and client code
  public enum EMessageEventType
  {
    /// <summary>
    /// Values travel as integers between server and client, so existing members must keep their
    /// position; new ones go only at the end.
    /// </summary>
    EMET_RegisterForNotifications = 0, // Called by clients to register to receive update events when the value changes for this key.
    EMET_CallInvokeFor, // Called by clients to prompt the server to do something - like calling a function or asking it to open a file. Value is some message about what to execute purposefully vague...
    EMET_ValueUpdate, // Called mostly by the server to notify clients of key changes (e.g. streaming is now enabled)
    EMET_DataStream, // Called mostly by the server to send data to the client (e.g. streaming data). Also includes things like an opened file data.
    EMET_ClientCapabilities, // Called by server to advise it of the client version, capabilities.
    EMET_ClientConnectionRequest, // Called by client as first message to request a connection
    EMET_LoginAttemptResponse, // Called by Server to respond to a connection request (when there was an error)
    EMET_Authorised, // Called by Server to advise it of a login attempt succeeding
    EMET_RequestCredentials, // Called by server if a client connects and is logged in anonymously
    EMET_ClientCredentials,	// Called by client containing credentials (username, password..)
    EMET_ClientHeartbeat, // Called by client regularly to advise it is still alive.
    /// <summary>
    /// Reordering or inserting before this line would make both sides disagree on every later
    /// message type.
    /// </summary>
    EMET_Disconnect, // Called by server to advise client it is being disconnected.
    EMET_Discovery, // Sent from client to find registered DAQ servers
    EMET_RegisterForUDPNotifications,	// Sent from client to server to register for notifications over UDP
    EMET_UnregisterForNotifications, // Sent from client to server to unregister for notifications over TCP or UDP
    EMET_SupportedFeatures, // Message received from client regarding what features it supports.
    EMET_RegisterForPluginEventArg, // Sent from client to register an event arg matcher with a plugin
    EMET_PrepareArgsUpdate, // Sent from server. Indicates the plugin has a new argument supplier, and the client should update itself to match.
    EMET_ValueArgsUpdate, // Sent from the server. Contains the value of an argument supplier.
    EMET_ServerConfigMessage // Sent from the DAQ-Server to tell the DAQ-Client how it is set up
  };
}
