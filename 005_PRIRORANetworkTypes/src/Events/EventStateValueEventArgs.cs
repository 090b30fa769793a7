/*
 * Reports a boolean state for one event by its unique id, and serves as the base for module-level
 * states through include tag 100. Its members 1 and 2 do not clash with member 1 of the subclass,
 * because each subtype's members are encoded in a separate nested message.
 */
namespace PRIRORA.NetworkTypes.Events
{
    using ProtoBuf;
    using System.Runtime.Serialization;

    [DataContract]
    [KnownType(typeof(EventModuleStateValueEventArgs))]
    [ProtoContract]
    [ProtoInclude(100, typeof(EventModuleStateValueEventArgs))]
    public class EventStateValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private int m_eventUniqueId;

        public int EventUniqueId => m_eventUniqueId;

        [DataMember]
        [ProtoMember(2)]
        private bool m_state;

        public bool State => m_state;

        public EventStateValueEventArgs(int uniqueId, bool state)
        {
            m_eventUniqueId = uniqueId;
            m_state = state;
        }

        /// <summary>
        /// Leaves the event id at zero and the state false.
        /// </summary>
        public EventStateValueEventArgs()
        {
        }
    }
}
