/*
 * Wraps a list of event descriptions as one serializable value. The constructor keeps the given
 * list by reference, and the parameterless path starts with an empty list.
 */
namespace PRIRORA.NetworkTypes.Events
{
    using ProtoBuf;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    [ProtoContract]
    public class EventListValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private List<EventValueEventArgs> m_eventList;

        /// <summary>
        /// The argument named cueList holds events. Passing null leaves EventList null.
        /// </summary>
        public EventListValueEventArgs(List<EventValueEventArgs> cueList)
        {
            m_eventList = cueList;
        }

        public EventListValueEventArgs()
        {
            m_eventList = new List<EventValueEventArgs>();
        }

        public List<EventValueEventArgs> EventList => m_eventList;
    }
}
