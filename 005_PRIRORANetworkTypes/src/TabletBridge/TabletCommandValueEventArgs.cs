/*
 * Extends tablet connection data with a connection command, a regularity and an integer, so one
 * message names both the tablet and the action on it. The public constructor places a single
 * connection in the base list; the private constructor is there for serializers.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.TabletBridge
{
    [DataContract]
    [ProtoContract]
    public class TabletCommandValueEventArgs : TabletDataValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        public TabletConnectionCommand Command { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public AssignerRegularity Regularity { get; set; }

        [DataMember]
        [ProtoMember(3)]
        public int Regular { get; set; }

        private TabletCommandValueEventArgs() { }
        public TabletCommandValueEventArgs(TabletConnectionData connectionData, AssignerRegularity regularity, int regular, TabletConnectionCommand command)
            : base(connectionData)
        {
            Regularity = regularity;
            Regular = regular;
            Command = command;
        }
    }
}
