/*
 * Identifies one action of a cue inside an event module by three integer ids and an action index,
 * serialized under DataContract and as protobuf members 1 to 4.
 */
namespace PRIRORA.NetworkTypes.Events
{
    using ProtoBuf;
    using System.Runtime.Serialization;

    [DataContract]
    [ProtoContract]
    public class EventCueActionValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// The protobuf member numbers are the wire format. Changing or reusing one stops this type
        /// decoding data written with the old numbering.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        private int m_eventUniqueId;

        [DataMember]
        [ProtoMember(2)]
        private int m_eventModuleUniqueId;

        [DataMember]
        [ProtoMember(3)]
        private int m_cueUniqueId;

        [DataMember]
        [ProtoMember(4)]
        private int m_actionIndex;

        public int EventUniqueId => m_eventUniqueId;
        public int EventModuleUniqueId => m_eventModuleUniqueId;
        public int CueUniqueId => m_cueUniqueId;
        public int ActionIndex => m_actionIndex;

        public EventCueActionValueEventArgs(int eventUniqueId, int eventModuleUniqueId, int cueUniqueId, int actionIndex)
        {
            m_eventUniqueId = eventUniqueId;
            m_eventModuleUniqueId = eventModuleUniqueId;
            m_cueUniqueId = cueUniqueId;
            m_actionIndex = actionIndex;
        }

        /// <summary>
        /// Leaves all three ids and the action index at zero.
        /// </summary>
        public EventCueActionValueEventArgs()
        {
        }
    }
}
