/*
 * Marks a module state change as belonging to a destination module. It adds no fields and is told
 * apart only by its registered subtype, include tag 101.
 */
namespace PRIRORA.NetworkTypes.Events
{
    using ProtoBuf;
    using System.Runtime.Serialization;

    [DataContract]
    [ProtoContract]
    public class EventDestinationStateValueEventArgs : EventModuleStateValueEventArgs
    {
        public EventDestinationStateValueEventArgs(int eventUniqueId, int moduleUniqueId, bool state) : base(eventUniqueId, moduleUniqueId, state)
        { }

        public EventDestinationStateValueEventArgs()
        { }
    }
}
