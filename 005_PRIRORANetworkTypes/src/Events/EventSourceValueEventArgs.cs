/*
 * Describes one event source by unique id, source type, a tally flag and a settings object typed
 * as the source settings base. Settings can therefore hold any registered source settings variant.
 */
namespace PRIRORA.NetworkTypes.Events
{
    using ProtoBuf;
    using System.Runtime.Serialization;

    [DataContract]
    [ProtoContract]
    public class EventSourceValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private int m_uniqueId;

        public int UniqueId => m_uniqueId;

        [DataMember]
        [ProtoMember(2)]
        private EventSourceType m_type;

        public EventSourceType Type => m_type;

        [DataMember]
        [ProtoMember(3)]
        private EventSourceSettingsValueEventArgs m_settings;

        public EventSourceSettingsValueEventArgs Settings => m_settings;

        [DataMember]
        [ProtoMember(4)]
        private bool m_eventSourceCanBeTally;

        public bool EventSourceCanBeTally => m_eventSourceCanBeTally;

        /// <summary>
        /// Argument order differs from member order. The tally flag is the third argument but
        /// member 4, and settings is the fourth argument but member 3.
        /// </summary>
        public EventSourceValueEventArgs( int uniqueId, EventSourceType type, bool eventSourceCanBeTally, EventSourceSettingsValueEventArgs settings)
        {
            m_uniqueId = uniqueId;
            m_type = type;
            m_eventSourceCanBeTally = eventSourceCanBeTally;
            m_settings = settings;
        }

        public EventSourceValueEventArgs()
        {
        }
    }
}
