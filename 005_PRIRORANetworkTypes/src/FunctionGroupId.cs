/*
 * Immutable identifier of a function group, built from a name, a regularity, a regular number and
 * an index, with a 64-bit key computed once at construction. Only the data contract serialiser is
 * supported, and its parameterless constructor leaves the fields at their defaults for it to fill.
 * Equals requires the exact same type and then compares keys alone, whereas GetHashCode XORs the
 * raw fields.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    public class FunctionGroupId
    {
    #region Private fields

        [DataMember]
        private readonly string m_name;

        [DataMember]
        private readonly int m_regular;

        [DataMember]
        private readonly AssignerRegularity m_regularity;

        [DataMember]
        private readonly int m_index;

        [DataMember]
        private readonly ulong m_hashU64;

    #endregion Private fields

        /// <summary> NOTE: this constructor is only present for DCS&ACS serialisation requirements </summary>
        public FunctionGroupId()
        {
        }

        public FunctionGroupId(string name, AssignerRegularity regularity = AssignerRegularity.PerConsole, int regular = 0, int index = 0)
        {
            // Interned so equal names share one string; a null name throws.
            m_name = string.Intern(name);
            m_regularity = regularity;
            m_regular = regular;
            m_index = index;
            // The key is fixed here, and the copy constructor copies it rather than recomputing
            // it.
            m_hashU64 = GetHashCodeU64(name, regular, regularity, index);
        }

        public FunctionGroupId(FunctionGroupId functionGroupId)
        {
            m_name = functionGroupId.m_name;
            m_regularity = functionGroupId.m_regularity;
            m_regular = functionGroupId.m_regular;
            m_index = functionGroupId.m_index;
            m_hashU64 = functionGroupId.m_hashU64;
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

        public static ulong GetHashCodeU64(string name, int regular, AssignerRegularity regularity, int index)
        {
            // The hash input order is name, regularity hash name, regular, index, the same as in
            // ControlId and ControlGroupId. The same four parts therefore give the same key in
            // each of these types.
            return UtilsLib.Hashing.JenkinsHash64.Calculate(name, AssignerRegularityHelper.HashName(regularity), regular, index);
        }

        public bool Equals(FunctionGroupId other)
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

            // Fields are not compared; equal keys mean equal ids.
            return m_hashU64 == other.m_hashU64;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as FunctionGroupId);
        }

        public override int GetHashCode()
        {
            // The order of the XOR terms makes no difference. For example, regular 3 with index 5
            // and regular 5 with index 3 give the same hash for the same name and regularity.
            return m_name.GetHashCode() ^ Convert.ToInt32(m_regularity, CultureInfo.InvariantCulture) ^ m_regular ^ m_index;
        }
    }
}
