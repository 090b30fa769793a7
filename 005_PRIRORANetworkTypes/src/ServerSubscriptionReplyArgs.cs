using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Passed to client as an argument.
    /// It is used specifically when a client attempts subscription to a shared key.
    /// The value holds information pertaining to the result of the subscription
    /// </summary>
    [DataContract]
    [KnownType(typeof (ServerSubscriptionReplyArgs))]
    [ProtoContract]
    public class ServerSubscriptionReplyArgs
    {
        /// <summary>
        /// Set initially by the client, completely ignored by the server reception should be opaque handle
        /// to client which makes the request. This is important as requests can occasionally go missing
        /// and unresolved.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public int ClientId { get; set; }

        /// <summary>
        /// Initialised by server - delivers its opinion about connectivity for defaulted server value.
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        public ServerConnectionStatus ServerStatus { get; set; }

        /// <summary>
        /// Initialised by server - only required if status is not disconnected.. 
        /// </summary>
        [DataMember]
        [ProtoMember(3)]
        public String ServerMessage { get; set; }

        /// <summary>
        /// Makes predictable who said something for sessionId
        /// </summary>
        /// <remarks>
        /// Gets or sets the MAC address of the server.
        /// </remarks>
        [DataMember]
        [ProtoMember(4)]
        public string ServerMacAddress { get; set; }
        /// <summary>
        /// Gets or sets the name of the server machine.
        /// </summary>
        [DataMember]
        [ProtoMember(5)]
        public string ServerMachineName { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerSubscriptionReplyArgs"/> class.
        /// </summary>
        public ServerSubscriptionReplyArgs()
        {
            // A ClientId of -1 means the client never set one, and the message starts empty rather
            // than null.
            ServerMessage = "";
            ClientId = -1;
        }

        /// <summary>
        /// Gets the client subscription result as a string.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // The MAC address is left out of this text; Show prints it.
            return String.Format("ID:{0} Status:{1} Server:{2} Message='{3}'", ClientId, ServerStatus,
                ServerMachineName, ServerMessage);
        }

        /// <summary>
        /// debug tool
        /// </summary>
        /// <param name="preamble"></param>
        public void Show(string preamble)
        {
            // Writes to the console only, with each line prefixed by preamble.
            Console.WriteLine("{0}Client ID {1}", preamble, ClientId);
            Console.WriteLine("{0}Server Status {1}", preamble, ServerStatus);
            Console.WriteLine("{0}Server Message {1}", preamble, ServerMessage);
            Console.WriteLine("{0}Server MAC Address {1}", preamble, ServerMacAddress);
            Console.WriteLine("{0}Server Machine Name {1}", preamble, ServerMachineName);
        }
    }
}
