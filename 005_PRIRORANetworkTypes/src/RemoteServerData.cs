using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Simple description about a server - so we can consume it without
    /// being at risk to a large IConnectivitySw footprint
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class RemoteServerData : RemoteMachineData
    {
        /// <summary>
        /// Gets or sets the name of the IForceModel model.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public string ModelName { get; set; }


        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="RemoteServerData"/> is connected.
        /// </summary>
        /// <value><c>true</c> if connected; otherwise, <c>false</c>.</value>
        [DataMember]
        [ProtoMember(2)]
        public bool Connected { get; set; }


        /// <summary>
        /// Gets or sets a value indicating whether the server is awaiting a password
        /// </summary>
        /// <remarks>
        /// Really only applies to 'added' servers. Such servers are 'Add'etd to
        /// configuration by the user in condition DISCONNECTED. The user gets
        /// options to attempt a connection where the correct password may be entered
        /// by the <see cref="RemoteMachineDataValueEventHandler"/> or whatever
        /// callback holds the authority to do so.
        /// </remarks>
        /// <value><c>true</c> if awaiting password; otherwise, <c>false</c>.</value>
        [DataMember]
        [ProtoMember(3)]
        public bool AwaitingPassword { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteServerData"/> class.
        /// </summary>
        public RemoteServerData()
        {
        }
    }
}
