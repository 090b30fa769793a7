/*
 * Immutable identifier of a control group, made of a name, a regularity, a regular number and an
 * index. A 64-bit key is computed once from those four parts. Equality checks for the exact type
 * and then compares only that key, while GetHashCode mixes the raw fields instead. Serialisation
 * is by data contract only, and the parameterless constructor leaves every field at its default
 * for the serialiser to fill.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    public class ControlGroupId
    {
    #region Private fields

        [DataMember]
        private readonly string m_name;

        [DataMember]
        private readonly AssignerRegularity m_regularity;

        [DataMember]
        private readonly int m_regular;

        [DataMember]
        private readonly int m_index;

        /// <summary>
        /// Stored so equality needs no rehash; the copy constructor reuses it rather than
        /// recomputing it.
        /// </summary>
        [DataMember]
        private readonly ulong m_hashU64;

    #endregion Private fields

        /// <summary> NOTE: this constructor is only present for DCS&ACS serialisation requirements </summary>
        public ControlGroupId()
        {
        }

        public ControlGroupId(string name, AssignerRegularity regularity = AssignerRegularity.PerConsole, int regular = 0, int index = 0)
        {
            // Interning makes identical names share one string instance; a null name throws here.
            m_name = string.Intern(name);
            m_regularity = regularity;
            m_regular = regular;
            m_index = index;
            m_hashU64 = GetHashCodeU64(name, regularity, regular, index);
        }

        public ControlGroupId(ControlGroupId controlGroupId)
        {
            m_name = controlGroupId.m_name;
            m_regularity = controlGroupId.m_regularity;
            m_regular = controlGroupId.m_regular;
            m_index = controlGroupId.m_index;
            m_hashU64 = controlGroupId.m_hashU64;
        }

    #region Public properties

        public string Name => m_name;

        public AssignerRegularity Regularity => m_regularity;

        public int Regular => m_regular;

        public int Index => m_index;

        public ulong HashU64 => m_hashU64;

    #endregion Public properties

        public override string ToString()
        {
            StringBuilder sbuf = new StringBuilder("\"", 128);
            sbuf.Append(Name).Append("\" ").Append(Regularity).Append(" ").Append(Regular).Append(" ").Append(Index);
            return sbuf.ToString();
        }

        public static ulong GetHashCodeU64(string name, AssignerRegularity regularity, int regular, int index)
        {
            // The regularity enters the hash through its hash name from AssignerRegularityHelper,
            // not through its numeric value.
            return UtilsLib.Hashing.JenkinsHash64.Calculate(name, AssignerRegularityHelper.HashName(regularity), regular, index);
        }

        public bool Equals(ControlGroupId other)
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

            // Equal keys count as equal ids; the individual fields are not compared.
            return m_hashU64 == other.m_hashU64;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ControlGroupId);
        }

        public override int GetHashCode()
        {
            // Convert.ToInt32 turns the enum into its numeric value. Because the parts are XORed,
            // regular 1 with index 2 hashes the same as regular 2 with index 1 (1^2 = 2^1 = 3),
            // given the same name and regularity.
            return m_name.GetHashCode() ^ m_regular ^ Convert.ToInt32(m_regularity, CultureInfo.InvariantCulture) ^ m_index;
        }
    }
}
