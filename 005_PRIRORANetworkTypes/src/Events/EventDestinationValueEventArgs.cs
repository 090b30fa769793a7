/*
 * Describes one event destination by unique id, destination type and a settings object typed as
 * the abstract settings base. Settings can therefore hold any registered destination settings
 * variant.
 */
namespace PRIRORA.NetworkTypes.Events
{
    using ProtoBuf;
    using System.Runtime.Serialization;

    [DataContract]
    [ProtoContract]
    public class EventDestinationValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private int m_uniqueId;

        public int UniqueId => m_uniqueId;

        [DataMember]
        [ProtoMember(2)]
        private EventDestinationType m_type;

        public EventDestinationType Type => m_type;

        [DataMember]
        [ProtoMember(3)]
        private EventDestinationSettingsValueEventArgs m_settings;

        public EventDestinationSettingsValueEventArgs Settings => m_settings;

        public EventDestinationValueEventArgs( int uniqueId, EventDestinationType type, EventDestinationSettingsValueEventArgs settings)
        {
            m_uniqueId = uniqueId;
            m_type = type;
            m_settings = settings;
        }

        /// <summary>
        /// Leaves the id at zero and Settings null.
        /// </summary>
        public EventDestinationValueEventArgs()
        {
        }
    }
}
