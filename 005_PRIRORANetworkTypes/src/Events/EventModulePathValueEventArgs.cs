/*
 * Locates a path for one module of one event by regularity, regular number and a control index,
 * serialized as members 1 to 5.
 */
namespace PRIRORA.NetworkTypes.Events
{
    using ProtoBuf;
    using System.Runtime.Serialization;

    [DataContract]
    [ProtoContract]
    public class EventModulePathValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private int m_eventUniqueId;

        [DataMember]
        [ProtoMember(2)]
        private int m_moduleUniqueId;

        [DataMember]
        [ProtoMember(3)]
        private AssignerRegularity m_pathRegularity;

        [DataMember]
        [ProtoMember(4)]
        private int m_pathRegular;

        [DataMember]
        [ProtoMember(5)]
        private int m_pathControlIndex;

        public int EventUniqueId => m_eventUniqueId;
        public int ModuleUniqueId => m_moduleUniqueId;
        public AssignerRegularity PathRegularity => m_pathRegularity;
        public int PathRegular => m_pathRegular;
        public int PathControlIndex => m_pathControlIndex;

        /// <summary>
        /// Writes 0 to the control index explicitly, so callers that do not pass an index get 0.
        /// </summary>
        public EventModulePathValueEventArgs(int eventUniqueId, int moduleUniqueId, AssignerRegularity pathRegularity, int pathRegular)
        {
            m_eventUniqueId = eventUniqueId;
            m_moduleUniqueId = moduleUniqueId;
            m_pathRegularity = pathRegularity;
            m_pathRegular = pathRegular;
            m_pathControlIndex = 0;
        }

        /// <summary>
        /// Chains to the four-argument constructor, which first writes 0, then replaces it. For
        /// example, arguments (1, 2, r, 4, 3) end with PathControlIndex 3.
        /// </summary>
        public EventModulePathValueEventArgs(int eventUniqueId, int moduleUniqueId, AssignerRegularity pathRegularity, int pathRegular, int pathControlIndex) : this(eventUniqueId, moduleUniqueId, pathRegularity, pathRegular)
        {
            m_pathControlIndex = pathControlIndex;
        }

        /// <summary>
        /// All five fields stay at their type defaults.
        /// </summary>
        public EventModulePathValueEventArgs()
        {
        }
    }
}
