using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// client to send serverconnectivity commands with these.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class ServerConnectionChangeValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServerConnectionChangeValueEventArgs" /> class.
        /// </summary>
        public ServerConnectionChangeValueEventArgs()
        {
        }

        /// <summary>
        /// Gets or sets the IP address of the server.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public string ServerIpAddress { get; set; }
        
        /// <summary>
        /// Gets or sets the command for the server connection.
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        public ServerConnectivityCommand Command { get; set; }
    }
}
