/*
 * Adds a store flag to the global filter payload.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes 
{
    [DataContract]
    [ProtoContract]
    public class SetGlobalStoreValueEventArgs : SetGlobalFilterValueEventArgs
    {
        /// <summary>
        /// Does not clash with the base's tag 1, because protobuf-net writes subclass fields in a
        /// nested message under ProtoInclude tag 100.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        private bool m_store;

        public SetGlobalStoreValueEventArgs(AssignerRegularity regularity, AutoSection section, bool store)
            : base(regularity, section)
        {
            m_store = store;
        }

        public SetGlobalStoreValueEventArgs()
        {
        }

        public bool Store { get { return m_store; } }
    }
}
