/*
 * Wraps a list of event states. Entries may be plain event states or module states, since the
 * element type registers EventModuleStateValueEventArgs as a subtype and each entry is restored as
 * its own class.
 */
namespace PRIRORA.NetworkTypes.Events
{
    using ProtoBuf;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    [ProtoContract]
    public class EventStateListValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private List<EventStateValueEventArgs> m_states;

        public List<EventStateValueEventArgs> States => m_states;

        public EventStateListValueEventArgs(List<EventStateValueEventArgs> stateList)
        {
            m_states = stateList;
        }

        public EventStateListValueEventArgs()
        {
            m_states = new List<EventStateValueEventArgs>();
        }
    }
}
