/*
 * Middle layer for commands aimed at one source of an event, mirroring the destination layer. The
 * base keeps the event id, this type adds the source id, and ProtoInclude tags 100 to 104 select
 * the concrete source command.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    [DataContract]
    [ProtoContract]
    [KnownType(typeof(SetEventSourceTypeValueEventArgs))]
    [KnownType(typeof(DeleteEventSourceValueEventArgs))]
    [KnownType(typeof(SelectEventSourceValueEventArgs))]
    [KnownType(typeof(ConfigureEventSourceValueEventArgs))]
    [KnownType(typeof(TestEventSourceValueEventArgs))]
    [ProtoInclude(100, typeof(SetEventSourceTypeValueEventArgs))]
    [ProtoInclude(101, typeof(DeleteEventSourceValueEventArgs))]
    [ProtoInclude(102, typeof(SelectEventSourceValueEventArgs))]
    [ProtoInclude(103, typeof(ConfigureEventSourceValueEventArgs))]
    [ProtoInclude(104, typeof(TestEventSourceValueEventArgs))]
    public class EventSourceCmdValueEventArgs : EventCmdValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private int m_sourceUniqueId;
        public EventSourceCmdValueEventArgs(int eventUniqueId, int sourceUniqueId) : base(eventUniqueId)
        {
            m_sourceUniqueId = sourceUniqueId;
        } // end public constructor
        /// <summary>
        /// Unlike the destination layer, this parameterless constructor is public, so code can
        /// create an instance directly with both ids left at 0.
        /// </summary>
        public EventSourceCmdValueEventArgs()
        {
            // need an empty constructor to support protocol buffers.
        } // end public constructor
        public int SourceUniqueId => m_sourceUniqueId;
    } // end public class EventSourceCmdValueEventArgs
} // end namespace PRIRORA.NetworkTypes.Events
