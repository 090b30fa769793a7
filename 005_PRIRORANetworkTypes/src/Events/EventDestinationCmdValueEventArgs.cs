/*
 * Middle layer for commands aimed at one destination of an event. The event id stays in the base,
 * and this type adds the destination id. Its five ProtoInclude tags pick the concrete destination
 * command on the wire.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    [DataContract]
    [ProtoContract]
    [KnownType(typeof(SetEventDestinationTypeValueEventArgs))]
    [KnownType(typeof(DeleteEventDestinationValueEventArgs))]
    [KnownType(typeof(SelectEventDestinationValueEventArgs))]
    [KnownType(typeof(ConfigureEventDestinationValueEventArgs))]
    [KnownType(typeof(TestEventDestinationValueEventArgs))]
    [ProtoInclude(100, typeof(SetEventDestinationTypeValueEventArgs))]
    [ProtoInclude(101, typeof(DeleteEventDestinationValueEventArgs))]
    [ProtoInclude(102, typeof(SelectEventDestinationValueEventArgs))]
    [ProtoInclude(103, typeof(ConfigureEventDestinationValueEventArgs))]
    [ProtoInclude(104, typeof(TestEventDestinationValueEventArgs))]
    public class EventDestinationCmdValueEventArgs : EventCmdValueEventArgs
    {
        /// <summary>
        /// Tag 1 here does not clash with the base's tag 1, because protobuf-net writes each level
        /// of the hierarchy as its own nested message.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        private int m_destinationUniqueId;

        public EventDestinationCmdValueEventArgs(int eventUniqueId, int destinationUniqueId) : base(eventUniqueId)
        {
            m_destinationUniqueId = destinationUniqueId;
        } // end public constructor

        /// <summary>
        /// Protected, so only subclasses and the serialiser create an empty instance.
        /// </summary>
        protected EventDestinationCmdValueEventArgs()
        {
            // need an empty constructor to support protocol buffers.
        } // end protected constructor

        public int DestinationUniqueId => m_destinationUniqueId;
    } // end public class EventDestinationCmdValueEventArgs
} // end namespace PRIRORA.NetworkTypes.Events
