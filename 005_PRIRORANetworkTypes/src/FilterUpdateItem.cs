using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// This class is used when updating the state on one or more filter items
    /// in the automation assigner, in order to work with store/recall.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class FilterUpdateItem
    {
        /// <summary>
        /// Regular(s) to select.
        /// For some FilterUpdateItem instances this property is not set,
        /// in which case the RawRegular property is null.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        private int? m_regular;

        /// <summary>
        /// Regularity to select for.
        /// May be null.
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        private AssignerRegularity? m_regularity;

        /// <summary>
        /// Section to select for.
        /// May be null.
        /// </summary>
        [DataMember]
        [ProtoMember(3)]
        private AutoSection? m_section;

        /// <summary>
        /// Access to the raw regular property.
        /// </summary>
        public int? RawRegular { get { return m_regular; } }

        /// <summary>
        /// Access to regular property, taking into account
        /// whether the m_regular value is null.
        ///
        /// If the raw regular(s) value is null this returns 0.
        /// </summary>
        public int Regular { get { return m_regular ?? 0; } }

        /// <summary>
        /// Access to the raw regularity property.
        /// </summary>
        public AssignerRegularity? RawRegularity { get { return m_regularity; } }

        /// <summary>
        /// Access to the regularity property, taking into account
        /// whether the m_regularity value is null.
        ///
        /// If the raw regularity value is null this returns AssignerRegularity.NotSet.
        /// </summary>
        public AssignerRegularity Regularity { get { return m_regularity ?? AssignerRegularity.NotSet; } }

        /// <summary>
        /// Access to the raw section property.
        /// </summary>
        public AutoSection? RawSection { get { return m_section; } }

        /// <summary>
        /// Access to the section property, taking into account
        /// whether the m_section value is null.
        ///
        /// If the raw section value is null this returns AutoSection.NotSet.
        /// </summary>
        public AutoSection Section { get { return m_section ?? AutoSection.NotSet; } }

        /// <summary>
        /// Any argument may be null. The Regular, Regularity and Section accessors then fall back
        /// to 0, NotSet and NotSet, while the Raw accessors keep the null so a consumer can tell an
        /// absent value from a real 0.
        /// </summary>
        public FilterUpdateItem(int? regular, AssignerRegularity? regularity, AutoSection? section)
        {
            m_regular = regular;
            m_regularity = regularity;
            m_section = section;
        }

        public FilterUpdateItem()
        {
        }

        /// <summary>
        /// Uses the fallback accessors, so null fields print as 0 or NotSet.
        /// </summary>
        public override string ToString()
        {
            return base.ToString() +
                   " Regularity:" + Regularity.ToString() +
                   " Section:" + Section.ToString() +
                   " Regular:" + Regular.ToString();
        }
    }
}
