using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Give <see cref="RemoteMachineData"/> objects the ability to contain commands
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class RemoteServerCommandData : RemoteMachineCommandData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteServerCommandData"/> class.
        /// </summary>
        /// <param name="machine">The machine.</param>
        /// <param name="cmd">The cmd.</param>
        /// <param name="name">The name.</param>
        public RemoteServerCommandData(RemoteMachineData machine, ServerConnectivityCommand cmd, String name)
            : base(machine)
        {
            // ConnectionCommand has a private setter and is set only here outside serialisation.
            // ConnectionPassword is left unset and is serialised as an ordinary field in both
            // formats.
            ConnectionCommand = cmd;
            Name = name;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteServerCommandData"/> class.
        /// Useful in WCF contracts
        /// </summary>
        public RemoteServerCommandData()
        {

        }

        /// <summary>
        /// Gets the connection command to send to the connection
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public ServerConnectivityCommand ConnectionCommand { get; private set; }

        /// <summary>
        /// Used to send password to connectivity
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        public string ConnectionPassword { get; set; }

    }
}
