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
    public class RemoteClientCommandData : RemoteMachineCommandData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteClientCommandData"/> class.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="cmd">The cmd.</param>
        /// <param name="descriptiveName">Name of the descriptive.</param>
        public RemoteClientCommandData(RemoteMachineData data, ClientConnectionCommand cmd,string descriptiveName)
            : base(data)
        {

            // ConnectionCommand has a private setter, so apart from serialisers it is set only
            // here. Name has a protected setter in the base class.
            ConnectionCommand = cmd;
            Name = descriptiveName;
        }


        // Required for serialization
        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteClientCommandData"/> class.
        /// </summary>
        public RemoteClientCommandData()
        {

        }

        /// <summary>
        /// Command to send to the client
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public ClientConnectionCommand ConnectionCommand { get; private set; }

        /// <summary>
        /// For each RemoteClientCommandData sent to the client, if the 
        /// RemoteClientCommandData.SlotAssignmentIndex != null,
        /// ServerConnectivity::ConnectToServer(string mac, string ipAddr) will be called, with:
        /// 'mac': a random mac value (for UDP, this is not checked)
        /// 'ipAddr': RemoteClientCommandData.SlotAssignmentIndex + '.' + RemoteClientCommandData.MachineIpAddr.
        /// 
        /// This parameter is commonly used to set a new Slot allocation for a Client if not null.
        /// </summary>
        /// <value>The Index number to be assigned to discovered slot</value>
        [DataMember]
        [ProtoMember(2)]
        public int? SlotAssignmentIndex { get; set; }


        /// <summary>
        /// standard override
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The base text is "Name IP ComponentType". The slot is formatted with the invariant
            // culture, and a missing slot prints as "null".
            return String.Format("{0} cmd={1} slot={2}", base.ToString(), ConnectionCommand,
                SlotAssignmentIndex.HasValue ? SlotAssignmentIndex.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : "null");
        }
    }
}
