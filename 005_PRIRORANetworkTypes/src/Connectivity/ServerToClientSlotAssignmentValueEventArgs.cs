/*
 * Pairs a slot assignment command with a slot number in one serializable message. The full
 * constructor fixes both values, while the empty constructor lets protobuf-net create an instance
 * before filling them.
 */
namespace PRIRORA.NetworkTypes.Connectivity
{
    using System.Runtime.Serialization;
    using ProtoBuf;

    [DataContract]
    [ProtoContract]
    public class ServerToClientSlotAssignmentValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        public SlotAssignmentCommand SlotAssignmentCommand { get; private set; }

        [DataMember]
        [ProtoMember(2)]
        public int SlotNumber { get; private set; }

        public ServerToClientSlotAssignmentValueEventArgs(SlotAssignmentCommand assignment, int slotNumber)
        {
            SlotNumber = slotNumber;
            SlotAssignmentCommand = assignment;
        }

        public ServerToClientSlotAssignmentValueEventArgs()
        {
        }
    }
}
