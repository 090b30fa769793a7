using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    [DataContract]
    [ProtoContract]
    public class SetEventTallySourceIdValueEventArgs : EventCmdValueEventArgs
    {
        /// <summary>
        /// Holds the new tally source id, which is separate from the UniqueId of the event.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        private int m_eventTallySourceId;

        public int EventTallySourceId => m_eventTallySourceId;

        public SetEventTallySourceIdValueEventArgs(int uniqueId, int eventTallySourceId) : base(uniqueId)
        {
            m_eventTallySourceId = eventTallySourceId;
        } // end public constructor

        public SetEventTallySourceIdValueEventArgs()
        {
            // need an empty constructor to support protocol buffers.
        } // end public constructor
    } // end class SetEventTallySourceIdValueEventArgs
} // end namespace PRIRORA.NetworkTypes.Events
