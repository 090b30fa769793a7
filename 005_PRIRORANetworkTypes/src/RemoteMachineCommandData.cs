using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Used to send commands to a remote node where user clicks on a button
    /// </summary>
    [DataContract,KnownType(typeof(RemoteClientCommandData)),KnownType(typeof(RemoteServerCommandData))]
    [ProtoContract]
    [ProtoInclude(100, typeof(RemoteClientCommandData))]
    [ProtoInclude(101, typeof(RemoteServerCommandData))]
    public abstract class RemoteMachineCommandData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteMachineCommandData"/> class.
        /// </summary>
        /// <param name="data">The base party.</param>
        protected RemoteMachineCommandData(RemoteMachineData data)
        {
            // Only the IP address and component type are taken from the machine, and data must not
            // be null. Name is left for the derived constructor to set.
            MachineIpAddr = data.IpAddress;
            MachineComponentType = data.NetworkComponentType;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteMachineCommandData"/> class.
        /// </summary>
        protected RemoteMachineCommandData()
        {
        }


        /// <summary>
        /// Gets the network IP address of the machine.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public string MachineIpAddr { get; private set; }

        /// <summary>
        /// Gets the description of the network machine type - used primarily for Connectivity MMI to discern settings
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        public string MachineComponentType { get; private set; }

        /// <summary>
        /// Descriptive name
        /// </summary>
        [DataMember]
        [ProtoMember(3)]
        public string Name { get; protected set; }

        /// <summary>
        /// For diagnostic/logging purposes
        /// </summary>
        public override string ToString()
        {
            // Null parts concatenate as empty strings, leaving only the separating spaces.
            return Name + " " + MachineIpAddr + " " + MachineComponentType;
        }
    }
}
