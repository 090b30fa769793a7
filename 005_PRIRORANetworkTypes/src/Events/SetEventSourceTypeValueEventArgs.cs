using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    [DataContract]
    [ProtoContract]
    public class SetEventSourceTypeValueEventArgs : EventSourceCmdValueEventArgs
    {
        /// <summary>
        /// Holds the new type for the source given by the event id and the source id.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        private EventSourceType m_newType;

        public SetEventSourceTypeValueEventArgs(int eventUniqueId, int sourceUniqueId, EventSourceType newType) : base(eventUniqueId, sourceUniqueId)
        {
            m_newType = newType;
        } // end public constructor

        public SetEventSourceTypeValueEventArgs()
        {
            // need an empty constructor to support protocol buffers.
        } // end public constructor

        public EventSourceType NewType => m_newType;
    } // end class SetEventSourceTypeValueEventArgs
} // end namespace PRIRORA.NetworkTypes.Events
