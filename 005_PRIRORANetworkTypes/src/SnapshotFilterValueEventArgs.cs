/*
 * Carries the store and recall filter states of a snapshot as two nested dictionaries, each
 * mapping AssignerRegularity to a map of AutoSection to bool. The public constructor keeps the
 * dictionaries it is given, which may be null, and ToString reports their outer sizes or marks a
 * null one.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ProtoBuf;

namespace PRIRORA.NetworkTypes 
{
    /// <summary>
    /// The attributes are written fully qualified because System.Runtime.Serialization is not
    /// imported in this file.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    [ProtoContract]
    public class SnapshotFilterValueEventArgs : ValueEventArgs
    {
        [System.Runtime.Serialization.DataMember]
        [ProtoMember(1)]
        private Dictionary<AssignerRegularity, Dictionary<AutoSection, bool>> m_store;

        [System.Runtime.Serialization.DataMember]
        [ProtoMember(2)]
        private Dictionary<AssignerRegularity, Dictionary<AutoSection, bool>> m_recall;

        public SnapshotFilterValueEventArgs(Dictionary<AssignerRegularity, Dictionary<AutoSection, bool>> store, Dictionary<AssignerRegularity, Dictionary<AutoSection, bool>> recall)
        {
            m_store = store;
            m_recall = recall;
        }

        public SnapshotFilterValueEventArgs()
        {
            // Both dictionaries start empty, so ToString takes the count branch for an instance
            // built this way.
            m_store = new Dictionary<AssignerRegularity, Dictionary<AutoSection, bool>>();
            m_recall = new Dictionary<AssignerRegularity, Dictionary<AutoSection, bool>>();
        }

        public Dictionary<AssignerRegularity, Dictionary<AutoSection, bool>> Store
        {
            get { return m_store; }
        }

        public Dictionary<AssignerRegularity, Dictionary<AutoSection, bool>> Recall
        {
            get { return m_recall; }
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder(base.ToString());

            // Counts only outer entries, that is regularities: a store holding two regularities
            // with five sections each prints " Store dict count 2", not 10.
            if (m_store != null)
            {
                builder.Append(" Store dict count ").Append(m_store.Count);
            }
            else
            {
                builder.Append(" Store dict NULL!");
            }

            if (m_recall != null)
            {
                builder.Append(" Recall dict count ").Append(m_recall.Count);
            }
            else
            {
                builder.Append(" Recall dict NULL!");
            }

            return builder.ToString();
        }
    }
}
