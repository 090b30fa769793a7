/*
 * Abstract base for per-module state changes. It adds a module id to the event id and state flag
 * kept by EventStateValueEventArgs. The source and destination subclasses add nothing and differ
 * only by include tags 100 and 101.
 */
namespace PRIRORA.NetworkTypes.Events
{
    using ProtoBuf;
    using System.Runtime.Serialization;

    [DataContract]
    [KnownType(typeof(EventSourceStateValueEventArgs))]
    [KnownType(typeof(EventDestinationStateValueEventArgs))]
    [ProtoContract]
    [ProtoInclude(100, typeof(EventSourceStateValueEventArgs))]
    [ProtoInclude(101, typeof(EventDestinationStateValueEventArgs))]
    public abstract class EventModuleStateValueEventArgs : EventStateValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private int m_moduleUniqueId;

        public int ModuleUniqueId => m_moduleUniqueId;

        /// <summary>
        /// Hands the event id and state to the base before storing the module id.
        /// </summary>
        protected EventModuleStateValueEventArgs(int eventUniqueId, int moduleUniqueId, bool state) : base(eventUniqueId, state)
        {
            m_moduleUniqueId = moduleUniqueId;
        }

        protected EventModuleStateValueEventArgs()
        { }
    }
}
