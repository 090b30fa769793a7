using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Implements data that describes a connection to a IConnectivitySoftware component
    /// </summary>
    [DataContract, KnownType(typeof(ConnectivityClientConnectionData))]
    [ProtoContract]
    public class ConnectivityClientConnectionData : EndpointConnectionData
    {
        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="c"></param>
        public ConnectivityClientConnectionData(ConnectivityClientConnectionData c)
            : base(c)
        {
            // The base constructor copies the endpoint fields first, and only the two client
            // fields are copied here. A property added to this class must also be copied here, or
            // copies will silently drop it.
            ClientStatus = c.ClientStatus;
            ClientCommand = c.ClientCommand;
        }


        /// <summary>
        /// Constructor that requires passing a base class parameter
        /// </summary>
        /// <param name="endpointConnectionData">The base party.</param>
        public ConnectivityClientConnectionData(EndpointConnectionData endpointConnectionData)
            : base(endpointConnectionData)
        {
        }

        /// <summary>
        /// Needed for serialization
        /// </summary>
        public ConnectivityClientConnectionData()
            : base(ComponentType.UnSet, "Unset")
        {

        }

        /// <summary>
        /// Last known status of Client communication
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public ClientConnectionStatus ClientStatus { get; set; }
        /// <summary>
        /// Last communicated status of Client
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        public ClientConnectionCommand ClientCommand { get; set; }
    }
}
