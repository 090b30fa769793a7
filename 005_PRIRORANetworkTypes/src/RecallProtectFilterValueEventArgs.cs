/*
 * Value message carrying a protect filter mode, a regularity, a regular number, and a
 * per-AutoSection flag map for recall. All four are set once by the constructor. Equals and
 * ToString are not overridden here.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class RecallProtectFilterValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private readonly ProtectFilterMode m_protectFilterMode;


        [DataMember]
        [ProtoMember(2)]
        private readonly Dictionary<AutoSection, bool> m_recallProtectFilter;


        [DataMember]
        [ProtoMember(3)]
        private readonly AssignerRegularity m_regularity;


        [DataMember]
        [ProtoMember(4)]
        private readonly int m_regular;


        public ProtectFilterMode ProtectFilterMode => m_protectFilterMode;

        public AssignerRegularity Regularity => m_regularity;

        public int Regular => m_regular;


        /// <summary>
        /// Returns the stored dictionary itself; readonly only stops the field from being
        /// reassigned, so callers can still change its entries.
        /// </summary>
        public IDictionary<AutoSection, bool> RecallProtectFilter => m_recallProtectFilter;


        public RecallProtectFilterValueEventArgs
            (AssignerRegularity regularity, int regular, ProtectFilterMode filterMode, Dictionary<AutoSection, bool> recallFilter)
        {
            m_regularity = regularity;
            m_regular = regular;
            m_protectFilterMode = filterMode;
            // The dictionary is stored by reference, not copied.
            m_recallProtectFilter = recallFilter;
        }


        #region Private constructors for deserialisation

        /// <summary>
        /// Private parameterless constructor for serialisation
        /// </summary>
        private RecallProtectFilterValueEventArgs()
        {
            // With this constructor the map starts empty rather than null.
            m_recallProtectFilter = new Dictionary<AutoSection, bool>();
        }

        #endregion
    }
}
