/*
 * Describes one tablet connection as serializable data: its status, instance id, name, IP address,
 * status message and endpoint machine name, plus a copy constructor.
 */
#region Using Directives

using ProtoBuf;
using System.Runtime.Serialization;

#endregion

namespace PRIRORA.NetworkTypes.TabletBridge
{
    [DataContract]
    [ProtoContract]
    public class TabletConnectionData
    {
        /// <summary>
        /// Copies all six properties one by one, so a newly added property must be copied here too.
        /// A null argument throws NullReferenceException.
        /// </summary>
        public TabletConnectionData(TabletConnectionData tabletConnectionData)
        {
            ClientStatus = tabletConnectionData.ClientStatus;
            InstanceId = tabletConnectionData.InstanceId;
            TabletName = tabletConnectionData.TabletName;
            TabletIpAddress = tabletConnectionData.TabletIpAddress;
            StatusMessage = tabletConnectionData.StatusMessage;
            EndpointMachineName = tabletConnectionData.EndpointMachineName;
        }

        public TabletConnectionData()
        {
            // Default constructor for protobuf serialization
        }

        /// <summary>
        /// Protobuf tags 1 to 6 identify the fields on the wire, so changing or reusing a tag
        /// changes the encoding that peers exchange.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public TabletConnectionStatus ClientStatus { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public int InstanceId { get; set; }

        [DataMember]
        [ProtoMember(3)]
        public string TabletName { get; set; }

        [DataMember]
        [ProtoMember(4)]
        public string TabletIpAddress { get; set; }

        [DataMember]
        [ProtoMember(5)]
        public string StatusMessage { get; set; }

        [DataMember]
        [ProtoMember(6)]
        public string EndpointMachineName { get; set; }
    }
}
