/*
 * Adds a recall flag to the global filter payload.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes 
{
    [DataContract]
    [ProtoContract]
    public class SetGlobalRecallValueEventArgs : SetGlobalFilterValueEventArgs
    {
        /// <summary>
        /// Does not clash with the base's tag 1, because protobuf-net writes subclass fields in a
        /// nested message under ProtoInclude tag 101.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        private bool m_recall;

        public SetGlobalRecallValueEventArgs(AssignerRegularity regularity, AutoSection section, bool recall)
            : base(regularity, section)
        {
            m_recall = recall;
        }

        public SetGlobalRecallValueEventArgs()
        {
        }

        public bool Recall { get { return m_recall; } }
    }
}
