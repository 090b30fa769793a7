/*
 * Snapshot of one event, serialisable with DataContract and protobuf: its ids, name, type,
 * trigger, enabled state and state, the source and destination lists, whether those may be
 * changed, and which source and destination types are available. The full constructor fills the
 * scalar fields and creates Sources and Destinations empty, so callers add entries through the
 * returned lists afterwards. When the parameterless constructor runs, it creates all four lists,
 * so they are not null before any entries arrive.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes.EventLib;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.NetworkTypes.EventManagement.Display;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    [DataContract, ProtoContract]
    public class EventValueEventArgs : ValueEventArgs
    {
        #region Variables

        [DataMember, ProtoMember(1)] int m_uniqueId;

        [DataMember, ProtoMember(2)] int m_routingId;

        [DataMember, ProtoMember(3)] string m_name;

        [DataMember, ProtoMember(4)] EventType m_type;

        /// <summary>
        /// Sources and Destinations return these list instances directly, not copies, so edits
        /// through the properties change this object's own lists.
        /// </summary>
        [DataMember, ProtoMember(5)] List<EventSourceValueEventArgs> m_sources;

        [DataMember, ProtoMember(6)] List<EventDestinationValueEventArgs> m_destinations;

        [DataMember, ProtoMember(7)] bool m_canAlterSources;

        [DataMember, ProtoMember(8)] bool m_canAlterDestinations;

        /// <summary>
        /// The available-type lists are exposed as IEnumerable, but they are the same list objects
        /// the caller passed in. They are kept by reference, including null.
        /// </summary>
        [DataMember, ProtoMember(9)] List<EventSourceType> m_availableEventSourceTypes;

        [DataMember, ProtoMember(10)] List<EventDestinationType> m_availableEventDestinationTypes;

        [DataMember, ProtoMember(11)] EventTriggerType m_triggerType;

        [DataMember, ProtoMember(12)] int m_eventTallySourceId;

        [DataMember, ProtoMember(13)] bool m_isEnabled;

        [DataMember, ProtoMember(14)] bool m_state;

        #endregion

        #region Properties

        public int UniqueId
        {
            get { return m_uniqueId; }
        }

        public int RoutingId
        {
            get { return m_routingId; }
        }

        public string Name
        {
            get { return m_name; }
        }

        public EventType Type
        {
            get { return m_type; }
        }

        public List<EventSourceValueEventArgs> Sources
        {
            get { return m_sources; }
        }

        public List<EventDestinationValueEventArgs> Destinations
        {
            get { return m_destinations; }
        }

        public bool CanAlterSources
        {
            get { return m_canAlterSources; }
        }

        public bool CanAlterDestinations
        {
            get { return m_canAlterDestinations; }
        }

        public IEnumerable<EventSourceType> AvailableEventSourceTypes
        {
            get { return m_availableEventSourceTypes; }
        }

        public IEnumerable<EventDestinationType> AvailableEventDestinationTypes
        {
            get { return m_availableEventDestinationTypes; }
        }

        public EventTriggerType TriggerType { get { return m_triggerType; } }

        public int EventTallySourceId { get { return m_eventTallySourceId; } }

        public bool IsEnabled
        {
            get { return m_isEnabled; }
        }

        public bool State
        {
            get { return m_state; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The trigger type, tally source id and both available-type lists are stored exactly as
        /// given. This constructor does not check or convert them.
        /// </summary>
        public EventValueEventArgs(int uniqueId, int routingId, string name, EventType type, EventTriggerType triggerType, bool isEnabled, bool state, bool canAlterSources, bool canAlterDestinations, List<EventSourceType> availableEventSourceTypes, List<EventDestinationType> availableEventDestinationTypes, int eventTallySourceId)
        {
            m_uniqueId = uniqueId;

            m_routingId = routingId;

            m_name = name;

            m_type = type;

            m_triggerType = triggerType;

            m_isEnabled = isEnabled;

            m_state = state;

            // Sources and Destinations start empty here whatever the caller has, unlike the
            // available-type lists, which come from the arguments.
            m_sources = new List<EventSourceValueEventArgs>();
            
            m_destinations = new List<EventDestinationValueEventArgs>();
            
            m_canAlterSources = canAlterSources;
            
            m_canAlterDestinations = canAlterDestinations;
            
            m_availableEventSourceTypes = availableEventSourceTypes;
            
            m_availableEventDestinationTypes = availableEventDestinationTypes;

            m_eventTallySourceId = eventTallySourceId;          
        }

        /// <summary>
        /// Constructor required for serialisation
        /// </summary>
        public EventValueEventArgs()
        {
            // Assigning all four lists keeps the collections non-null when a serializer builds the
            // object through this constructor and the data holds no entries.
            m_destinations = new List<EventDestinationValueEventArgs>();

            m_sources = new List<EventSourceValueEventArgs>();

            m_availableEventSourceTypes = new List<EventSourceType>();

            m_availableEventDestinationTypes = new List<EventDestinationType>();
        }

        #endregion
    }
}
