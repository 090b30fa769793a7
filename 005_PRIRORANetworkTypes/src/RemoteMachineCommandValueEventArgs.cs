using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Aiming to be used to send commands over the network to remote machine
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class RemoteMachineCommandValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteMachineCommandValueEventArgs"/> class.
        /// </summary>
        /// <param name="cmd">Command object</param>
        public RemoteMachineCommandValueEventArgs(RemoteMachineCommandData cmd)
        {
            // The declared type is abstract, so both serialisers depend on the KnownType and
            // ProtoInclude entries on RemoteMachineCommandData to carry the concrete subtype.
            CommandData = cmd;
        }

        /// <summary>
        /// Required to make it work
        /// </summary>
        public RemoteMachineCommandValueEventArgs()
        {
        }

        /// <summary>
        /// The Range of options a remote machine can currently show
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public RemoteMachineCommandData CommandData { get; set; }

    }
}
