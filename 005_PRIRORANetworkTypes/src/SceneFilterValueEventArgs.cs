/*
 * Value message with store and recall filters, a list of hidden sections, and a refresh flag. Each
 * filter is nested by regularity, then AutoSection, then an integer key mapping to a flag. The
 * constructor stores all collections by reference, and the properties hand them back directly, so
 * callers share and can change them. ToString reports collection counts, not contents.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class SceneFilterValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, bool>>> m_store;

        [DataMember]
        [ProtoMember(2)]
        private Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, bool>>> m_recall;


        [DataMember]
        [ProtoMember(3)]
        private List<AutoSection> m_hiddenSections;


        [DataMember]
        [ProtoMember(4)]
        private bool m_refreshDataTable;

        /// <summary>
        /// Creates both filter dictionaries empty but leaves m_hiddenSections null.
        /// </summary>
        private SceneFilterValueEventArgs()
        {
            m_store = new Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, bool>>>();
            m_recall = new Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, bool>>>();
        }


        public SceneFilterValueEventArgs(Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, bool>>> store, Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, bool>>> recall, List<AutoSection> hiddenSections, bool refreshDataTable)
        {
            m_store = store;
            m_recall = recall;
            // Any collection argument may be null; ToString checks each one.
            m_hiddenSections = hiddenSections;
            m_refreshDataTable = refreshDataTable;
        }

        public Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, bool>>> Store => m_store;

        public Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, bool>>> Recall => m_recall;

        public List<AutoSection> HiddenSections => m_hiddenSections;

        public bool RefreshDataTable => m_refreshDataTable;


        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());
            if (m_store != null)
            {
                // Counts only the top-level regularity entries, not the nested sections or keys.
                stringBuilder.Append(" Store dict count ").Append(m_store.Count);
            }
            else
            {
                stringBuilder.Append(" Store dict NULL!");
            }
            if (m_recall != null)
            {
                stringBuilder.Append(" Recall dict count ").Append(m_recall.Count);
            }
            else
            {
                stringBuilder.Append(" Recall dict NULL!");
            }
            if (m_hiddenSections != null)
            {
                stringBuilder.Append(" Hidden sections ").Append(m_hiddenSections.Count);
            }
            else
            {
                stringBuilder.Append(" Hidden sections NULL.");
            }
            // The refresh flag is appended in every case, after the three null-checked parts.
            stringBuilder.Append(" Refresh Data Table - ").Append(m_refreshDataTable);
            return stringBuilder.ToString();
        }
    }
}
