/*
 * Abstract base for the settings of one event module. It holds the event and module routing ids, a
 * creation type, and enabled and state flags. It registers source and destination settings as
 * subtypes under include tags 100 and 101, so nested subtypes are reached through these two
 * levels. Every concrete class must supply SettingsClassName.
 */
namespace PRIRORA.NetworkTypes.Events
{
    using ProtoBuf;
    using System.Runtime.Serialization;

    [DataContract]
    [KnownType(typeof(EventSourceSettingsValueEventArgs))]
    [KnownType(typeof(EventDestinationSettingsValueEventArgs))]
    [ProtoContract]
    [ProtoInclude(100, typeof(EventSourceSettingsValueEventArgs))]
    [ProtoInclude(101, typeof(EventDestinationSettingsValueEventArgs))]
    public abstract class EventModuleSettingsValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private int m_eventRoutingId;

        /// <summary>
        /// Protected rather than private, so subclasses can write it after construction.
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        protected int m_moduleRoutingId;

        [DataMember]
        [ProtoMember(3)]
        protected EventManagement.Display.ModuleCreationType m_creationType;

        /// <summary>
        /// Not marked as a data member, so it is never serialized. Each subclass shown returns a
        /// constant literal.
        /// </summary>
        public abstract string SettingsClassName { get; }

        [DataMember]
        [ProtoMember(4)]
        private bool m_isEnabled;

        [DataMember]
        [ProtoMember(5)]
        private bool m_state;

        public int EventRoutingId => m_eventRoutingId;
        public int ModuleRoutingId => m_moduleRoutingId;
        public EventManagement.Display.ModuleCreationType CreationType => m_creationType;
        public bool IsEnabled => m_isEnabled;
        public bool State => m_state;

        protected EventModuleSettingsValueEventArgs(int eventRoutingId, int moduleRoutingId, bool isEnabled, bool state, EventManagement.Display.ModuleCreationType creationType)
        {
            m_eventRoutingId = eventRoutingId;
            m_moduleRoutingId = moduleRoutingId;
            m_isEnabled = isEnabled;
            m_state = state;
            m_creationType = creationType;
        }

        /// <summary>
        /// Public on an abstract class, yet reachable only through subclass constructors. It leaves
        /// every field at its type default.
        /// </summary>
        public EventModuleSettingsValueEventArgs()
        {
        }
    }
}
