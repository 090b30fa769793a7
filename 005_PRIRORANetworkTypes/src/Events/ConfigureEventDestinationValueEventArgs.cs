using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    [DataContract]
    [ProtoContract]
    public class ConfigureEventDestinationValueEventArgs : EventDestinationCmdValueEventArgs
    {
        /// <summary>
        /// Tag 1 here does not clash with the base class's tag 1, because protobuf-net stores each
        /// subtype's fields in their own nested message.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        private EventDestinationSettingsValueEventArgs m_settings;

        public EventDestinationSettingsValueEventArgs Settings => m_settings;

        public ConfigureEventDestinationValueEventArgs(int eventUniqueId, int destinationUniqueId, EventDestinationSettingsValueEventArgs settings) : base(eventUniqueId, destinationUniqueId)
        {
            m_settings = settings;
        } // end public constructor

        public ConfigureEventDestinationValueEventArgs()
        {
            // need an empty constructor to support protocol buffers.
        } // end public constructor

    } // end class ConfigureEventDestinationValueEventArgs
} // end namespace PRIRORA.NetworkTypes.Events
