using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    [DataContract]
    [ProtoContract]
    public class SetEventTypeValueEventArgs : EventCmdValueEventArgs
    {
        /// <summary>
        /// Holds the new event type for the event given by UniqueId.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        private EventType m_newType;

        public SetEventTypeValueEventArgs(int uniqueId, EventType newType) : base(uniqueId)
        {
            m_newType = newType;
        } // end public constructor

        public SetEventTypeValueEventArgs()
        {
            // need an empty constructor to support protocol buffers.
        } // end public constructor

        public EventType NewType => m_newType;
    } // end class SetEventTypeValueEventArgs
} // end namespace PRIRORA.NetworkTypes.Events
