/*
 * Immutable identifier of a control, made of a name, a regularity, a regular number and an index,
 * plus a 64-bit key derived from them at construction. It is serialisable by the data contract
 * serialiser and by protobuf-net, whose member tags 1 to 5 fix the wire layout. Equality checks
 * for the exact type and then compares the stored keys only. DetailsAreEqual compares the four
 * parts field by field, and GetHashCode folds the key to 32 bits.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class ControlId
    {
    #region Private fields

        [DataMember]
        [ProtoMember(1)]
        private readonly string m_name;

        [DataMember]
        [ProtoMember(2)]
        private readonly int m_regular;

        [DataMember]
        [ProtoMember(3)]
        private readonly AssignerRegularity m_regularity;

        [DataMember]
        [ProtoMember(4)]
        private readonly int m_index;

        [DataMember]
        [ProtoMember(5)]
        private readonly ulong m_hashU64;

    #endregion Private fields

        public ControlId(string name, AssignerRegularity regularity = AssignerRegularity.PerConsole, int regular = 0, int index = 0)
        {
            m_name = string.Intern(name);
            m_regular = regular;
            m_regularity = regularity;
            m_index = index;
            // The key is computed from the name as passed; interning does not change the string's
            // value.
            m_hashU64 = GetHashCodeU64(name, regular, regularity, index);
        }

        public ControlId(ControlId controlId)
        {
            m_name = controlId.m_name;
            m_regular = controlId.m_regular;
            m_regularity = controlId.m_regularity;
            m_index = controlId.m_index;
            m_hashU64 = controlId.m_hashU64;
        }

        /// <summary> NOTE: this constructor is only present for DCS serialisation requirements </summary>
        public ControlId()
        {
            
        }

    #region Public properties

        public string Name => m_name;

        public int Regular => m_regular;

        public AssignerRegularity Regularity => m_regularity;

        public int Index => m_index;

        public ulong HashU64 => m_hashU64;

    #endregion Public properties

        public override string ToString()
        {
            StringBuilder sbuf = new StringBuilder("\"", 128);
            sbuf.Append(Name).Append("\" ").Append(Regularity).Append(" ").Append(Regular).Append(" ").Append(Index);
            return sbuf.ToString();
        }

        /// <summary>
        /// The parameter order differs from the other id types, but the hash always receives name,
        /// regularity hash name, regular and index, in that order.
        /// </summary>
        public static ulong GetHashCodeU64(string name, int regular, AssignerRegularity regularity, int index)
        {
            return UtilsLib.Hashing.JenkinsHash64.Calculate(name, AssignerRegularityHelper.HashName(regularity), regular, index);
        }

        public bool DetailsAreEqual(ControlId other)
        {
            // other must not be null. Unlike Equals, this checks neither the type nor the key,
            // only the four parts.
            return m_name.Equals(other.m_name)
                && m_regular == other.m_regular
                && m_regularity == other.m_regularity
                && m_index == other.m_index;
        }

        public bool Equals(ControlId other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (other.GetType() != GetType())
            {
                return false;
            }

            // Two ids are equal exactly when their 64-bit keys match.
            return m_hashU64 == other.m_hashU64;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ControlId);
        }

        public override int GetHashCode()
        {
            // Folds the high half into the low half. For example, key 0x0000000100000002 gives 0x1
            // ^ 0x100000002, whose low 32 bits are 3.
            return (int)((m_hashU64 >> 32) ^ m_hashU64);
        }
    }
}
