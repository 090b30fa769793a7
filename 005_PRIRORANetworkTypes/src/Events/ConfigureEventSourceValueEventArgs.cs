using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    /// <summary>
    /// Sends a settings object for one source of one event. The two ids come from the base classes.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class ConfigureEventSourceValueEventArgs : EventSourceCmdValueEventArgs
    {
        /// <summary>
        /// Tag 1 is scoped to this subtype, separately from the base class's tag 1.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        private EventSourceSettingsValueEventArgs m_settings;

        public EventSourceSettingsValueEventArgs Settings => m_settings;

        public ConfigureEventSourceValueEventArgs(int eventUniqueId, int sourceUniqueId, EventSourceSettingsValueEventArgs settings) : base(eventUniqueId, sourceUniqueId)
        {
            m_settings = settings;
        } // end public constructor

        public ConfigureEventSourceValueEventArgs()
        {
            // need an empty constructor to support protocol buffers.
        } // end public constructor
        
    } // end class ConfigureEventSourceValueEventArgs
} // end namespace PRIRORA.NetworkTypes.Events
