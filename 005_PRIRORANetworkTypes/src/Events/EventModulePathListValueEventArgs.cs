/*
 * Wraps a list of module path records as one serializable value. The list passed in is held by
 * reference, and the parameterless constructor supplies an empty list instead of null.
 */
namespace PRIRORA.NetworkTypes.Events
{
    using ProtoBuf;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    [ProtoContract]
    public class EventModulePathListValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private List<EventModulePathValueEventArgs> m_modulePathList;

        public List<EventModulePathValueEventArgs> ModulePathList => m_modulePathList;

        /// <summary>
        /// Passing null leaves ModulePathList null.
        /// </summary>
        public EventModulePathListValueEventArgs(List<EventModulePathValueEventArgs> modulePathList)
        {
            m_modulePathList = modulePathList;
        }

        public EventModulePathListValueEventArgs()
        {
            m_modulePathList = new List<EventModulePathValueEventArgs>();
        }
    }
}
