using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Some methods used to send basic information about a machine over the network
    /// Contains the notion of many-to-one command relationship where a user might interact with
    /// this data object to route a command.
    /// </summary>
    [DataContract, KnownType(typeof(RemoteClientData)), KnownType(typeof(RemoteServerData))]
    [ProtoContract]
    [ProtoInclude(100, typeof(RemoteClientData))]
    [ProtoInclude(101, typeof(RemoteServerData))]
    public abstract class RemoteMachineData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteMachineData"/> class.
        /// </summary>
        protected RemoteMachineData()
        {
            // Starts empty so that ToString and callers can enumerate Commands right after
            // construction.
            Commands = new List<RemoteMachineCommandData>();
        }

        /// <summary>
        /// The machine name. 
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public string Name { get; set; }

        /// <summary>
        /// The network IP address of the machine.
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        public string IpAddress { get; set; }

        /// <summary>
        /// Description of the network machine type - used primarily for Connectivity MMI to discern settings
        /// </summary>
        [DataMember]
        [ProtoMember(3)]
        public string NetworkComponentType { get; set; }

        /// <summary>
        /// Contextual description of this machine at this moment
        /// </summary>
        [DataMember]
        [ProtoMember(4)]
        public string Statusinfo { get; set; }

        /// <summary>
        /// Dependent on source of this object the network group this belongs to.
        /// </summary>
        [DataMember]
        [ProtoMember(5)]
        public string NetworkGroup { get; set; }


        /// <summary>
        /// List of possible commands/actions for this machine
        /// </summary>
        [DataMember]
        [ProtoMember(6)]
        public List<RemoteMachineCommandData> Commands { get; set; }


        /// <summary>
        /// standard override
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            // Each name is padded on both sides, so neighbouring names are separated by two
            // spaces, e.g. " A  B ".
            foreach (RemoteMachineCommandData p in Commands)
            {
                sb.Append(" " + p.Name + " ");
            }
            return String.Format("Name:\"{0}\" IP:[{1}] Component:[{2}] Status:\"{3}\" cmds[{4}]", Name, IpAddress,
                NetworkComponentType, Statusinfo, sb);
        }
    }
}
