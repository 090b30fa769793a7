/*
 * Serializable request a client sends about its server subscription: a connection command, the
 * server location the client knows, and the client's own endpoint details.
 */
using ProtoBuf;
using System;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    [DataContract, ProtoContract]
    [KnownType(typeof(ClientSubscriptionRequestArgs))]
    public class ClientSubscriptionRequestArgs
    {
        [DataMember, ProtoMember(1)]
        public ServerConnectionCommand Command { get; set; }
        [DataMember, ProtoMember(2)]
        public ServerLocation ServerLocationFromClient { get; set; }
        [DataMember, ProtoMember(3)]
        public EndpointConnectionData ClientDetails { get; set; }

        public ClientSubscriptionRequestArgs() { }

        /// <summary>
        /// Reads ClientDetails members directly, so a request without client details throws here.
        /// </summary>
        public override string ToString() { return string.Format("ClientName={0} ClientId={1} ClientType={2} Cmd={3}", ClientDetails.EndpointMachineName, ClientDetails.InstanceId, ClientDetails.EndpointType, Command); }

        /// <summary>
        /// Writes one console line per field, each prefixed by the preamble, then lets the client
        /// details print themselves with two more spaces of indent.
        /// </summary>
        public void Show(string preamble) { Console.WriteLine("{0}Command {1}", preamble, Command); Console.WriteLine("{0}Server Location From Client {1}", preamble, ServerLocationFromClient); Console.WriteLine("{0}Client Details:", preamble); ClientDetails.Show(preamble + "  "); }

    }
}
