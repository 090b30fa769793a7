using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    [DataContract]
    [ProtoContract]
    public class SetEventDestinationTypeValueEventArgs : EventDestinationCmdValueEventArgs
    {
        /// <summary>
        /// Tag 1 is nested under this subtype, so it is separate from the tags used by the base
        /// classes.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        private EventDestinationType m_newType;

        public SetEventDestinationTypeValueEventArgs(int eventUniqueId, int destinationUniqueId, EventDestinationType newType) : base(eventUniqueId, destinationUniqueId)
        {
            m_newType = newType;
        } // end public constructor

        public SetEventDestinationTypeValueEventArgs()
        {
            // need an empty constructor to support protocol buffers.
        } // end public constructor

        public EventDestinationType NewType => m_newType;
    } // end class SetEventDestinationTypeValueEventArgs
} // end namespace PRIRORA.NetworkTypes.Events
