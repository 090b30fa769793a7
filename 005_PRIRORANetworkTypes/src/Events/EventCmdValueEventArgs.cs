/*
 * Root of the event command messages: it holds the id of the event a command targets. Its type
 * attributes let both serialisers recreate the right derived command from this one declared base.
 * Source and destination commands sit one level deeper, under their own intermediate types, which
 * add a second id.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    /// <summary>
    /// Each derived command needs both a KnownType entry for the data contract serialiser and a
    /// ProtoInclude tag for protobuf. The ProtoInclude tags start at 100 so they stay clear of this
    /// type's own field tag 1. An existing tag must not be renumbered or reused.
    /// </summary>
    [DataContract]
    [ProtoContract]
    [KnownType(typeof(SetEventNameValueEventArgs))]
    [KnownType(typeof(SetEventTypeValueEventArgs))]
    [KnownType(typeof(SelectEventValueEventArgs))]
    [KnownType(typeof(AddEventSourceValueEventArgs))]
    [KnownType(typeof(AddEventDestinationValueEventArgs))]
    [KnownType(typeof(EventSourceCmdValueEventArgs))]
    [KnownType(typeof(EventDestinationCmdValueEventArgs))]
    [KnownType(typeof(SetEventTriggerTypeValueEventArgs))]
    [KnownType(typeof(DeleteEventValueEventArgs))]
    [KnownType(typeof(SetEventTallySourceIdValueEventArgs))]
    [KnownType(typeof(SetEventEnabledValueEventArgs))]
    [KnownType(typeof(DuplicateEventValueEventArgs))]
    [ProtoInclude(100, typeof(SetEventNameValueEventArgs))]
    [ProtoInclude(101, typeof(SetEventTypeValueEventArgs))]
    [ProtoInclude(102, typeof(SelectEventValueEventArgs))]
    [ProtoInclude(103, typeof(AddEventSourceValueEventArgs))]
    [ProtoInclude(104, typeof(AddEventDestinationValueEventArgs))]
    [ProtoInclude(105, typeof(EventSourceCmdValueEventArgs))]
    [ProtoInclude(106, typeof(EventDestinationCmdValueEventArgs))]
    [ProtoInclude(107, typeof(SetEventTriggerTypeValueEventArgs))]
    [ProtoInclude(108, typeof(DeleteEventValueEventArgs))]
    [ProtoInclude(109, typeof(SetEventTallySourceIdValueEventArgs))]
    [ProtoInclude(110, typeof(SetEventEnabledValueEventArgs))]
    [ProtoInclude(111, typeof(DuplicateEventValueEventArgs))]
    public class EventCmdValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private int m_uniqueId;

        public int UniqueId => m_uniqueId;

        public EventCmdValueEventArgs(int uniqueId)
        {
            m_uniqueId = uniqueId;
        } // end public constructor

        public EventCmdValueEventArgs()
        {
            // need an empty constructor to support protocol buffers.
        } // end public constructor
    } // end public class EventCmdValueEventArgs : ValueEventArgs
} // end namespace PRIRORA.NetworkTypes.Events
