/*
 * Marks a module state change as belonging to a source module. It adds no fields and is
 * distinguished only by its registered subtype, include tag 100.
 */
namespace PRIRORA.NetworkTypes.Events
{
    using ProtoBuf;
    using System.Runtime.Serialization;

    [DataContract]
    [ProtoContract]
    public class EventSourceStateValueEventArgs : EventModuleStateValueEventArgs
    {
        public EventSourceStateValueEventArgs(int eventUniqueId, int moduleUniqueId, bool state) : base(eventUniqueId, moduleUniqueId, state)
        { }

        public EventSourceStateValueEventArgs()
        { }
    }
}
